#!/usr/bin/env bash
# Installs what is missing, builds the app and runs its tests.
set -euo pipefail
cd "$(dirname "$0")/.."

packages="mono-devel poppler-utils fonts-dejavu-core mariadb-server"
missing=$(for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing
fi

bash scripts/db.sh sims_test --fresh
dotnet test tests/WelleRel.Tests
