#!/usr/bin/env bash
# Stand-in for the Sybase ASE server: a MariaDB server on 127.0.0.1:5025 with database bsddb
# and user queryuser, as ExportQueries expects. Running it again while the server is up does no harm.
set -e
data=/var/tmp/ase-standin
sock=$data/mariadb.sock
if ! command -v mariadbd > /dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
if ! mariadb-admin --socket="$sock" ping > /dev/null 2>&1; then
    [ -d "$data/mysql" ] || mariadb-install-db --user=root --datadir="$data" > /dev/null
    nohup mariadbd --user=root --datadir="$data" --socket="$sock" --bind-address=127.0.0.1 --port=5025 > "$data/server.log" 2>&1 &
    for i in $(seq 60); do
        mariadb-admin --socket="$sock" ping > /dev/null 2>&1 && break
        sleep 1
    done
fi
# mariadb-install-db makes anonymous ''@'localhost' accounts, which would win over 'queryuser'@'%'
# for a client at 127.0.0.1, so the user is made for localhost.
mariadb --socket="$sock" -e "CREATE DATABASE IF NOT EXISTS bsddb;
    CREATE USER IF NOT EXISTS 'queryuser'@'localhost' IDENTIFIED BY '<password>';
    GRANT ALL ON bsddb.* TO 'queryuser'@'localhost';"
