#!/usr/bin/env bash
# Starts the app as a phone would: the stand-in server on this machine, then the phone host.
# Ctrl-C ends the host and the server.
set -euo pipefail
cd "$(dirname "$0")/.."
export PRIRAZO_SERVER_URL="${PRIRAZO_SERVER_URL:-http://127.0.0.1:5080/}"
dotnet build PriraZo.sln -v q -nologo
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --urls "${PRIRAZO_SERVER_URL%/}" &
server=$!
trap 'kill $server 2>/dev/null; wait $server 2>/dev/null' EXIT
for _ in $(seq 1 100); do
    curl -s -o /dev/null "$PRIRAZO_SERVER_URL" && break
    sleep 0.2
done
dotnet stubs/PhoneHost/bin/Debug/net10.0/PhoneHost.dll
