#!/usr/bin/env bash
# Stops what start.sh started, by the pid files under .data/.
root=$(cd "$(dirname "$0")/.." && pwd)
for name in nginx fastcgi mysqld; do
  pidfile="$root/.data/$name.pid"
  [ -f "$pidfile" ] || continue
  pid=$(cat "$pidfile")
  kill "$pid" 2>/dev/null
  for _ in $(seq 30); do kill -0 "$pid" 2>/dev/null || break; sleep 1; done
  rm -f "$pidfile"
done
exit 0
