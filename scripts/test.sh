#!/usr/bin/env bash
# Builds everything and runs every test under Mono against a freshly loaded database and the WMS and AGV stand-ins.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/build.sh
bash scripts/db.sh --reset
WMS=$(bash scripts/wms.sh)
AGV=$(bash scripts/agv.sh)
trap 'kill $WMS $AGV' EXIT
cd tests/bin/Debug/net48
mono xunit.console.exe GARVOZA.Tests.dll -parallel none -noshadow "$@"
