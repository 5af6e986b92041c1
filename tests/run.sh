#!/bin/bash
# Builds the program, the library and the tests, then runs every test under Xvfb. Ends with
# "N passed, N failed" from the runner's own counts.
set -e
cd "$(dirname "$0")/.."
dotnet build src/Daldevel/TcpSpy.csproj -nologo -v q
dotnet build examples/HttpSpyExample/HttpSpyExample.csproj -nologo -v q
dotnet build tests/TcpSpy.Tests/TcpSpy.Tests.csproj -nologo -v q
runner=${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
set +e
# The tests get their own HOME, so what they save in Mono's registry store (~/.mono/registry)
# leaves the user's own settings as they were.
home=$(mktemp -d)
HOME=$home xvfb-run -a mono "$runner" tests/TcpSpy.Tests/bin/Debug/net48/TcpSpy.Tests.dll -noshadow -parallel none | tee /tmp/tcpspy-tests.log
status=${PIPESTATUS[0]}
rm -rf "$home"
summary=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" /tmp/tcpspy-tests.log | tail -1)
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
[ -n "$summary" ] || { echo "0 passed, 1 failed"; exit 1; }
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
exit $status
