#!/usr/bin/env bash
# Builds the identity provider (006) into the site's bin/, makes this machine's certificates and
# web.config if missing, and starts fastcgi-mono-server4 and nginx (TLS) on 127.0.0.1; the same for
# the relying-party site ../RelyingPartySite (applications / and /saml11/) on a port of its own.
# Stop with stop.sh. Settings: IDP_RUN_DIR (certificates, logs, pids; default /tmp/solmeren-idp),
# IDP_HOST (127.0.0.1), IDP_PORT (8443, https), IDP_FCGI_PORT (9001), RP_PORT (IDP_PORT + 10, https),
# RP_FCGI_PORT (IDP_FCGI_PORT + 10), IDP_SQL_PORT (14330). Before the sites it starts the SQL Server stand-in
# (stubs/SqlServer) and makes the role database.
set -euo pipefail
SITE="$(cd "$(dirname "$0")" && pwd)"
ROOT="$(cd "$SITE/../.." && pwd)"
RUN="${IDP_RUN_DIR:-/tmp/solmeren-idp}"
HOST="${IDP_HOST:-127.0.0.1}"
PORT="${IDP_PORT:-8443}"
FCGI_PORT="${IDP_FCGI_PORT:-9001}"
SQL_PORT="${IDP_SQL_PORT:-14330}"
RP_SITE="$(cd "$SITE/../RelyingPartySite" && pwd)"
RP_PORT="${RP_PORT:-$((PORT + 10))}"
RP_FCGI_PORT="${RP_FCGI_PORT:-$((FCGI_PORT + 10))}"
mkdir -p "$RUN" "$SITE/bin" "$RP_SITE/bin" "$RP_SITE/saml11/bin"
"$SITE/stop.sh"

# The site's bin/ gets 006 and the assemblies it references (WIF and Security.Cryptography stand-ins).
dotnet build "$ROOT/006_SolmerenIdentityModel/Solmeren.IdentityModel.csproj" -nologo -v q -o "$RUN/build"
for bin in "$SITE/bin" "$RP_SITE/bin" "$RP_SITE/saml11/bin"; do cp "$RUN/build/"*.dll "$bin/"; done

# The SQL Server stand-in for SqlAttributeStore and SqlArtifactStorage: it runs 006's artifact store
# schema and the site's attribute table, then listens on 127.0.0.1:$SQL_PORT.
dotnet build "$ROOT/stubs/SqlServer/SqlServer.csproj" -nologo -v q -o "$RUN/sqlserver"
nohup mono "$RUN/sqlserver/SqlServer.exe" "$SQL_PORT" "$ROOT/006_SolmerenIdentityModel/sql/ArtifactStore.sql" \
    "$SITE/App_Data/Attributes.sql" > "$RUN/sqlserver.out" 2>&1 &
echo $! > "$RUN/sqlserver.pid"
for _ in $(seq 1 30); do
    grep -q listening "$RUN/sqlserver.out" && break
    sleep 1
done
# The role database of Mono's SqliteRoleProvider.
rm -f "$RUN/roles.sqlite"
sqlite3 "$RUN/roles.sqlite" < "$SITE/App_Data/Roles.sql"

# Signing certificate and service certificate (the latter also serves TLS), password-less PFX in
# the 3DES/SHA1 form that Mono reads.
make_cert() { # name subject [extensions]
    [ -f "$RUN/$1.pfx" ] && return
    openssl req -x509 -newkey rsa:2048 -sha256 -nodes -days 3650 -subj "$2" ${3:+-addext "$3"} \
        -keyout "$RUN/$1.key" -out "$RUN/$1.crt" 2>/dev/null
    openssl pkcs12 -export -inkey "$RUN/$1.key" -in "$RUN/$1.crt" -out "$RUN/$1.pfx" -passout pass: \
        -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
}
make_cert signing "/CN=Solmeren example signing"
make_cert service "/CN=$HOST" "subjectAltName=IP:127.0.0.1,DNS:localhost"
# The artifact relying party's own certificate: it signs the pointer requests (wsign), the site
# holds only the certificate.
make_cert rp-artifact "/CN=Solmeren example artifact relying party"
# The encrypting relying party's certificate (the site encrypts its tokens to it) and the symmetric
# key that signs simple web tokens.
make_cert rp-encryption "/CN=Solmeren example encrypting relying party"
[ -f "$RUN/swt.key" ] || openssl rand -base64 32 > "$RUN/swt.key"
[ -f "$RUN/machinekey" ] || echo "$(openssl rand -hex 64) $(openssl rand -hex 32)" > "$RUN/machinekey"
read -r VALIDATION_KEY DECRYPTION_KEY < "$RUN/machinekey"

