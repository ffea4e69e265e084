#!/usr/bin/env bash
# Stops the nginx, the fastcgi-mono-server4s and the SQL Server stand-in that start.sh started (by their pid files).
RUN="${IDP_RUN_DIR:-/tmp/solmeren-idp}"
for f in "$RUN/nginx.pid" "$RUN/fastcgi.pid" "$RUN/rp-fastcgi.pid" "$RUN/sqlserver.pid"; do
    if [ -f "$f" ]; then
        kill "$(cat "$f")" 2>/dev/null || true
        rm -f "$f"
    fi
done
