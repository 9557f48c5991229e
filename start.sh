#!/usr/bin/env bash
# Runs Gardanor.Mobile in a browser on this machine: builds, then starts
#   - the API stand-in (stubs/GardaNorApi)   on http://127.0.0.1:5090
#   - the PayTR stand-in (stubs/PayTr)       on http://127.0.0.1:5091
#   - the host (stubs/MauiHost, stands in for MAUI's BlazorWebView) on http://127.0.0.1:5000  <- open this
# The host runs in the foreground; stopping it (Ctrl-C) stops the two stand-ins as well.
#
# The phone stand-in reads, from the environment (passed through):
#   GARDANOR_LOCATION  the phone's location as "lat,lon" (e.g. "41.0082,28.9784"); unset = location off
#   GARDANOR_PHOTO     path of the photo the phone's camera/gallery returns; unset = no photo
# Example: GARDANOR_LOCATION="41.0082,28.9784" GARDANOR_PHOTO=/tmp/photo.jpg ./start.sh
set -euo pipefail
cd "$(dirname "$(readlink -f "$0")")"

API_URL=http://127.0.0.1:5090
PAYTR_URL=http://127.0.0.1:5091
HOST_URL=http://127.0.0.1:5000

[ -n "${GARDANOR_LOCATION:-}" ] && export GARDANOR_LOCATION
[ -n "${GARDANOR_PHOTO:-}" ] && export GARDANOR_PHOTO
echo "GARDANOR_LOCATION=${GARDANOR_LOCATION:-<unset: location off>}"
echo "GARDANOR_PHOTO=${GARDANOR_PHOTO:-<unset: no photo>}"

have_api=1
if ! compgen -G "stubs/GardaNorApi/*.csproj" > /dev/null; then
  have_api=0
  echo "warning: stubs/GardaNorApi has no project; starting without the API stand-in" >&2
fi

# The host page's stylesheets (Bootstrap 5.3.9, Ionicons 2.0.1) from the npm registry (stubs/MauiHost/package.json).
(cd stubs/MauiHost && npm install --no-audit --no-fund --loglevel=error)

# Build once, one project after the other (no parallel builds of the shared projects).
if [ "$have_api" = 1 ]; then dotnet build stubs/GardaNorApi -nologo -v quiet; fi
dotnet build stubs/PayTr -nologo -v quiet
dotnet build stubs/MauiHost -nologo -v quiet

pids=()
cleanup() {
  trap - EXIT INT TERM
  for pid in "${pids[@]}"; do
    # each process was started in its own session/process group: stop "dotnet run" and the app it started
    kill -TERM -- "-$pid" 2>/dev/null || true
  done
  for pid in "${pids[@]}"; do wait "$pid" 2>/dev/null || true; done
}
trap cleanup EXIT
trap 'exit 130' INT
trap 'exit 143' TERM

wait_for() { # url seconds
  local hostport=${1#http://} i
  for ((i = 0; i < $2 * 2; i++)); do
    if (exec 3<>"/dev/tcp/${hostport%%:*}/${hostport##*:}") 2>/dev/null; then return 0; fi
    sleep 0.5
  done
  echo "warning: $1 did not answer within $2 s" >&2
  return 1
}

if [ "$have_api" = 1 ]; then
  setsid dotnet run --no-build --project stubs/GardaNorApi --urls "$API_URL" &
  pids+=($!)
fi
setsid dotnet run --no-build --project stubs/PayTr --urls "$PAYTR_URL" &
pids+=($!)
if [ "$have_api" = 1 ]; then wait_for "$API_URL" 60 || true; fi
wait_for "$PAYTR_URL" 60 || true

setsid dotnet run --no-build --project stubs/MauiHost --urls "$HOST_URL" &
host=$!
pids+=($host)
wait_for "$HOST_URL" 60 && echo "Gardanor.Mobile: open $HOST_URL (Ctrl-C stops everything)"
wait "$host"
