#!/usr/bin/env bash
# Installs MariaDB from Debian's packages when it is missing, starts it on 127.0.0.1 when it is not
# running, makes the login that the tests and the example use, then builds and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"

if [ ! -x /usr/sbin/mariadbd ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi

if ! mariadb-admin ping --silent 2>/dev/null; then
    mkdir -p /run/mysqld
    chown mysql:mysql /run/mysqld
    setsid mariadbd-safe --bind-address=127.0.0.1 --port=3306 </dev/null >/dev/null 2>&1 &
    for _ in $(seq 60); do
        mariadb-admin ping --silent 2>/dev/null && break
        sleep 1
    done
fi

mariadb -e "CREATE USER IF NOT EXISTS 'license'@'127.0.0.1' IDENTIFIED BY 'license';
    GRANT ALL PRIVILEGES ON \`license%\`.* TO 'license'@'127.0.0.1';"

dotnet test tests
