#!/usr/bin/env bash
# Builds TechSite and serves it on 127.0.0.1:$PORT (default 8080): nginx in front of
# fastcgi-mono-server4, the aiosmtpd SMTP stand-in on the port of Web.config's mail settings
# (mail lands in $RUN/mail as a Maildir), and a fresh SQLite database from App_Data/schema.sql
# when there is none. Ctrl-C stops them all. SITE (default src) and RUN (default .run) may point
# elsewhere; NO_BUILD=1 skips the build.
set -e
top=$(cd "$(dirname "$0")" && pwd)
PORT=${PORT:-8080}
SITE=$(cd "${SITE:-$top/src}" && pwd)
RUN=${RUN:-$top/.run}
[ -n "$NO_BUILD" ] || dotnet build "$top/src" -nologo -v q
mkdir -p "$RUN/tmp"
RUN=$(cd "$RUN" && pwd)
[ -f "$SITE/App_Data/TechSite.db" ] || sqlite3 "$SITE/App_Data/TechSite.db" < "$SITE/App_Data/schema.sql"
smtp_port=$(grep -o 'port="[0-9]*"' "$SITE/Web.config" | head -n 1 | tr -dc 0-9)

cat > "$RUN/nginx.conf" <<CONF
daemon off;
user root;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    access_log off;
    client_max_body_size 20m;
    client_body_temp_path $RUN/tmp;
    fastcgi_temp_path $RUN/tmp;
    proxy_temp_path $RUN/tmp;
    uwsgi_temp_path $RUN/tmp;
    scgi_temp_path $RUN/tmp;
    server {
        listen 127.0.0.1:$PORT;
        location / {
            include /etc/nginx/fastcgi_params;
            # Keeps the port in Mono's folder redirect (/Tech -> http://HOST/Tech/).
            fastcgi_param HTTP_HOST \$host:\$server_port;
            fastcgi_param SCRIPT_FILENAME $SITE\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass unix:$RUN/fastcgi.sock;
        }
    }
}
CONF

pids=""
trap 'kill $pids 2>/dev/null; wait; exit 0' INT TERM EXIT
/usr/bin/python3 -m aiosmtpd -n -l "127.0.0.1:$smtp_port" -c aiosmtpd.handlers.Mailbox "$RUN/mail" > "$RUN/smtp.log" 2>&1 &
pids="$pids $!"
rm -f "$RUN/fastcgi.sock"
TZDIR=/usr/local/share/techsite-zoneinfo fastcgi-mono-server4 /applications=/:"$SITE" /socket=unix:"$RUN/fastcgi.sock" > "$RUN/mono.log" 2>&1 &
pids="$pids $!"
nginx -c "$RUN/nginx.conf" -p "$RUN" &
pids="$pids $!"
echo "TechSite on http://127.0.0.1:$PORT/"
wait
