#!/usr/bin/env bash
# Builds the client and the server replacement, starts the server on 127.0.0.1:8801 unless
# something already listens there, then starts the client under Mono.
set -e
here=$(cd "$(dirname "$0")" && pwd)
dotnet build -nologo -v q "$here/stubs/server/Server.csproj"
dotnet build -nologo -v q "$here/src/Client/Client.csproj"
if ! (echo > /dev/tcp/127.0.0.1/8801) 2>/dev/null; then
  mono "$here/stubs/server/bin/Debug/net48/Server.exe" 8801 "$here/server-data" &
  for i in $(seq 50); do (echo > /dev/tcp/127.0.0.1/8801) 2>/dev/null && break; sleep 0.2; done
fi
bash "$here/stubs/printer.sh" || echo "no CUPS: the graph printer stand-in is not there"
cd "$here/src/Client/bin/Debug/net48"
MONO_IOMAP=all exec mono zalredor.exe
