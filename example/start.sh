#!/usr/bin/env bash
# Builds the web part, lays out the example site and serves it on http://127.0.0.1:$PORT/ with
# fastcgi-mono-server4 behind nginx, until stopped (Ctrl+C or SIGTERM).
# Settings: PORT (8080), FASTCGI_PORT (PORT + 1), SITE (example/site), IS_SITE_ADMIN (true),
# BUILD (1; 0 uses the assemblies already built).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(dirname "$here")
PORT=${PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-$((PORT + 1))}
SITE=${SITE:-$here/site}
IS_SITE_ADMIN=${IS_SITE_ADMIN:-true}

if [[ ${BUILD:-1} == 1 ]]; then
    dotnet build "$root/src/Garvorix.WebParts.TargetAndObjectives.csproj" -nologo -v q
fi

controls=$SITE/_CONTROLTEMPLATES/Garvorix.WebParts.TargetAndObjectives/TargetAndObjectivesWebPart
images=$SITE/_layouts/images/Garvorix.WebParts.TargetAndObjectives
mkdir -p "$SITE/bin" "$SITE/App_Data" "$SITE/tmp" "$controls" "$images"
cp "$root"/src/bin/Debug/net48/*.dll "$SITE/bin/"
cp "$root"/src/TargetAndObjectivesWebPart/TargetAndObjectivesWebPartUserControl.ascx "$controls/"
cp "$root"/src/Images/Garvorix.WebParts.TargetAndObjectives/topgrad.gif "$images/"
cp "$here/Default.aspx" "$SITE/"
sed "s|@IS_SITE_ADMIN@|$IS_SITE_ADMIN|" "$here/web.config" >"$SITE/web.config"
sed -e "s|@SITE@|$SITE|g" -e "s|@PORT@|$PORT|g" -e "s|@FASTCGI_PORT@|$FASTCGI_PORT|g" "$here/nginx.conf" >"$SITE/nginx.conf"

# The web part's settings as an administrator sets them at installation: the data file's path only.
store=$SITE/App_Data/TargetAndObjectivesWebPart1.txt
[[ -f $store ]] || echo "DataPath=$SITE/App_Data/TargetsAndObjectives.xml" >"$store"

trap 'kill $(jobs -p) 2>/dev/null' EXIT
trap 'exit 143' TERM INT
fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" >"$SITE/fastcgi.log" 2>&1 &
nginx -p "$SITE" -c "$SITE/nginx.conf" &
echo "Serving http://127.0.0.1:$PORT/"
wait -n
