#!/usr/bin/env bash
# Builds, prepares a fresh database and starts the service on its own port (start.sh), starts
# RabbitMQ, the enova stand-in (stubs/Enova) for the FIKS request and the supplier-confirmation
# stand-in (stubs/ConfirmDelivery), the MP consignment service (stubs/KomisMP, 8098) and the mail server (stubs/Smtp, 587, its host
# name pointed at 127.0.0.1 in /etc/hosts), runs the tests against the service over SOAP, and stops what it started.
set -euo pipefail
cd "$(dirname "$0")"
export PORT=${TEST_PORT:-8090}
export PBWS_URL=http://127.0.0.1:$PORT PBWS_FRESH_DB=1 PBWS_ENOVA_QUEUE=pbws.test.getFiks
started=()
stop() { for pid in "${started[@]}"; do kill -- "$pid" 2>/dev/null || true; done; [ -z "${RABBIT:-}" ] || rabbitmqctl stop > /dev/null 2>&1 || true; }
trap stop EXIT

if ! rabbitmqctl status > /dev/null 2>&1; then
    rabbitmq-server > /tmp/pbws-test-rabbitmq.log 2>&1 &
    RABBIT=1
fi
dotnet build stubs/Enova -nologo -v q > /dev/null
dotnet build stubs/ConfirmDelivery -nologo -v q > /dev/null
dotnet build stubs/KomisMP -nologo -v q > /dev/null
dotnet build stubs/Smtp -nologo -v q > /dev/null
grep -q ' smtp.poczta.example$' /etc/hosts || echo '127.0.0.1 smtp.poczta.example' >> /etc/hosts || echo 'cannot add smtp.poczta.example to /etc/hosts' >&2
setsid ./start.sh > /tmp/pbws-test-start.log 2>&1 &
started+=(-$!)
rabbitmqctl await_startup --timeout 120 > /dev/null
dotnet stubs/Enova/bin/Debug/net10.0/EnovaStandIn.dll "$PBWS_ENOVA_QUEUE" > /tmp/pbws-test-enova.log 2>&1 &
started+=($!)
rm -f /tmp/pbws-test-confirm.log
dotnet stubs/ConfirmDelivery/bin/Debug/net10.0/ConfirmDeliveryStandIn.dll 8097 /tmp/pbws-test-confirm.log > /dev/null 2>&1 &
started+=($!)
rm -rf /tmp/pbws-test-komis /tmp/pbws-test-smtp.log && mkdir /tmp/pbws-test-komis && touch /tmp/pbws-test-smtp.log
dotnet stubs/KomisMP/bin/Debug/net10.0/KomisMPStandIn.dll 8098 /tmp/pbws-test-komis > /dev/null 2>&1 &
started+=($!)
dotnet stubs/Smtp/bin/Debug/net10.0/SmtpStandIn.dll 587 /tmp/pbws-test-smtp.log > /dev/null 2>&1 &
started+=($!)
for _ in $(seq 1 180); do
    curl -s -o /dev/null -w '%{http_code}' "$PBWS_URL/WSZwroty.asmx?WSDL" 2>/dev/null | grep -q 200 && break
    kill -0 -- "${started[0]}" 2>/dev/null || { cat /tmp/pbws-test-start.log; exit 1; }
    sleep 1
done
dotnet test tests --nologo
