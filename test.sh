#!/usr/bin/env bash
# Installs what this machine lacks, builds the toolkit and runs its tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mono >/dev/null; then
	apt-get update -qq
	DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null
fi

dotnet test tests
