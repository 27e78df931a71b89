#!/usr/bin/env bash
# Stand-in for a graphics printer: CUPS with the cups-pdf queue "PDF" (each printed page lands
# as a PDF file under ~/PDF). Starts cupsd and adds the queue when they are absent.
pgrep -x cupsd >/dev/null || /usr/sbin/cupsd
for i in $(seq 20); do lpstat -r >/dev/null 2>&1 && break; sleep 0.5; done
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
