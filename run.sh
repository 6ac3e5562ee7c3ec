#!/bin/bash
# Serves a CalneLix site folder at http://127.0.0.1:PORT/ with fastcgi-mono-server4 behind nginx,
# in the foreground until stopped; stopping it ends both servers.
# Usage: ./run.sh [site folder] [port]
#   no folder: builds src/ into site/bin/ and serves site/; a folder given (a copy of site/) is served as it is.
#   port: 8080 unless given, or set in PORT.
set -e
ROOT=$(cd "$(dirname "$0")" && pwd)
if [ -z "$1" ]; then dotnet build "$ROOT/src" -nologo -v q; fi
SITE=$(cd "${1:-$ROOT/site}" && pwd)
PORT=${2:-${PORT:-8080}}
RUN=$(mktemp -d)
cat > "$RUN/nginx.conf" <<CONF
user root;
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events { worker_connections 64; }
http {
    access_log off;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    proxy_temp_path $RUN/proxy;
    uwsgi_temp_path $RUN/uwsgi;
    scgi_temp_path $RUN/scgi;
    server {
        listen 127.0.0.1:$PORT;
        root $SITE;
        location / {
            index Default.aspx;
            fastcgi_pass unix:$RUN/fcgi.sock;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
cleanup() { kill $FCGI $NGINX 2>/dev/null; wait; rm -rf "$RUN"; }
trap cleanup EXIT
trap 'exit 0' INT TERM
cd "$SITE"
fastcgi-mono-server4 /applications=/:"$SITE" /socket=unix:"$RUN/fcgi.sock" &
FCGI=$!
nginx -e "$RUN/error.log" -c "$RUN/nginx.conf" -g 'daemon off;' &
NGINX=$!
echo "CalneLix: serving $SITE at http://127.0.0.1:$PORT/"
wait
