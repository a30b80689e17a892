#!/usr/bin/env bash
# Starts the WCS against the private database (loaded with the schema on first use).
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/build.sh
bash scripts/db.sh
cd 013_GARVOZAWCS/bin/Debug/net48
exec mono GARVOZA.WCS.exe
