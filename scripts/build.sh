#!/usr/bin/env bash
# Builds the solution, and the print-spooler stand-in (stubs/winspool) beside each program.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build GARVOZA.slnx -nologo -v q -clp:ErrorsOnly
for out in GARVOZA.WCS/bin/Debug/net48 tests/bin/Debug/net48; do
  gcc -shared -fPIC -O2 -o "$out/libwinspool.drv.so" stubs/winspool/winspool.c
done
