#!/bin/bash
# Starts the program as a user runs it: builds if needed, starts the drive stand-in (serial end at
# /dev/ttyUSB9, S7 side at 127.0.0.1:10102) and opens the window from 003_InverterEdge/data/run, whose
# parent holds the template workbooks. Without a display: xvfb-run -a ./start.sh
# ./start.sh v20 starts the drive stand-in as a V20 (its table: params.txt, then v20.txt).
set -euo pipefail
cd "$(dirname "$0")"
[ stubs/preload/preload.so -nt stubs/preload/preload.c ] || gcc -shared -fPIC -o stubs/preload/preload.so stubs/preload/preload.c -ldl
[ -f 003_InverterEdge/bin/Debug/InverterEdge.exe ] && [ -f stubs/DriveSim/bin/Debug/DriveSim.exe ] || dotnet build InverterEdge.slnx -nologo -v q
run=003_InverterEdge/data/run
mkdir -p "$run/C:"
cat stubs/DriveSim/params.txt > "$run/params.txt"
[ "${1:-}" != v20 ] || cat stubs/DriveSim/v20.txt >> "$run/params.txt"
socat pty,raw,echo=0,link=/dev/ttyUSB9 pty,raw,echo=0,link=/tmp/inverteredge-drive &
sleep 1
mono stubs/DriveSim/bin/Debug/DriveSim.exe --params "$run/params.txt" --serial /tmp/inverteredge-drive \
    --tcp 127.0.0.1:10102 --dump "$run/drive.txt" < /dev/null > /dev/null &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
cd "$run"
S7_PORT=10102 LD_PRELOAD="$PWD/../../../stubs/preload/preload.so" mono ../../bin/Debug/InverterEdge.exe
