#!/bin/sh
# Starts the stand-in central database (the ERP's SQL Server, played by MariaDB) on 127.0.0.1.
# Installs nothing: mariadbd, mariadb-install-db, mariadb and mariadb-admin must be on the machine.
#   stubs/db/start.sh            start (if not running), create database and user, load schema.sql
#   stubs/db/start.sh exemplo    the same, then load exemplo.sql (the sample rows)
#   stubs/db/start.sh reset      drop the database first, so schema.sql starts from empty tables
#   stubs/db/start.sh reset exemplo   both
# Settings (environment): COLETOR_DB_DIR (data folder, default /tmp/coletor-db), COLETOR_DB_PORT
# (3306), COLETOR_DB_NAME (coletor), COLETOR_DB_USER (coletor), COLETOR_DB_PASSWORD (coletor).
# Running it again while the server runs only reloads the schema (tables are kept, routines replaced).
set -eu
export PATH="$PATH:/usr/sbin:/sbin"
RESET=nao; EXEMPLO=nao
for a in "$@"; do
    case $a in reset) RESET=sim ;; exemplo) EXEMPLO=sim ;; *) echo "usage: $0 [reset] [exemplo]" >&2; exit 2 ;; esac
done
AQUI=$(cd "$(dirname "$0")" && pwd)
DIR=${COLETOR_DB_DIR:-/tmp/coletor-db}
PORTA=${COLETOR_DB_PORT:-3306}
BANCO=${COLETOR_DB_NAME:-coletor}
USUARIO=${COLETOR_DB_USER:-coletor}
SENHA=${COLETOR_DB_PASSWORD:-coletor}
EU=$(id -un)
SOCK="$DIR/mysqld.sock"
OPCOES="--no-defaults --datadir=$DIR/data --lower-case-table-names=1"

mkdir -p "$DIR"
if [ ! -d "$DIR/data/mysql" ]; then
    mariadb-install-db $OPCOES --user="$EU" --auth-root-authentication-method=socket \
        --auth-root-socket-user="$EU" --skip-test-db >"$DIR/install.log" 2>&1 \
        || { cat "$DIR/install.log"; exit 1; }
fi

cliente() { mariadb --no-defaults --socket="$SOCK" -u "$EU" "$@"; }

if ! mariadb-admin --no-defaults --socket="$SOCK" -u "$EU" ping >/dev/null 2>&1; then
    # SQL Server compares names without regard to case and reads committed data: so does this one.
    mariadbd $OPCOES --user="$EU" --bind-address=127.0.0.1 --port="$PORTA" --socket="$SOCK" \
        --pid-file="$DIR/mysqld.pid" --log-error="$DIR/error.log" \
        --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci \
        --transaction-isolation=READ-COMMITTED </dev/null >/dev/null 2>&1 &
    SERVIDOR=$!
    n=0
    until mariadb-admin --no-defaults --socket="$SOCK" -u "$EU" ping >/dev/null 2>&1; do
        n=$((n + 1))
        if [ $n -gt 60 ] || ! kill -0 $SERVIDOR 2>/dev/null; then
            echo "MariaDB did not start (port $PORTA in use?); see $DIR/error.log" >&2; tail -5 "$DIR/error.log" >&2; exit 1
        fi
        sleep 1
    done
fi

[ $RESET = sim ] && cliente -e "DROP DATABASE IF EXISTS \`$BANCO\`"
cliente <<SQL
CREATE DATABASE IF NOT EXISTS \`$BANCO\` CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE USER IF NOT EXISTS '$USUARIO'@'localhost' IDENTIFIED BY '$SENHA';
CREATE USER IF NOT EXISTS '$USUARIO'@'127.0.0.1' IDENTIFIED BY '$SENHA';
ALTER USER '$USUARIO'@'localhost' IDENTIFIED BY '$SENHA';
ALTER USER '$USUARIO'@'127.0.0.1' IDENTIFIED BY '$SENHA';
GRANT ALL PRIVILEGES ON \`$BANCO\`.* TO '$USUARIO'@'localhost';
GRANT ALL PRIVILEGES ON \`$BANCO\`.* TO '$USUARIO'@'127.0.0.1';
SQL
cliente "$BANCO" <"$AQUI/schema.sql"
[ $EXEMPLO = sim ] && cliente "$BANCO" <"$AQUI/exemplo.sql"
echo "MariaDB ready: host 127.0.0.1 port $PORTA database $BANCO user $USUARIO password $SENHA"
