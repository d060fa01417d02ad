#!/usr/bin/env bash
# Starts MariaDB when it is not running, and gives user sims (password sims) database $1 with the app's tables.
# The tables are loaded when the database is absent; with --fresh the database is made anew.
set -euo pipefail
cd "$(dirname "$0")/.."
db=$1

mysqladmin ping --silent >/dev/null 2>&1 || service mariadb start >/dev/null
for i in $(seq 30); do mysqladmin ping --silent >/dev/null 2>&1 && break; sleep 1; done

[ "${2:-}" = --fresh ] && mysql -e "DROP DATABASE IF EXISTS \`$db\`"
mysql -e "CREATE USER IF NOT EXISTS 'sims'@'localhost' IDENTIFIED WITH mysql_native_password USING PASSWORD('sims');
          GRANT ALL ON \`$db\`.* TO 'sims'@'localhost';"
if [ -z "$(mysql -N -e "SHOW DATABASES LIKE '$db'")" ]; then
    mysql -e "CREATE DATABASE \`$db\` CHARACTER SET utf8mb4"
    mysql "$db" < src/WelleRel/App_Data/schema.sql
fi
