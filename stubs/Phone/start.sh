#!/usr/bin/env bash
# Starts the app on the phone stand-in with its backend replacement: the server on 127.0.0.1:5080 with a database file
# (default stubs/Server/photographer.db, made with the seed data when new), then the phone; the server stops when the phone ends.
set -e
cd "$(dirname "$0")/../.."
db=${1:-stubs/Server/photographer.db}
dotnet build stubs/Server -nologo -v q >/dev/null
dotnet build stubs/Phone -nologo -v q >/dev/null
dotnet run --no-build --project stubs/Server -- --port 5080 --db "$db" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; do sleep 0.3; done
dotnet run --no-build --project stubs/Phone
