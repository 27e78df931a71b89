#!/usr/bin/env bash
# Stand-in for the phone app: connects to the program's app server, sends one caller number
# and stays connected for a while, as the app does.
#   bash stubs/phoneapp.sh <number> [address] [port] [seconds connected]
exec 3<>/dev/tcp/"${2:-127.0.0.1}"/"${3:-8811}" || exit 1
printf '%s\n' "$1" >&3
sleep "${4:-60}"
exec 3>&-
