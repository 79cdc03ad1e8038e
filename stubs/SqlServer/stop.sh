#!/usr/bin/env bash
# Stand-in for SQL Server: stops the TDS listener and PostgreSQL started by start.sh (data is kept).
VAR="${SQLSTANDIN_VAR:-/tmp/sqlstandin}"
PGBIN="${SQLSTANDIN_PGBIN:-/usr/local/bin}"
if [ -f "$VAR/listener.pid" ]; then
  PID="$(cat "$VAR/listener.pid")"
  kill "$PID" 2>/dev/null && while kill -0 "$PID" 2>/dev/null; do sleep 0.1; done
  rm -f "$VAR/listener.pid"
fi
RUNAS=()
[ "$(id -u)" = 0 ] && RUNAS=(runuser -u postgres --)
[ -f "$VAR/pgdata/PG_VERSION" ] && "${RUNAS[@]}" "$PGBIN/pg_ctl" -D "$VAR/pgdata" -m fast stop >/dev/null 2>&1
echo "SQL Server stand-in stopped"
