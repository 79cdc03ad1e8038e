#!/usr/bin/env bash
# Stand-in for SQL Server: starts PostgreSQL (data under $SQLSTANDIN_VAR, default /tmp/sqlstandin) with the ERP
# fixture (fixture/*.sql) and the sync's own schema (Zenrilio.SyncGT.Connector/sql/*.sql, T-SQL run through the stand-in's
# rewrite), then the TDS listener on 127.0.0.1:$SQLSTANDIN_PORT (default 14330), and waits until it answers.
#   start.sh [--fresh] [script.sql ...]   The database is made anew with --fresh or when a fixture or schema file
#                                          changed; each extra script (T-SQL, batches split on GO lines) runs after.
set -euo pipefail
HERE="$(cd "$(dirname "$0")" && pwd)"
VAR="${SQLSTANDIN_VAR:-/tmp/sqlstandin}"
PORT="${SQLSTANDIN_PORT:-14330}"
PGPORT="${SQLSTANDIN_PGPORT:-54330}"
PGBIN="${SQLSTANDIN_PGBIN:-/usr/local/bin}"
DB=erp
FRESH=0
[ "${1:-}" = "--fresh" ] && { FRESH=1; shift; }
mkdir -p "$VAR"
PGDATA="$VAR/pgdata"
PGCONN="Host=127.0.0.1;Port=$PGPORT;Username=postgres;Database=$DB;Pooling=false"
SCHEMA=("$HERE"/fixture/*.sql)
[ -d "$HERE/../../Zenrilio.SyncGT.Connector/sql" ] && SCHEMA+=("$(cd "$HERE/../../Zenrilio.SyncGT.Connector/sql" && pwd)"/*.sql)

# The listener: built once into $VAR/bin (again when a source changed, replacing a running old build).
if [ ! -f "$VAR/bin/SqlServerStandIn.dll" ] || [ -n "$(find "$HERE" -maxdepth 1 -newer "$VAR/bin/SqlServerStandIn.dll" \( -name '*.cs' -o -name '*.csproj' \))" ]; then
  dotnet build "$HERE/SqlServerStandIn.csproj" -c Release -o "$VAR/bin" -nologo -v q >"$VAR/build.log" 2>&1 || { cat "$VAR/build.log"; exit 1; }
  if [ -f "$VAR/listener.pid" ]; then
    kill "$(cat "$VAR/listener.pid")" 2>/dev/null || true
    while kill -0 "$(cat "$VAR/listener.pid")" 2>/dev/null; do sleep 0.1; done
    rm -f "$VAR/listener.pid"
  fi
fi

# PostgreSQL refuses to run as root: run it as the user postgres (created when missing).
RUNAS=()
if [ "$(id -u)" = 0 ]; then
  id postgres >/dev/null 2>&1 || useradd --system --no-create-home --shell /usr/sbin/nologin postgres
  chown postgres "$VAR"
  RUNAS=(runuser -u postgres --)
fi
if [ ! -f "$PGDATA/PG_VERSION" ]; then
  "${RUNAS[@]}" "$PGBIN/initdb" -D "$PGDATA" -U postgres --auth=trust -E UTF8 --locale=C.UTF-8 >"$VAR/initdb.log" 2>&1 \
    || "${RUNAS[@]}" "$PGBIN/initdb" -D "$PGDATA" -U postgres --auth=trust -E UTF8 --locale=C >"$VAR/initdb.log" 2>&1
fi
if ! "${RUNAS[@]}" "$PGBIN/pg_ctl" -D "$PGDATA" status >/dev/null 2>&1; then
  "${RUNAS[@]}" "$PGBIN/pg_ctl" -D "$PGDATA" -w -l "$VAR/postgres.log" \
    -o "-p $PGPORT -k $VAR -c listen_addresses=127.0.0.1 -c TimeZone=UTC -c max_connections=200" start >/dev/null
fi

export PGOPTIONS="-c client_min_messages=warning"
PSQL=(psql -h 127.0.0.1 -p "$PGPORT" -U postgres -v ON_ERROR_STOP=1 -q)
SUM="$(cat "${SCHEMA[@]}" | md5sum | cut -d' ' -f1)"
[ "$(cat "$VAR/schema.sum" 2>/dev/null)" = "$SUM" ] || FRESH=1
if [ "$FRESH" = 1 ]; then "${PSQL[@]}" -d postgres -c "DROP DATABASE IF EXISTS $DB WITH (FORCE)"; rm -f "$VAR/schema.sum"; fi
if [ -z "$("${PSQL[@]}" -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname = '$DB'")" ]; then
  "${PSQL[@]}" -d postgres -c "CREATE DATABASE $DB"
  for f in "${SCHEMA[@]}"; do
    case "$f" in
      "$HERE"/fixture/*) "${PSQL[@]}" -d "$DB" -f "$f" ;;
      *) dotnet "$VAR/bin/SqlServerStandIn.dll" --pg "$PGCONN" --load "$f" ;;
    esac
  done
  echo "$SUM" >"$VAR/schema.sum"
fi
for f in "$@"; do dotnet "$VAR/bin/SqlServerStandIn.dll" --pg "$PGCONN" --load "$f"; done

if [ -f "$VAR/listener.pid" ] && kill -0 "$(cat "$VAR/listener.pid")" 2>/dev/null; then
  echo "SQL Server stand-in already running on 127.0.0.1:$PORT"; exit 0
fi
nohup dotnet "$VAR/bin/SqlServerStandIn.dll" --port "$PORT" --pg "$PGCONN" >"$VAR/listener.log" 2>&1 &
echo $! >"$VAR/listener.pid"
for i in $(seq 1 100); do
  if (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; then echo "SQL Server stand-in on 127.0.0.1:$PORT (PostgreSQL on $PGPORT)"; exit 0; fi
  kill -0 "$(cat "$VAR/listener.pid")" 2>/dev/null || { cat "$VAR/listener.log"; exit 1; }
  sleep 0.2
done
echo "SQL Server stand-in did not answer on 127.0.0.1:$PORT"; exit 1
