#!/usr/bin/env bash
# Builds both programs and runs every test under a virtual display (Xvfb), then prints the totals.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :77 -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 &
  xvfb_pid=$!
  trap 'kill $xvfb_pid' EXIT
  export DISPLAY=:77
  sleep 1
fi
passed=0
failed=0
count() { # adds one runner's totals: $1 passed, $2 failed
  passed=$((passed + $1)); failed=$((failed + $2))
}

dotnet tool restore
dotnet build src/Aether.csproj -nologo -v q
dotnet build tests/Settings.Tests/Settings.Tests.csproj -nologo -v q
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
set +e
mono "$runner" tests/Settings.Tests/bin/Debug/net48/Settings.Tests.dll -noshadow | tee /tmp/aether-settings-tests.log
set -e
line=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" /tmp/aether-settings-tests.log | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$line")
bad=$(( $(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$line") + $(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$line") ))
count $((total - bad)) $bad

echo "tests: $passed passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$passed" -gt 0 ]
