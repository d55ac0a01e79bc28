#!/usr/bin/env bash
# Builds both programs and runs every test under a virtual display (Xvfb), then prints the totals.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
# The game runs full screen: its own 800x600 display, with a window manager to honour that.
Xvfb :77 -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 &
settings_display=$!
Xvfb :78 -screen 0 800x600x24 -nolisten tcp >/dev/null 2>&1 &
game_display=$!
sleep 1
DISPLAY=:78 openbox >/dev/null 2>&1 &
window_manager=$!
trap 'kill $settings_display $game_display $window_manager' EXIT
passed=0
failed=0
count() { # adds one runner's totals: $1 passed, $2 failed
  passed=$((passed + $1)); failed=$((failed + $2))
}

dotnet tool restore
dotnet build src/Aether.csproj -nologo -v q
dotnet build tests/Settings.Tests/Settings.Tests.csproj -nologo -v q
dotnet build tests/Game.Tests/Game.Tests.csproj -nologo -v q
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
set +e
DISPLAY=:77 mono "$runner" tests/Settings.Tests/bin/Debug/net48/Settings.Tests.dll -noshadow | tee /tmp/aether-settings-tests.log
set -e
line=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" /tmp/aether-settings-tests.log | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$line")
bad=$(( $(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$line") + $(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$line") ))
count $((total - bad)) $bad

set +e
DISPLAY=:78 dotnet test tests/Game.Tests/Game.Tests.csproj --no-build | tee /tmp/aether-game-tests.log
set -e
line=$(grep -E "Failed: +[0-9]+, Passed: +[0-9]+" /tmp/aether-game-tests.log | tail -1)
count "$(sed -E 's/.*Passed: +([0-9]+).*/\1/' <<<"$line")" "$(sed -E 's/.*Failed: +([0-9]+),.*/\1/' <<<"$line")"

echo "tests: $passed passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$passed" -gt 0 ]
