#!/bin/bash
# Spuštění webu Qwirkle: fastcgi-mono-server4 za nginx na 127.0.0.1:PORT.
# Použití: ./start.sh [port (8080)] [složka webu (src/Qwirkle.Web)]
set -e
koren=$(cd "$(dirname "$0")" && pwd)
port=${1:-8080}
web=$(cd "${2:-$koren/src/Qwirkle.Web}" && pwd)
dll=$koren/src/Qwirkle.Web/bin/Qwirkle.Web.dll
if [ ! -f "$dll" ] || [ -n "$(find "$koren/src" -name '*.cs' -newer "$dll")" ]; then
    dotnet build "$koren/src/Qwirkle.Web" -nologo -v q
fi
mkdir -p "$web/App_Data"
beh=$(mktemp -d)
sed -e "s|PORT|$port|; s|WEB|$web|; s|BEH|$beh|g" "$koren/nginx.conf" > "$beh/nginx.conf"
trap 'exit' INT TERM
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$beh"' EXIT
fastcgi-mono-server4 /applications=/:"$web" /socket=unix:"$beh/fcgi.sock" &
nginx -p "$beh" -c "$beh/nginx.conf" &
echo "Qwirkle běží na http://127.0.0.1:$port/"
wait -n
