#!/bin/bash
# Stops the WebSync stand-in started by start.sh.
cd "$(dirname "$0")"
[ -f run/websync.pid ] || { echo "WebSync stand-in not running"; exit 0; }
PID=$(cat run/websync.pid)
kill "$PID" 2>/dev/null && for i in $(seq 1 40); do kill -0 "$PID" 2>/dev/null || break; sleep 0.25; done
rm -f run/websync.pid
echo "WebSync stand-in stopped"
