#!/usr/bin/env bash
# Builds every part and runs the tests under Mono inside a virtual X display.
# Prints the runner's summary as a last line "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all temp=/tmp
dotnet build SoftwareAssessment.slnx -nologo -v quiet
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
out=$(mktemp)
set +e
xvfb-run -a mono "$runner" tests/SoftwareAssessment.Tests/bin/Debug/net48/SoftwareAssessment.Tests.dll -noshadow -parallel none "$@" 2>&1 | tee "$out"
status=${PIPESTATUS[0]}
set -e
summary=$(grep -E 'Total: [0-9]+' "$out" | tail -n 1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
exit "$status"
