#!/usr/bin/env bash
# Starts the WCS against the private database (loaded with the schema on first use) and the WMS stand-in.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/build.sh
bash scripts/db.sh
STANDINS=$(bash scripts/standins.sh WmsService)
trap '[ -z "$STANDINS" ] || kill $STANDINS' EXIT
cd GARVOZA.WCS/bin/Debug/net48
mono GARVOZA.WCS.exe
