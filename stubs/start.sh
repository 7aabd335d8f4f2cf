#!/usr/bin/env bash
# Starts what the program needs on 127.0.0.1, each in the background: Redis.
set -euo pipefail
cd "$(dirname "$0")"
redis-cli -h 127.0.0.1 ping >/dev/null 2>&1 || redis-server --bind 127.0.0.1 --port 6379 --daemonize yes --save "" >/dev/null
