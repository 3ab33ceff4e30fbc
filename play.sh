#!/usr/bin/env bash
# Starts the game-server stand-in and the game (the host) against it; the host reads commands from stdin.
set -e
cd "$(dirname "$0")"
dotnet build host/Host.csproj -v q -nologo >/dev/null
dotnet build stubs/GameServer/GameServer.csproj -v q -nologo >/dev/null
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll >/dev/null &
trap 'kill $! 2>/dev/null' EXIT
sleep 1
dotnet host/bin/Debug/net10.0/Host.dll
