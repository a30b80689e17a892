#!/usr/bin/env bash
# The WMS platform stand-in (stubs/WmsService) at App.config's PlatformUrl: started in the background
# when nothing answers on its port yet, and then its process id is printed (nothing otherwise).
set -euo pipefail
cd "$(dirname "$0")/.."
URL=$(sed -n 's/.*key="PlatformUrl" value="\([^"?]*\).*/\1/p' 013_GARVOZAWCS/App.config)
HOSTPORT=${URL#http://}; HOSTPORT=${HOSTPORT%%/*}
up() { (exec 3<>"/dev/tcp/${HOSTPORT%:*}/${HOSTPORT#*:}") 2>/dev/null; }
up && exit 0
mono stubs/WmsService/bin/Debug/net48/WmsService.exe "$URL" </dev/null >stubs/WmsService/bin/wms.log 2>&1 &
echo $!
for _ in $(seq 50); do up && break; sleep 0.2; done
