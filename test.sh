#!/bin/bash
# Builds everything and runs the tests (under Xvfb, since the code shows message boxes).
set -euo pipefail
cd "$(dirname "$0")"
gcc -shared -fPIC -o stubs/preload/preload.so stubs/preload/preload.c -ldl
dotnet build InverterEdge.slnx -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a env LD_PRELOAD="$PWD/stubs/preload/preload.so" mono "$runner" tests/bin/Debug/Tests.dll -parallel none -noshadow "$@"
