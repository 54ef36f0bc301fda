#!/usr/bin/env bash
# Builds, starts and stops the site with its local stand-ins.
#   ./site.sh build   build the site (src/bin) and the stand-ins
#   ./site.sh start   start everything in the background; the site answers on http://127.0.0.1:$SITE_PORT/
#   ./site.sh stop    stop what start started
#   ./site.sh test    build, then run the tests (they start and stop a stack of their own)
# Settings (environment): SITE_PORT (8080), FCGI_PORT (SITE_PORT+1000), SITE_ROOT (web root, src/),
# STATE_DIR (.run/: pids, logs, generated configs).
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
SITE_PORT=${SITE_PORT:-8080}
FCGI_PORT=${FCGI_PORT:-$((SITE_PORT + 1000))}
SITE_ROOT=${SITE_ROOT:-$ROOT/src}
STATE=${STATE_DIR:-$ROOT/.run}
export MONO_IOMAP=all

build() {
    dotnet build "$ROOT/visitor_emanegment.csproj" -nologo -v q
}

wait_port() { # host port seconds
    for _ in $(seq 1 "$3"); do
        (exec 3<>"/dev/tcp/$1/$2") 2>/dev/null && return 0
        sleep 1
    done
    echo "nothing answers on $1:$2" >&2
    return 1
}

start() {
    mkdir -p "$STATE/tmp" "$SITE_ROOT/writereaddata"
    cat > "$STATE/nginx.conf" <<NGINX
worker_processes 1;
$( [ "$(id -u)" = 0 ] && echo "user root;" )
pid $STATE/nginx.pid;
error_log $STATE/nginx_error.log;
events { worker_connections 256; }
http {
    access_log off;
    client_max_body_size 20m;
    client_body_temp_path $STATE/tmp/body;
    fastcgi_temp_path $STATE/tmp/fastcgi;
    proxy_temp_path $STATE/tmp/proxy;
    uwsgi_temp_path $STATE/tmp/uwsgi;
    scgi_temp_path $STATE/tmp/scgi;
    server {
        listen 127.0.0.1:$SITE_PORT;
        root $SITE_ROOT;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_index lansavia.aspx;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
NGINX
    nohup fastcgi-mono-server4 --applications=/:"$SITE_ROOT" --socket=tcp:127.0.0.1:"$FCGI_PORT" \
        --logfile="$STATE/fastcgi.log" --loglevels=Standard > "$STATE/fastcgi.out" 2>&1 &
    echo $! > "$STATE/fastcgi.pid"
    wait_port 127.0.0.1 "$FCGI_PORT" 60
    nginx -c "$STATE/nginx.conf" -p "$STATE"
    wait_port 127.0.0.1 "$SITE_PORT" 20
    echo "site: http://127.0.0.1:$SITE_PORT/lansavia.aspx"
}

stop() {
    [ -f "$STATE/nginx.pid" ] && nginx -c "$STATE/nginx.conf" -p "$STATE" -s stop 2>/dev/null || true
    for p in "$STATE"/*.pid; do
        [ -f "$p" ] || continue
        kill "$(cat "$p")" 2>/dev/null || true
        rm -f "$p"
    done
}

case "${1:-}" in
    build) build ;;
    start) start ;;
    stop) stop ;;
    test) build && dotnet test "$ROOT/tests/tests.csproj" -nologo ;;
    *) sed -n '2,8p' "$0"; exit 2 ;;
esac
