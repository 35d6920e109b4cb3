#!/usr/bin/env bash
# Starts the example with what it needs (PostgreSQL and the SQL Server stand-in, as the test
# command does) and prints the answer to each query given, e.g.
#   bash example/start.sh "variable=WelcomeText&segment=GOLD" "text=Oh heck"
set -euo pipefail
cd "$(dirname "$0")/.."
source db/services.sh
vault_psql -f example/data.sql

dotnet build example -nologo -v q >/dev/null
mono example/bin/VaultExample.exe "$@"
