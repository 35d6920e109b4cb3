# Installs and starts what the toolkit needs on this machine: Mono, a private PostgreSQL cluster
# holding db/schema.sql, and the SQL Server stand-in (stubs/SqlServer) on 127.0.0.1:$VAULT_SQL_PORT.
# Sourced by test.sh and the example's start command; what it starts stops when that script exits.
VAULT_ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
VAULT_SQL_PORT=${VAULT_SQL_PORT:-14330}
VAULT_PG_PORT=${VAULT_PG_PORT:-54330}
VAULT_WORK=$(mktemp -d /tmp/vault.XXXXXX)
chmod 755 "$VAULT_WORK"

vault_need=()
command -v mono >/dev/null || vault_need+=(mono-complete)
command -v pg_createcluster >/dev/null || vault_need+=(postgresql)
command -v gcc >/dev/null || vault_need+=(gcc)
if [ ${#vault_need[@]} -gt 0 ]; then
	apt-get update -qq
	DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${vault_need[@]}" >/dev/null
fi

vault_stop() {
	[ -n "${VAULT_SQL_PID:-}" ] && kill "$VAULT_SQL_PID" 2>/dev/null
	pg_ctlcluster "$VAULT_PG_VERSION" vault stop 2>/dev/null
	pg_dropcluster "$VAULT_PG_VERSION" vault 2>/dev/null
	rm -rf "$VAULT_WORK"
}
trap vault_stop EXIT

# psql on the toolkit's database: vault_psql -f FILE
vault_psql() {
	psql -h "$VAULT_WORK/socket" -p "$VAULT_PG_PORT" -U postgres -d vault -q -v ON_ERROR_STOP=1 "$@" >/dev/null
}

VAULT_PG_VERSION=$(ls /usr/lib/postgresql | sort -n | tail -n 1)
export PG_CLUSTER_CONF_ROOT="$VAULT_WORK/conf"
mkdir -p "$VAULT_WORK/conf" "$VAULT_WORK/socket"
chown postgres "$VAULT_WORK/socket"
pg_createcluster "$VAULT_PG_VERSION" vault -d "$VAULT_WORK/data" -s "$VAULT_WORK/socket" -p "$VAULT_PG_PORT" -- -A trust >/dev/null
pg_ctlcluster "$VAULT_PG_VERSION" vault start
psql -h "$VAULT_WORK/socket" -p "$VAULT_PG_PORT" -U postgres -q -c "CREATE DATABASE vault"
vault_psql -f "$VAULT_ROOT/db/schema.sql"

dotnet build "$VAULT_ROOT/stubs/SqlServer" -c Release -nologo -v q >/dev/null
dotnet "$VAULT_ROOT/stubs/SqlServer/bin/Release/net10.0/SqlServer.dll" "$VAULT_SQL_PORT" \
	"Host=$VAULT_WORK/socket;Port=$VAULT_PG_PORT;Username=postgres;Database=vault" >"$VAULT_WORK/sqlserver.log" 2>&1 &
VAULT_SQL_PID=$!
for _ in $(seq 1 60); do
	(exec 3<>"/dev/tcp/127.0.0.1/$VAULT_SQL_PORT") 2>/dev/null && break
	sleep 0.5
done
