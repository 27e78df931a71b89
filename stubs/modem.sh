#!/usr/bin/env bash
# Stand-in for a serial caller-ID modem: a socat pseudo-terminal pair whose one end is linked as
# /dev/ttyUSB<n> (the port the program binds) and whose other end is /tmp/modem<n>.
#   bash stubs/modem.sh start <n>           make the pair (runs in the background)
#   bash stubs/modem.sh call <n> <number>   send one caller ID line "NMBR = <number>"
case "$1" in
start)
  socat pty,raw,echo=0,link=/dev/ttyUSB"$2" pty,raw,echo=0,link=/tmp/modem"$2" &
  for i in $(seq 20); do [ -e /tmp/modem"$2" ] && break; sleep 0.2; done ;;
call)
  printf 'RING\r\nNMBR = %s\r\n' "$3" > /tmp/modem"$2" ;;
*)
  echo "usage: $0 start <n> | call <n> <number>"; exit 2 ;;
esac
