#!/bin/sh
# Prepares this machine for the program and its tests: Mono and Xvfb run them, Debian's CUPS
# with the cups-pdf printer stands in for a printer, and tshark does the work of the Ethereal
# tool behind the tethereal.exe stand-in.
set -e
missing=""
for package in mono-devel libgdiplus xvfb xauth tshark cups printer-driver-cups-pdf; do
	dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
for i in $(seq 30); do
	[ "$(LC_ALL=C lpstat -r 2>/dev/null)" = "scheduler is running" ] && break
	pgrep -x cupsd >/dev/null || cupsd
	sleep 1
done
if ! lpstat -p PDF >/dev/null 2>&1; then
	lpadmin -p PDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
	lpadmin -d PDF
fi
"$(dirname "$0")/register-ethereal.sh"
