#!/usr/bin/env bash
# Builds and runs the tests against a throwaway PostgreSQL cluster: initdb as the postgres user on a
# free local port, `dotnet test`, then stop and remove the cluster.
set -euo pipefail
cd "$(dirname "$0")"
PG_BIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
PORT=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
DATA=$(mktemp -d /tmp/renratia-pg.XXXXXX)
chown postgres "$DATA"
as_postgres() { if [ "$(id -un)" = postgres ]; then "$@"; else runuser -u postgres -- "$@"; fi; }
stop() { as_postgres "$PG_BIN/pg_ctl" -D "$DATA/db" -m immediate stop >/dev/null 2>&1 || true; rm -rf "$DATA"; }
trap stop EXIT
as_postgres "$PG_BIN/initdb" -D "$DATA/db" -U postgres --auth=trust >/dev/null
as_postgres "$PG_BIN/pg_ctl" -D "$DATA/db" -l "$DATA/log" -w \
    -o "-p $PORT -k $DATA -c listen_addresses=127.0.0.1 -c max_connections=300" start >/dev/null
export RENRATIA_TEST_PG="Host=127.0.0.1;Port=$PORT;Username=postgres;Password=postgres"
export Abp__Telemetry__IsEnabled=false
dotnet test RenraTia.sln "$@"
