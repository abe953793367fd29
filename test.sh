#!/usr/bin/env bash
# Builds, prepares the database and starts the service on its own port (start.sh), runs the
# tests against it over SOAP, and stops what it started.
set -euo pipefail
cd "$(dirname "$0")"
export PORT=${TEST_PORT:-8090}
export PBWS_URL=http://127.0.0.1:$PORT
setsid ./start.sh > /tmp/pbws-test-start.log 2>&1 &
SERVICE=$!
trap 'kill -- -$SERVICE 2>/dev/null || true' EXIT
for _ in $(seq 1 180); do
    curl -s -o /dev/null -w '%{http_code}' "$PBWS_URL/WSZwroty.asmx?WSDL" 2>/dev/null | grep -q 200 && break
    kill -0 $SERVICE 2>/dev/null || { cat /tmp/pbws-test-start.log; exit 1; }
    sleep 1
done
dotnet test tests --nologo
