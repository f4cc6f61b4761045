#!/usr/bin/env bash
# Installs what TechSite needs on a Debian machine: Mono, the FastCGI host, nginx, SQLite, the
# SMTP stand-in, and the time-zone folder that lets Mono find "Eastern Standard Time".
set -e
export DEBIAN_FRONTEND=noninteractive
apt-get update -q
apt-get install -y -q mono-complete mono-fastcgi-server4 nginx-light sqlite3 python3-aiosmtpd
mkdir -p /usr/local/share/techsite-zoneinfo
ln -sfn /usr/share/zoneinfo/America/New_York "/usr/local/share/techsite-zoneinfo/Eastern Standard Time"
