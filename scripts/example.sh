#!/usr/bin/env bash
# Builds the SDK, the example host and the stand-in vendor server, starts the server, then the
# example under Mono; the server stops when the example closes. Without a display it runs in Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."

dotnet build examples/ExampleHost -c Release -nologo -v q
dotnet build stubs/VendorServer -c Release -nologo -v q

dotnet stubs/VendorServer/bin/Release/net10.0/VendorServer.dll 18765 &
server=$!
trap 'kill "$server" 2>/dev/null' EXIT
sleep 2

run=(mono examples/ExampleHost/bin/Release/net48/ExampleHost.exe)
if [ -z "${DISPLAY:-}" ]; then
    run=(xvfb-run -a -s "-screen 0 1280x800x24" "${run[@]}")
fi
MONO_IOMAP=all "${run[@]}"
