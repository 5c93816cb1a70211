#!/usr/bin/env bash
# Installs and starts PostgreSQL, sets the password of the user that DB_CONNECTION names, and creates
# its database from GalletixData/schema.sql when it does not exist yet. Safe to run again.
set -euo pipefail
cd "$(dirname "$0")"
DB_CONNECTION="${DB_CONNECTION:-Host=localhost;Username=postgres;Password=postgres;Database=galletix}"
setting() { tr ';' '\n' <<<"$DB_CONNECTION" | sed -n "s/^ *$1 *= *//Ip" | head -n 1; }
user=$(setting Username) password=$(setting Password) database=$(setting Database)

if ! ls /etc/postgresql/*/main >/dev/null 2>&1; then
    apt-get update && apt-get install -y postgresql
fi
version=$(ls /etc/postgresql | sort -n | tail -n 1)
pg_ctlcluster "$version" main status >/dev/null || pg_ctlcluster "$version" main start

sql() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qtA "$@"; }
sql -c "ALTER ROLE \"$user\" PASSWORD '$password'"
if [ -z "$(sql -c "SELECT 1 FROM pg_database WHERE datname = '$database'")" ]; then
    sql -c "CREATE DATABASE \"$database\""
    sql -d "$database" <GalletixData/schema.sql
fi
