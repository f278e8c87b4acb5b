#!/usr/bin/env bash
# Installs what this machine lacks, builds the SDK and its tests, and runs every test under Mono
# inside Xvfb. Run from anywhere in the checkout: bash scripts/test.sh
set -euo pipefail
cd "$(dirname "$0")/.."

if ! dpkg -s mono-devel libgdiplus xvfb xauth >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel libgdiplus xvfb xauth
fi

dotnet build tests/SelviTo.Tests -c Release -nologo -v q
dotnet build stubs/VendorServer -c Release -nologo -v q

# The stand-in vendor server that the tests' App.config points the SDK at, stopped on exit.
port=18765
export SELVITO_SERVER_LOG=/tmp/selvito-server.log
dotnet stubs/VendorServer/bin/Release/net10.0/VendorServer.dll "$port" >"$SELVITO_SERVER_LOG" 2>&1 &
server=$!
trap 'kill "$server" 2>/dev/null' EXIT
for _ in $(seq 50); do
    grep -q listening "$SELVITO_SERVER_LOG" && break
    sleep 0.2
done

runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cd tests/SelviTo.Tests/bin/Release/net48

set +e
MONO_IOMAP=all xvfb-run -a mono "$runner" SelviTo.Tests.dll 2>&1 | tee /tmp/selvito-tests.log
status=${PIPESTATUS[0]}
set -e

# The runner's summary, as the plain closing line.
awk -F'[:,]' '/Total: [0-9]+, Errors/ { printf "%d passed, %d failed\n", $2 - $4 - $6 - $8, $4 + $6 }' /tmp/selvito-tests.log
exit "$status"