# The relying party trusts the signing certificate (its DER form and SHA-1 thumbprint).
SIGNING_CRT="$(openssl x509 -in "$RUN/signing.crt" -outform der | base64 -w0)"
SIGNING_THUMBPRINT="$(openssl x509 -in "$RUN/signing.crt" -noout -fingerprint -sha1 | sed 's/.*=//; s/://g')"
for dir in "$SITE" "$RP_SITE" "$RP_SITE/saml11"; do
    sed -e "s|@SIGNING_PFX@|$(base64 -w0 "$RUN/signing.pfx")|" -e "s|@SERVICE_PFX@|$(base64 -w0 "$RUN/service.pfx")|" \
        -e "s|@SIGNING_CRT@|$SIGNING_CRT|" -e "s|@SIGNING_THUMBPRINT@|$SIGNING_THUMBPRINT|" \
        -e "s|@RP_ARTIFACT_CRT@|$(openssl x509 -in "$RUN/rp-artifact.crt" -outform der | base64 -w0)|" \
        -e "s|@RP_ENCRYPTION_CRT@|$(openssl x509 -in "$RUN/rp-encryption.crt" -outform der | base64 -w0)|" \
        -e "s|@SWT_KEY@|$(cat "$RUN/swt.key")|" -e "s|@SQL_PORT@|$SQL_PORT|" -e "s|@RUN_DIR@|$RUN|" \
        -e "s|@VALIDATION_KEY@|$VALIDATION_KEY|" -e "s|@DECRYPTION_KEY@|$DECRYPTION_KEY|" \
        -e "s|@HOST@|$HOST|g" -e "s|@PORT@|$PORT|g" -e "s|@RP_PORT@|$RP_PORT|g" "$dir/web.template.config" > "$dir/web.config"
done

# One TLS server of the nginx configuration: port, site folder, fastcgi port.
server_block() {
    cat <<BLOCK
    server {
        listen 127.0.0.1:$1 ssl;
        server_name $HOST;
        ssl_certificate $RUN/service.crt;
        ssl_certificate_key $RUN/service.key;
        root $2;
        # Both sites share the host 127.0.0.1, so a browser sends each the other's session cookies too.
        large_client_header_buffers 4 64k;
        # Mono serves any file of the site: keep the assemblies and scripts to ourselves.
        location ~ /bin/|\.sh\$ { return 404; }
        location / {
            fastcgi_pass 127.0.0.1:$3;
            # The sign-in replies set session cookies larger than nginx's default header buffer.
            fastcgi_buffer_size 64k;
            fastcgi_buffers 8 64k;
            # fastcgi_params passes HTTPS=on over TLS, which Mono turns into Request.IsSecureConnection.
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
BLOCK
}

cat > "$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/client_body;
    fastcgi_temp_path $RUN/fastcgi_temp;
    proxy_temp_path $RUN/proxy_temp;
    uwsgi_temp_path $RUN/uwsgi_temp;
    scgi_temp_path $RUN/scgi_temp;
$(server_block "$PORT" "$SITE" "$FCGI_PORT")
$(server_block "$RP_PORT" "$RP_SITE" "$RP_FCGI_PORT")
}
CONF

nohup fastcgi-mono-server4 --applications=/:"$SITE" --socket=tcp:127.0.0.1:"$FCGI_PORT" \
    --logfile="$RUN/fastcgi.log" --loglevels=Standard > "$RUN/fastcgi.out" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nohup fastcgi-mono-server4 --applications=/:"$RP_SITE",/saml11:"$RP_SITE/saml11" --socket=tcp:127.0.0.1:"$RP_FCGI_PORT" \
    --logfile="$RUN/rp-fastcgi.log" --loglevels=Standard > "$RUN/rp-fastcgi.out" 2>&1 &
echo $! > "$RUN/rp-fastcgi.pid"
nginx -p "$RUN" -e "$RUN/nginx-error.log" -c "$RUN/nginx.conf"

# The first request starts an application; wait for the federation metadata and the relying party's sign-out pages.
for URL in "https://$HOST:$PORT/FederationMetadata/2007-06/FederationMetadata.xml" \
           "https://$HOST:$RP_PORT/SignOut.aspx" "https://$HOST:$RP_PORT/saml11/SignOut.aspx"; do
    for i in $(seq 1 60); do
        curl -ksf -o /dev/null "$URL" && break
        if [ "$i" = 60 ]; then
            echo "The site did not answer $URL; see $RUN/*fastcgi.out, $RUN/*fastcgi.log, $RUN/nginx-error.log" >&2
            curl -ks "$URL" | head -c 3000 >&2 || true
            exit 1
        fi
        sleep 2
    done
done
echo "Identity provider site: https://$HOST:$PORT/ (signing certificate $RUN/signing.crt)"
echo "Relying-party site: https://$HOST:$RP_PORT/ (SAML 2.0, sign-in control SignIn.aspx), https://$HOST:$RP_PORT/saml11/ (SAML 1.1)"
