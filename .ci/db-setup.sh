#!/usr/bin/env bash
# The MariaDB database the client's queries (Common.MySql) run against: installs Debian's
# mariadb-server when missing, starts it, creates the database and its user with the client's
# defaults (or BTS_DB_NAME, BTS_DB_USER, BTS_DB_PASSWORD) and loads src/CommonMySql/schema.sql.
# Safe to run again.
set -euo pipefail
cd "$(dirname "$0")/.."

DB_NAME="${BTS_DB_NAME:-bts}"
DB_USER="${BTS_DB_USER:-bts}"
DB_PASSWORD="${BTS_DB_PASSWORD:-bts}"

if ! command -v mariadbd >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server
fi

if ! mariadb-admin ping >/dev/null 2>&1; then
    service mariadb start >/dev/null || (mysqld_safe >/dev/null 2>&1 &)
    for _ in $(seq 1 60); do
        mariadb-admin ping >/dev/null 2>&1 && break
        sleep 1
    done
    mariadb-admin ping >/dev/null
fi

# root reaches the server through its socket; the client comes by TCP as DB_USER.
mariadb <<SQL
CREATE DATABASE IF NOT EXISTS \`${DB_NAME}\` CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS '${DB_USER}'@'localhost' IDENTIFIED BY '${DB_PASSWORD}';
CREATE USER IF NOT EXISTS '${DB_USER}'@'%' IDENTIFIED BY '${DB_PASSWORD}';
GRANT ALL PRIVILEGES ON \`${DB_NAME}\`.* TO '${DB_USER}'@'localhost';
GRANT ALL PRIVILEGES ON \`${DB_NAME}\`.* TO '${DB_USER}'@'%';
SQL

mariadb "${DB_NAME}" < src/CommonMySql/schema.sql
echo "MariaDB ready: database ${DB_NAME}, user ${DB_USER}"
