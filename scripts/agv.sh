#!/usr/bin/env bash
# The AGV control-system stand-ins (stubs/HaiRouRcs, stubs/NorraLiaRcs) at App.config's HaiRou and
# NorraLia addresses, started afresh in the background; their process ids are printed.
set -euo pipefail
cd "$(dirname "$0")/.."
setting() { sed -n "s/.*key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" 013_GARVOZAWCS/App.config; }
up() { local hp=${1#http://}; hp=${hp%%/*}; (exec 3<>"/dev/tcp/${hp%:*}/${hp#*:}") 2>/dev/null; }
run() { mono "stubs/$1/bin/Debug/net48/$1.exe" "${@:2}" </dev/null >"stubs/$1/bin/$1.log" 2>&1 & echo $!; }
run HaiRouRcs "$(setting HaiRouAgvUrl)/" "$(setting HaiRouRcsUrl)/"
run NorraLiaRcs "$(setting NorraLiaAgvUrl)/"
for url in "$(setting HaiRouAgvUrl)" "$(setting HaiRouRcsUrl)" "$(setting NorraLiaAgvUrl)"; do
  for _ in $(seq 50); do up "$url" && break; sleep 0.2; done
done
