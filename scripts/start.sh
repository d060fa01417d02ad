#!/usr/bin/env bash
# Installs what is missing, starts MariaDB and makes the database sims when it is absent, builds the app and serves it
# with fastcgi-mono-server4 behind nginx on http://127.0.0.1:8080/ in the foreground: Ctrl-C stops both.
set -euo pipefail
cd "$(dirname "$0")/.."
app=$(pwd)/src/WelleRel

bash scripts/install.sh mono-devel fonts-dejavu-core mariadb-server mono-fastcgi-server4 nginx-light libmono-microsoft-web-infrastructure1.0-cil

bash scripts/db.sh sims
dotnet build src/WelleRel

run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    proxy_temp_path $run/proxy;
    uwsgi_temp_path $run/uwsgi;
    scgi_temp_path $run/scgi;
    server {
        listen 127.0.0.1:8080;
        root $app;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF

fastcgi-mono-server4 /applications=/:"$app"/ /socket=tcp:127.0.0.1:9000 &
trap 'kill $! 2>/dev/null' EXIT
echo "Serving http://127.0.0.1:8080/ (Ctrl-C stops it)"
nginx -c "$run/nginx.conf" -g 'daemon off;'
