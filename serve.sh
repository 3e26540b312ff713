#!/usr/bin/env bash
# Serves the forum: fastcgi-mono-server4 on a loopback port behind nginx on 127.0.0.1:$PORT.
# Usage: [PORT=8080] ./serve.sh [webroot]    (webroot defaults to web/ in this repo)
# Ctrl-C or SIGTERM stops both servers.
set -euo pipefail
export PATH=$PATH:/usr/sbin:/sbin
repo=$(cd "$(dirname "$0")" && pwd)
port=${PORT:-8080}
root=$(realpath "${1:-$repo/web}")

# build the repo's own web/ if its dll is missing; a copied web root is served as it is
if [ "$root" = "$(realpath "$repo/web")" ] && [ ! -f "$root/bin/Galraria.dll" ]; then
	dotnet build "$repo/Galraria.csproj"
	for p in "$repo"/stubs/SqlServer/*.csproj; do [ -f "$p" ] && dotnet build "$p"; done
fi

# a free loopback port: nothing answers on it
fcgi=
for _ in $(seq 50); do
	p=$((20000 + RANDOM % 30000))
	if [ "$p" != "$port" ] && ! (exec 3<>"/dev/tcp/127.0.0.1/$p") 2>/dev/null; then fcgi=$p; break; fi
done
[ -n "$fcgi" ] || { echo "serve.sh: no free port for fastcgi" >&2; exit 1; }

run=$(mktemp -d "${TMPDIR:-/tmp}/galraria-serve.XXXXXX")
mkdir -p "$run"/{body,fastcgi,proxy,uwsgi,scgi,home,aspnet}
# Mono wants a writable HOME (~/.mono); it compiles the views under TMPDIR: keep them in $run
[ -n "${HOME:-}" ] && [ -w "$HOME" ] || export HOME=$run/home
sed -e "s#@PORT@#$port#g" -e "s#@FCGI@#$fcgi#g" -e "s#@ROOT@#$root#g" -e "s#@TMP@#$run#g" -e "s#@USER@#$(id -un)#g" \
	"$repo/host/nginx.conf" > "$run/nginx.conf"

mono_pid= nginx_pid=
stop() {
	trap - INT TERM EXIT
	kill $nginx_pid $mono_pid 2>/dev/null || true
	wait 2>/dev/null || true
	rm -rf "$run"
}
trap 'stop; exit 0' INT TERM
trap stop EXIT

# /tenpay: the payment gateway stand-in (stubs/TenPay), where the forum's TenPay_PayGateUrl setting points
TMPDIR=$run/aspnet fastcgi-mono-server4 /applications=/:"$root",/tenpay:"$repo/stubs/TenPay" /socket=tcp:127.0.0.1:"$fcgi" /printlog /loglevels=Standard &
mono_pid=$!
nginx -p "$run" -c "$run/nginx.conf" -e stderr &
nginx_pid=$!
echo "Galraria BBS: http://127.0.0.1:$port/ (web root $root, fastcgi on $fcgi)"
# either one ending stops the other (the EXIT trap)
st=0
wait -n "$mono_pid" "$nginx_pid" || st=$?
[ "$st" = 0 ] || echo "serve.sh: a server stopped ($st)" >&2
exit "$st"
