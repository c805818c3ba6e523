#!/usr/bin/env bash
# Builds VALNEVIO and its tests and runs them all, under Xvfb where there is no display,
# on the device stand-in of stubs/ (the tests start it; the shim lets Mono open its port).
set -e
cd "$(dirname "$0")"
dotnet build tests/VALNEVIO.Tests.csproj -c Release -nologo -v q
mkdir -p stubs/bin
gcc -shared -fPIC -O2 -o stubs/bin/modemlines.so stubs/modemlines.c -ldl
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net472"
run=(env LD_PRELOAD="$PWD/stubs/bin/modemlines.so" mono "$runner/xunit.console.exe" tests/bin/Release/net48/VALNEVIO.Tests.dll -noshadow -parallel none "$@")
[ -n "$DISPLAY" ] || run=(xvfb-run -a "${run[@]}")
set +e
"${run[@]}" 2>&1 | tee /tmp/valnevio-tests.log
status=${PIPESTATUS[0]}
# the plain closing line: passed and failed counts from xunit's summary
awk '/Total:/ {gsub(",", ""); for (i = 1; i < NF; i++) n[$i] = $(i + 1)
  print "tests: " n["Total:"] - n["Errors:"] - n["Failed:"] - n["Skipped:"] " passed, " n["Errors:"] + n["Failed:"] " failed"}' /tmp/valnevio-tests.log
exit $status
