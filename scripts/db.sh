#!/usr/bin/env bash
# The WCS database on this machine: a private MariaDB on 127.0.0.1:${GARVOZA_DB_PORT:-3307} with its
# own data folder, started when none answers there. The schema is loaded when the database "wcs"
# is missing, or afresh with --reset.
set -euo pipefail
cd "$(dirname "$0")/.."
PORT=${GARVOZA_DB_PORT:-3307}
DIR=${GARVOZA_DB_DIR:-/tmp/garvoza-db-$PORT}
SQL="mariadb --no-defaults --socket=$DIR/mysqld.sock -uroot --default-character-set=utf8mb4"
if ! $SQL -e 'select 1' >/dev/null 2>&1; then
  if [ ! -d "$DIR/data/mysql" ]; then
    mkdir -p "$DIR"
    mariadb-install-db --no-defaults --datadir="$DIR/data" --user="$(id -un)" \
      --auth-root-authentication-method=normal >"$DIR/install.log" 2>&1
  fi
  setsid mariadbd --no-defaults --datadir="$DIR/data" --socket="$DIR/mysqld.sock" --port="$PORT" \
    --bind-address=127.0.0.1 --skip-name-resolve --lower-case-table-names=1 --user="$(id -un)" \
    --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci \
    --pid-file="$DIR/mysqld.pid" --log-error="$DIR/error.log" </dev/null >/dev/null 2>&1 &
  for _ in $(seq 60); do $SQL -e 'select 1' >/dev/null 2>&1 && break; sleep 1; done
  $SQL -e "CREATE USER IF NOT EXISTS 'wcs'@'%' IDENTIFIED BY 'wcs'; GRANT ALL ON wcs.* TO 'wcs'@'%';"
fi
if [ "${1:-}" = "--reset" ] || ! $SQL -e 'use wcs' >/dev/null 2>&1; then
  $SQL -e 'DROP DATABASE IF EXISTS wcs; CREATE DATABASE wcs'
  $SQL wcs < GARVOZA.DBUtility/schema.sql
fi
