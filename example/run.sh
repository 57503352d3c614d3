#!/usr/bin/env bash
# Starts the app server replacement on 127.0.0.1 and the example after the build; the visitor's
# input lines come on standard input. Usage: example/run.sh [LEVEL] [DATA_FOLDER]
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
port=${PORT:-8765}
mono "$root/stubs/AppServer/bin/Debug/net48/AppServer.exe" --port "$port" > "${TMPDIR:-/tmp}/zenteno-server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 1
http_proxy="http://127.0.0.1:$port/" mono "$root/example/bin/Debug/net48/Example.exe" "${1:-Splash}" "${2:-${TMPDIR:-/tmp}/zenteno-data}" "http://127.0.0.1:$port/"
