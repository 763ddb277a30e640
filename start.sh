#!/usr/bin/env bash
# Starts GARMENIX Mobile: builds, starts the server stand-in on 127.0.0.1, then the app (IxroNix.Droid.MainActivity) on the device stand-in.
# Input lines come from standard input (see README); http_proxy points the code's fixed addresses at the server stand-in.
set -e
cd "$(dirname "$0")"
dotnet build GARMENIX.slnx -nologo -v q >&2
port=${PORT:-5080}
dotnet stubs/Server/bin/Debug/net10.0/GarmenixServer.dll --urls "http://127.0.0.1:$port" >/dev/null &
server=$!
trap 'kill $server' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.2; done
http_proxy="http://127.0.0.1:$port" dotnet stubs/Device/bin/Debug/net10.0/Device.dll "$@"
