#!/usr/bin/env bash
# Builds, starts and stops the site with its local stand-ins (README: what each replaces).
#   ./site.sh build   build the site (src/bin), the stand-ins and the tests
#   ./site.sh start   start everything in the background; the site answers on http://127.0.0.1:$SITE_PORT/
#   ./site.sh stop    stop what start started
#   ./site.sh adduser <name> <role> <password>   a staff account (roles: admin user jtcp guide officer poi deo
#                     pao) in the running stack's database; the database is built afresh at each start
#   ./site.sh test    build, then run the tests (they start and stop a stack of their own)
# Settings (environment): SITE_PORT (8080), FCGI_PORT (SITE_PORT+1000), GATEWAY_PORT (8090), SMTP_PORT (2525),
# SQL_PORT (14330, as in src/web.config), PG_PORT (5433), SITE_ROOT (web root, src/), STATE_DIR (.run/: pids,
# logs, the database files, the mail received in the Maildir mail/); SITE_COPY=1 makes SITE_ROOT a fresh copy of
# src/ whose web.config points at this stack's ports (the tests run so, beside a site started on the defaults).
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
SITE_PORT=${SITE_PORT:-8080}
FCGI_PORT=${FCGI_PORT:-$((SITE_PORT + 1000))}
GATEWAY_PORT=${GATEWAY_PORT:-8090}
SMTP_PORT=${SMTP_PORT:-2525}
SQL_PORT=${SQL_PORT:-14330}
PG_PORT=${PG_PORT:-5433}
SITE_ROOT=${SITE_ROOT:-$ROOT/src}
STATE=${STATE_DIR:-$ROOT/.run}
PGBIN=/usr/lib/postgresql/15/bin
export MONO_IOMAP=all DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_hostBuilder__reloadConfigOnChange=false

build() {
    for p in visitor_emanegment.csproj stubs/sqlserver/sqlserver.csproj stubs/gateway/gateway.csproj; do
        dotnet build "$ROOT/$p" -nologo -v q
    done
}

