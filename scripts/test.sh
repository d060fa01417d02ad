#!/usr/bin/env bash
# Installs what is missing, builds the app and runs its tests.
set -euo pipefail
cd "$(dirname "$0")/.."

bash scripts/install.sh mono-devel poppler-utils fonts-dejavu-core mariadb-server

bash scripts/db.sh sims_test --fresh
dotnet test tests/WelleRel.Tests
