#!/usr/bin/env bash
# Starts the game: the game server stand-in (stubs/GameServer) in the background on a free port of 127.0.0.1, then the
# host pointed at it, for the given seconds or until the game quits. The player's touches are lines on standard input
# (tap NAME, keys TEXT, list, text, touch X Y, touch NAME, swipe X1 Y1 X2 Y2). The player stays in host/bin/run (the server's
# players.json and the device's storage): delete that folder to start over as a new player.
#
#   bash host/start.sh [seconds]
set -euo pipefail
cd "$(dirname "$0")/.."
run="$PWD/host/bin/run"
dotnet build stubs/GameServer/GameServer.csproj -nologo -v q -clp:ErrorsOnly
dotnet build host/Host.csproj -nologo -v q -clp:ErrorsOnly
mkdir -p "$run/device"
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --state "$run/server" > "$run/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
url=""
while [ -z "$url" ]; do
	kill -0 $server 2>/dev/null || { cat "$run/server.log"; exit 1; }
	sleep 0.2
	url=$(head -1 "$run/server.log" | grep -o 'http://127\.0\.0\.1:[0-9]*' || true)
done
echo "game server: $url (log: $run/server.log)"
CALNEVEL_SERVER_URL="$url" CALNEVEL_DEVICE_DATA="$run/device" dotnet host/bin/Debug/net10.0/Host.dll "$@"
