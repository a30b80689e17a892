#!/usr/bin/env bash
# Builds everything and runs every test under Mono against a freshly loaded database and the WMS and AGV stand-ins.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/build.sh
bash scripts/db.sh --reset
STANDINS=$(bash scripts/standins.sh WmsService HaiRouRcs NorraLiaRcs)
trap '[ -z "$STANDINS" ] || kill $STANDINS' EXIT
cd tests/bin/Debug/net48
mono xunit.console.exe GARVOZA.Tests.dll -parallel none -noshadow "$@"
