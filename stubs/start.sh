#!/usr/bin/env bash
# Stand-in part (not part of VALNEVIO): runs VALNEVIO on the device stand-in.
# Builds the stand-in and the modem-line shim, makes a pseudo-terminal with socat, linked
# at PORT (a name that SerialPort.GetPortNames lists), runs the simulated devices on its
# other end, and starts VALNEVIO with the shim preloaded. Without devices: one of each model.
#   stubs/start.sh [--port /dev/ttyUSB9] [--firmware FILE] [--no-program] [MODEL:ADDRESS[:KEY=VALUE...] ...]
# --firmware FILE: the devices answer the boot prompt and write an uploaded image to FILE.
# --no-program: only the stand-in, until it is stopped.
set -e
here=$(cd "$(dirname "$0")" && pwd)
root=$(dirname "$here")
port=/dev/ttyUSB9
firmware=""
program=yes
devices=()
while [ $# -gt 0 ]; do
  case "$1" in
    --port) port=$2; shift 2 ;;
    --firmware) firmware="--firmware $2"; shift 2 ;;
    --no-program) program=no; shift ;;
    *) devices+=("$1"); shift ;;
  esac
done
[ ${#devices[@]} -gt 0 ] || devices=(SPOD:001 HPOD:002 LPOD:003 ISSPA:004 CSAT:005 XSAT:006 MBT:007 KST:008)

mkdir -p "$here/bin"
[ "$here/bin/modemlines.so" -nt "$here/modemlines.c" ] ||
  gcc -shared -fPIC -O2 -o "$here/bin/modemlines.so" "$here/modemlines.c" -ldl
[ "$here/bin/DeviceStandIn.exe" -nt "$here/DeviceStandIn.cs" ] ||
  mcs -nologo -out:"$here/bin/DeviceStandIn.exe" "$here/DeviceStandIn.cs"

export STANDIN_ARGS="--pty $port $firmware ${devices[*]}"
standin=(socat PTY,link="$port",rawer SYSTEM:"exec mono $here/bin/DeviceStandIn.exe \$STANDIN_ARGS")
[ $program = yes ] || exec "${standin[@]}"

dotnet build "$root/MINEFEN.csproj" -c Release -nologo -v q
"${standin[@]}" &
trap 'kill $! 2>/dev/null' EXIT
while [ ! -e "$port" ]; do sleep 0.1; done
echo "Device stand-in on $port: ${devices[*]}"
LD_PRELOAD="$here/bin/modemlines.so" mono "$root/bin/Release/net48/VALNEVIO.exe"
