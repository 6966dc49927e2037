#!/usr/bin/env bash
# Builds and starts the site on http://127.0.0.1:8090: MariaDB with the WebAdmin schema, the LiveZilla
# stand-in (chat status LIVEZILLA_STATUS, 0 unless set) on 127.0.0.1:8091, fastcgi-mono-server4 on
# 127.0.0.1:9090 and nginx. Run it as root; run it again to restart. Logs: src/Net.NetHT/Logs and .run/.
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
run=$root/.run
mkdir -p "$run"

for pidfile in "$run"/*.pid; do
    [ -e "$pidfile" ] || continue
    pid=$(cat "$pidfile")
    kill "$pid" 2>/dev/null || true
    while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done
    rm -f "$pidfile"
done

dotnet build src/Net.NetHT -nologo -v q
dotnet build stubs/LiveZilla -nologo -v q

service mariadb start
mysql -u root < src/Net.NetHT/App_Data/WebAdmin.sql

nohup mono stubs/LiveZilla/bin/Debug/net48/LiveZilla.exe http://127.0.0.1:8091/ "${LIVEZILLA_STATUS:-0}" "$run/livezilla-track.log" > "$run/livezilla.out" 2>&1 &
echo $! > "$run/livezilla.pid"

nohup fastcgi-mono-server4 /applications=/:"$root/src/Net.NetHT/" /socket=tcp:127.0.0.1:9090 > "$run/fastcgi.out" 2>&1 &
echo $! > "$run/fastcgi.pid"

cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
    access_log $run/nginx-access.log;
    server {
        listen 127.0.0.1:8090;
        root $root/src/Net.NetHT;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9090;
        }
    }
}
CONF
nginx -e "$run/nginx-error.log" -c "$run/nginx.conf"

for i in $(seq 60); do
    curl -s -o /dev/null http://127.0.0.1:8090/ && curl -s -o /dev/null http://127.0.0.1:8091/ && exit 0
    sleep 1
done
echo "the site did not answer on http://127.0.0.1:8090/" >&2
exit 1
