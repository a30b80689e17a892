#!/usr/bin/env bash
# Starts the stand-ins named (WmsService, HaiRouRcs, NorraLiaRcs at GARVOZA.WCS's App.config addresses, RGDWCSService
# at the RFID station's endpoint) in the background, each only when nothing answers there yet, and prints the
# process ids it started.
set -euo pipefail
cd "$(dirname "$0")/.."
setting() { sed -n "s/.*key=\"$1\" value=\"\([^\"?]*\).*/\1/p" GARVOZA.WCS/App.config; }
up() { local hp=${1#http://}; hp=${hp%%/*}; (exec 3<>"/dev/tcp/${hp%:*}/${hp#*:}") 2>/dev/null; }
for name in "$@"; do
  case $name in
    WmsService) urls=("$(setting PlatformUrl)") ;;
    HaiRouRcs) urls=("$(setting HaiRouAgvUrl)/" "$(setting HaiRouRcsUrl)/") ;;
    NorraLiaRcs) urls=("$(setting NorraLiaAgvUrl)/") ;;
    RGDWCSService) urls=("$(sed -n 's/.*endpoint address="\([^"]*\).*/\1/p' RFIDReaderTC/App.config)") ;;
  esac
  up "${urls[0]}" && continue
  mono "stubs/$name/bin/Debug/net48/$name.exe" "${urls[@]}" </dev/null >"stubs/$name/bin/$name.log" 2>&1 &
  echo $!
  for url in "${urls[@]}"; do for _ in $(seq 50); do up "$url" && break; sleep 0.2; done; done
done
