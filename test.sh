#!/usr/bin/env bash
# Builds everything and runs the launcher's xunit tests under Mono (see README.md).
set -eo pipefail
cd "$(dirname "$0")"
dotnet build EpicQuest.sln -c Release -nologo -v q
PACKAGES=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: *//')
RUNNER="$PACKAGES/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# The launcher keeps its settings under HOME, so each run starts from a fresh one.
TEST_HOME=$(mktemp -d)
trap 'rm -rf "$TEST_HOME"' EXIT
set +e
# Boxed text needs a console width, so the tests run on an 80-column terminal of their own.
export HOME="$TEST_HOME" MONO_IOMAP=all RUNNER
env -u XDG_CONFIG_HOME script -qec 'stty cols 80 rows 24; mono "$RUNNER" tests/bin/Release/net48/EpicQuest.Tests.dll -noshadow' /dev/null </dev/null 2>&1 | tee "$TEST_HOME/out"
set -e
SUMMARY=$(grep -E 'Total: [0-9]+' "$TEST_HOME/out" | tail -1)
TOTAL=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$SUMMARY")
FAILED=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$SUMMARY")
ERRORS=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$SUMMARY")
SKIPPED=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$SUMMARY")
echo "$(( ${TOTAL:-0} - ${FAILED:-0} - ${SKIPPED:-0} )) passed, $(( ${FAILED:-0} + ${ERRORS:-0} )) failed"
[ "${TOTAL:-0}" -gt 0 ] && [ "${FAILED:-1}" -eq 0 ] && [ "${ERRORS:-1}" -eq 0 ]
