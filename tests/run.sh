#!/usr/bin/env bash
# Builds the program, the stand-ins and the tests, starts stubs/ApiServer on a free loopback port
# and runs the tests against it (AIBOX_API / AIBOX_SHARE point the program at it).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build src/Wpf.Ui.Demo.Mvvm.csproj
dotnet build stubs/ApiServer/ApiServer.csproj
dotnet build tests/Tests.csproj

work=$(mktemp -d)
dotnet stubs/ApiServer/bin/Debug/net10.0/ApiServer.dll --urls http://127.0.0.1:0 > "$work/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null; rm -rf "$work"' EXIT
url=""
for _ in $(seq 150); do
  url=$(grep -oE 'http://127\.0\.0\.1:[0-9]+' "$work/server.log" | head -n 1) && [ -n "$url" ] && break
  sleep 0.2
done
[ -n "$url" ] || { cat "$work/server.log"; echo "stubs/ApiServer did not start"; exit 1; }

# The cache folder (LocalApplicationData) goes to a fresh folder too.
export AIBOX_API="$url" AIBOX_SHARE="$url" XDG_DATA_HOME="$work/data"
dotnet test tests/Tests.csproj --no-build