wait_port() { # port seconds name
    for _ in $(seq 1 "$2"); do
        (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 1
    done
    echo "$3 does not answer on 127.0.0.1:$1 (logs in $STATE)" >&2
    return 1
}

as_postgres() {
    if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi
}

start() {
    if [ "${SITE_COPY:-}" = 1 ]; then
        rm -rf "$SITE_ROOT" && mkdir -p "$(dirname "$SITE_ROOT")" && cp -a "$ROOT/src" "$SITE_ROOT"
        sed -e "s/127.0.0.1,14330/127.0.0.1,$SQL_PORT/" -e "s/port=\"2525\"/port=\"$SMTP_PORT\"/" "$ROOT/src/web.config" > "$SITE_ROOT/web.config"
    fi
    mkdir -p "$STATE/tmp" "$STATE/pgsock" "$SITE_ROOT/writereaddata"
    [ "$(id -u)" = 0 ] && chown postgres "$STATE/pgsock"
    # PostgreSQL: a cluster of its own under $STATE, on loopback only.
    if [ ! -f "$STATE/pg/PG_VERSION" ]; then
        mkdir -p "$STATE/pg"
        [ "$(id -u)" = 0 ] && chown postgres "$STATE/pg"
        as_postgres "$PGBIN/initdb" -D "$STATE/pg" -A trust -U postgres --no-sync > "$STATE/initdb.log"
    fi
    as_postgres "$PGBIN/pg_ctl" -D "$STATE/pg" -l "$STATE/pg/postgres.log" -w \
        -o "-p $PG_PORT -k $STATE/pgsock -c listen_addresses=127.0.0.1 -c fsync=off" start > /dev/null
    for f in stubs/sqlserver/bin/sqlserver.dll stubs/gateway/bin/gateway.dll src/bin/visitor_emanegment.dll; do
        [ -f "$ROOT/$f" ] || { echo "$f is missing: run ./site.sh build first" >&2; return 1; }
    done
    # The SQL Server stand-in loads db/ into a fresh database, then speaks TDS.
    nohup dotnet "$ROOT/stubs/sqlserver/bin/sqlserver.dll" --port "$SQL_PORT" --database visitor --db "$ROOT/db" \
        --pg "Host=127.0.0.1;Port=$PG_PORT;Username=postgres" > "$STATE/sqlserver.log" 2>&1 &
    echo $! > "$STATE/sqlserver.pid"
    # The bank's gateways and the SMS gateway; the mail sink.
    nohup dotnet "$ROOT/stubs/gateway/bin/gateway.dll" --urls "http://127.0.0.1:$GATEWAY_PORT" \
        --KeyFile "$SITE_ROOT/key/RB-VISIT.key" --PreloginReturnUrl "http://127.0.0.1:$SITE_PORT/lansaviagpay.aspx" \
        > "$STATE/gateway.log" 2>&1 &
    echo $! > "$STATE/gateway.pid"
    nohup /usr/bin/python3 -m aiosmtpd -n -l "127.0.0.1:$SMTP_PORT" -c aiosmtpd.handlers.Mailbox "$STATE/mail" \
        > "$STATE/smtp.log" 2>&1 &
    echo $! > "$STATE/smtp.pid"
    # The site's outside addresses, pointed at the stand-ins (web.config reads this file over its own keys).
    local gw="http://127.0.0.1:$GATEWAY_PORT" site="http://127.0.0.1:$SITE_PORT"
    cat > "$SITE_ROOT/local.config" <<CONFIG
<appSettings>
  <add key="E-management_temp" value="Data Source=127.0.0.1,$SQL_PORT;Initial Catalog=visitor;User ID=visitor;Password=visitor;Enlist=false"/>
  <add key="sms_gateway_url" value="$gw/failsafe/HttpLink"/>
  <add key="sbi_prelogin_url" value="$gw/merchant/merchantprelogin.htm"/>
  <add key="sbi_prelogin_admin_url" value="$gw/merchant/merchantprelogin.htm"/>
  <add key="sbi_epay_url" value="$gw/secure/AggregatorHostedListener"/>
  <add key="epay_response_url" value="$site/lansaviagepay.aspx"/>
  <add key="sbi_epay_test_url" value="$gw/secure/AggregatorHostedListener"/>
  <add key="tst_return_url" value="$site/lansaviagepay.aspx"/>
  <add key="sbi_double_verification_url" value="$gw/thirdparties/doubleverification.htm"/>
  <add key="sbi_double_verification_merchant_url" value="$gw/thirdparties/doubleverification.htm"/>
  <add key="dv_return_url" value="$site/payment_re_verification.aspx"/>
  <add key="dv_return_url_museum" value="$site/payment_re_verification_museum.aspx"/>
  <add key="dv_return_url_museum2" value="$site/payment_re_verification_museum.2.aspx"/>
  <add key="visitor_portal_url" value="$gw/visitorportal/search.aspx"/>
</appSettings>
CONFIG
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
    include /etc/nginx/mime.types;
    server {
        listen 127.0.0.1:$SITE_PORT;
        root $SITE_ROOT;
        index lansavia.aspx;
        # Static files are served here and a missing one is a plain 404, as IIS does, so that a browser's
        # request for a missing file never reaches the site's error handling; code and settings are not served.
        location ~ (^/(bin|obj|key)/|\.(config|cs|asax|master|ascx|key|pdb|dll|csproj)\$) { return 404; }
        location / { try_files \$uri \$uri/ =404; }
        location ~ \.(aspx|ashx|asmx|svc|axd)(/|\$) {
            include /etc/nginx/fastcgi_params;
            fastcgi_index lansavia.aspx;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_read_timeout 300s;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
NGINX
    nohup fastcgi-mono-server4 --applications=/:"$SITE_ROOT" --socket=tcp:127.0.0.1:"$FCGI_PORT" \
        --logfile="$STATE/fastcgi.log" --loglevels=Standard > "$STATE/fastcgi.out" 2>&1 &
    echo $! > "$STATE/fastcgi.pid"
    nginx -c "$STATE/nginx.conf" -p "$STATE"
    wait_port "$SQL_PORT" 180 "the SQL Server stand-in"
    wait_port "$GATEWAY_PORT" 60 "the gateway stand-in"
    wait_port "$SMTP_PORT" 30 "the mail sink"
    wait_port "$FCGI_PORT" 60 "fastcgi-mono-server4"
    wait_port "$SITE_PORT" 20 "nginx"
    curl -s -m 300 -o /dev/null "http://127.0.0.1:$SITE_PORT/lansavia.aspx" || true   # Mono compiles the site
    echo "site: http://127.0.0.1:$SITE_PORT/lansavia.aspx"
}

adduser() { # name role password: a staff account in the running stack's database (gone at the next start)
    [ $# = 3 ] || { echo "usage: $0 adduser <name> <role> <password>" >&2; return 2; }
    case "$2" in admin|user|jtcp|guide|officer|poi|deo|pao) ;; *) echo "unknown role $2" >&2; return 2 ;; esac
    local hash; hash=$(printf %s "$3" | sha256sum | cut -d' ' -f1 | tr a-f A-F)
    psql -h 127.0.0.1 -p "$PG_PORT" -U postgres -d visitor -q -v ON_ERROR_STOP=1 \
        -v name="$1" -v role="$2" -v pwd="$hash" <<'SQL' && echo "user $1 ($2) added"
BEGIN;
INSERT INTO aspnet_users (applicationid, username, loweredusername)
    SELECT applicationid, :'name', lower(:'name') FROM aspnet_applications WHERE loweredapplicationname = '/';
INSERT INTO aspnet_membership (applicationid, userid, password)
    SELECT applicationid, userid, :'pwd' FROM aspnet_users WHERE loweredusername = lower(:'name');
INSERT INTO aspnet_usersinroles (userid, roleid)
    SELECT u.userid, r.roleid FROM aspnet_users u JOIN aspnet_roles r ON r.applicationid = u.applicationid
    WHERE u.loweredusername = lower(:'name') AND r.loweredrolename = :'role';
COMMIT;
SQL
}

stop() {
    [ -f "$STATE/nginx.pid" ] && nginx -c "$STATE/nginx.conf" -p "$STATE" -s stop 2>/dev/null || true
    for p in "$STATE"/*.pid; do
        [ -f "$p" ] || continue
        kill "$(cat "$p")" 2>/dev/null || true
        rm -f "$p"
    done
    [ -f "$STATE/pg/postmaster.pid" ] && as_postgres "$PGBIN/pg_ctl" -D "$STATE/pg" -m fast -w stop > /dev/null || true
}

case "${1:-}" in
    build) build ;;
    start) start ;;
    stop) stop ;;
    adduser) shift; adduser "$@" ;;
    test) build && dotnet test "$ROOT/tests/tests.csproj" -nologo ;;
    *) sed -n '2,11p' "$0"; exit 2 ;;
esac
