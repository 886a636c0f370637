#!/usr/bin/env bash
# Starts the server stand-in and the phone stand-in (the console launcher) together; the server
# ends when the launcher quits. Port: ZENDETIX_SERVER_PORT (default 5080).
set -euo pipefail
cd "$(dirname "$0")"
port="${ZENDETIX_SERVER_PORT:-5080}"
dotnet build stubs/Server/Server.csproj -v q -nologo >/dev/null
dotnet build stubs/Launcher/Launcher.csproj -v q -nologo >/dev/null
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --port "$port" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until curl -s -o /dev/null "http://127.0.0.1:$port/json"; do sleep 0.2; done
dotnet stubs/Launcher/bin/Debug/net10.0/Launcher.dll "http://127.0.0.1:$port"
