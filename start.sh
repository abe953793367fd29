#!/usr/bin/env bash
# Builds ProfiBiznesWS, prepares PostgreSQL (cluster up, role and database, db/schema.sql) and
# serves src/ with fastcgi-mono-server4 behind nginx on 127.0.0.1:$PORT (default 8080).
# PBWS_FRESH_DB=1 drops the database first, so that it is created anew from db/schema.sql.
set -euo pipefail
cd "$(dirname "$0")"
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-$((PORT + 1))}
SRC=$PWD/src
RUN=/tmp/pbws-$PORT

dotnet build src/ProfiBiznesWS.csproj -nologo -v q

[ -n "$(pg_lsclusters -h)" ] || pg_createcluster "$(ls /usr/lib/postgresql | sort -V | tail -n 1)" main > /dev/null
read -r ver cluster _ <<< "$(pg_lsclusters -h | head -n 1)"
pg_ctlcluster "$ver" "$cluster" start > /dev/null 2>&1 || true
as_postgres() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qtA "$@"; }
[ "$(as_postgres -c "select 1 from pg_roles where rolname = 'pbws'")" = 1 ] || as_postgres -c "create role pbws login password 'pbws'"
[ -z "${PBWS_FRESH_DB:-}" ] || as_postgres -c "drop database if exists pbws with (force)"
[ "$(as_postgres -c "select 1 from pg_database where datname = 'pbws'")" = 1 ] || as_postgres -c "create database pbws owner pbws"
PGOPTIONS=--client-min-messages=warning PGPASSWORD=pbws psql -h 127.0.0.1 -U pbws -d pbws -v ON_ERROR_STOP=1 -q -f db/schema.sql

rm -rf "$RUN" && mkdir -p "$RUN" && chmod 777 "$RUN"
cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    proxy_temp_path $RUN/proxy;
    uwsgi_temp_path $RUN/uwsgi;
    scgi_temp_path $RUN/scgi;
    client_max_body_size 100m;
    server {
        listen 127.0.0.1:$PORT;
        root $SRC;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
CONF
nginx -c "$RUN/nginx.conf" -p "$RUN" &
NGINX=$!
# The server runs from its own working folder: under MONO_IOMAP=all the code's c:\MotoBiznesWS\… paths (offer files,
# KlientCenyDetal.txt) are read as $RUN/praca/c:/MotoBiznesWS/…, where runs put the files.
mkdir -p "$RUN/praca/c:/MotoBiznesWS/"{OfertaPH,OfertaMP,OfertaGP} && cd "$RUN/praca"
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$SRC" /socket=tcp:127.0.0.1:"$FCGI_PORT" /logfile="$RUN/fastcgi.log" &
FCGI=$!
trap 'kill $NGINX $FCGI 2>/dev/null' EXIT
trap 'exit 0' INT TERM
echo "ProfiBiznesWS on http://127.0.0.1:$PORT/"
wait $FCGI
