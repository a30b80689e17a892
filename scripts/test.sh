#!/usr/bin/env bash
# Builds everything and runs every test under Mono against a freshly loaded database.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/build.sh
bash scripts/db.sh --reset
cd tests/bin/Debug/net48
mono xunit.console.exe GARVOZA.Tests.dll -parallel none -noshadow "$@"
