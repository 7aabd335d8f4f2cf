#!/usr/bin/env bash
# Starts what the program needs on 127.0.0.1, each in the background: Redis, the MongoDB stand-in
# with the seed, and the account directory stand-in.
set -euo pipefail
cd "$(dirname "$0")"
redis-cli -h 127.0.0.1 ping >/dev/null 2>&1 || redis-server --bind 127.0.0.1 --port 6379 --daemonize yes --save "" >/dev/null
# Account directory stand-in (AccountServer/, SOAP on 127.0.0.1:5081): start it and wait until it answers.
(: </dev/tcp/127.0.0.1/5081) 2>/dev/null || { nohup dotnet run --project AccountServer >/tmp/account-server.log 2>&1 & for i in $(seq 300); do sleep 1; (: </dev/tcp/127.0.0.1/5081) 2>/dev/null && break; done; (: </dev/tcp/127.0.0.1/5081) 2>/dev/null; }
# MongoDB stand-in (mongo/, wire protocol on 127.0.0.1:27017, seeded from 001_DPSApi/seed into database DPS): start it and wait until it answers.
(: </dev/tcp/127.0.0.1/27017) 2>/dev/null || { nohup /usr/bin/python3 mongo/server.py 27017 DPS=../001_DPSApi/seed >/tmp/mongo-stub.log 2>&1 & for i in $(seq 50); do sleep 0.2; (: </dev/tcp/127.0.0.1/27017) 2>/dev/null && break; done; (: </dev/tcp/127.0.0.1/27017) 2>/dev/null; }
