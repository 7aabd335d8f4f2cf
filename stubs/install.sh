#!/usr/bin/env bash
# Installs the Debian packages the stand-ins and the program need on a new machine.
set -euo pipefail
need=()
for p in redis-server python3-mockupdb python3-mongomock wkhtmltopdf; do
    dpkg -s "$p" >/dev/null 2>&1 || need+=("$p")
done
if [ ${#need[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi
