#!/usr/bin/env bash
# Installs what this machine lacks, starts PostgreSQL and the SQL Server stand-in, builds the
# toolkit and runs its tests under Mono; stops what it started when the tests end.
set -euo pipefail
cd "$(dirname "$0")"
source db/services.sh
vault_psql -f tests/TestData.sql

dotnet test tests
