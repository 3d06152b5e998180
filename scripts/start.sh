#!/usr/bin/env bash
# Builds the site, starts MariaDB (creating and loading it when new), the FastCGI server and nginx.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
data="$root/.data"
mkdir -p "$data/nginx-tmp"
export MONO_IOMAP=all

dotnet build "$root/src/IXRANOR.csproj" -c Release -nologo -v q
# the stand-in for Iphlpapi.dll's SendARP, mapped in IXRANOR.dll.config
cc -shared -fPIC -O2 -o "$root/web/bin/libiphlpapi.so" "$root/stubs/iphlpapi.c"

# MariaDB on 127.0.0.1:3307, data under .data/mysql
sql() { mariadb --no-defaults -uroot --socket="$data/mysqld.sock" "$@"; }
new=0
if [ ! -d "$data/mysql" ]; then
  mariadb-install-db --no-defaults --user="$(id -un)" --datadir="$data/mysql" --auth-root-authentication-method=socket >"$data/install-db.log" 2>&1
  new=1
fi
mariadbd --no-defaults --user="$(id -un)" --datadir="$data/mysql" --port=3307 --bind-address=127.0.0.1 \
  --socket="$data/mysqld.sock" --pid-file="$data/mysqld.pid" --character-set-server=utf8mb4 \
  --collation-server=utf8mb4_general_ci --log-error="$data/mysqld.log" </dev/null >/dev/null 2>&1 &
for _ in $(seq 60); do sql -e "SELECT 1" >/dev/null 2>&1 && break; sleep 1; done
if [ "$new" = 1 ]; then
  sql -e "CREATE DATABASE ars CHARACTER SET utf8mb4; CREATE USER 'ars'@'127.0.0.1' IDENTIFIED BY 'ars'; GRANT ALL ON ars.* TO 'ars'@'127.0.0.1';"
  sql --default-character-set=utf8mb4 ars < "$root/db/schema.sql"
  sql --default-character-set=utf8mb4 ars < "$root/db/data.sql"
fi

ln -sfn "$root/stubs" "$root/web/stubs"
# the site and the stubs on Mono's FastCGI server, behind nginx on 127.0.0.1:8080
LD_LIBRARY_PATH="$root/web/bin" fastcgi-mono-server4 /applications=/:"$root/web" /socket=tcp:127.0.0.1:9000 /logfile="$data/fastcgi.log" </dev/null >"$data/fastcgi.out" 2>&1 &
echo $! >"$data/fastcgi.pid"
sed "s|@ROOT@|$root|g" "$root/scripts/nginx.conf" >"$data/nginx.conf"
nginx -c "$data/nginx.conf" -p "$data"

# the first request compiles the pages
for _ in $(seq 120); do
  curl -sf -o /dev/null -m 60 "http://127.0.0.1:8080/ArsConfig.aspx" && break
  sleep 1
done
echo "http://127.0.0.1:8080/"
