#!/usr/bin/env bash
# Starts the launcher against the stand-in server in stubs/server (see README.md).
set -e
cd "$(dirname "$0")"
PORT=${EQ_PORT:-5080}
SEED=${EQ_SEED:-stubs/server/seed.json}
if [ ! -f src/bin/Release/net48/EpicQuest.exe ] || [ ! -f stubs/server/bin/Release/net10.0/StubServer.dll ]; then
    dotnet build EpicQuest.sln -c Release -nologo -v q
fi
STARTED=()
trap '[ ${#STARTED[@]} -eq 0 ] || kill "${STARTED[@]}" 2>/dev/null' EXIT
answers() { (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; }
if ! answers; then
    dotnet stubs/server/bin/Release/net10.0/StubServer.dll --urls "http://127.0.0.1:$PORT" --seed "$SEED" \
        --Logging:LogLevel:Default=Warning > "${TMPDIR:-/tmp}/epicquest-stub-server.log" 2>&1 &
    STARTED+=($!)
    for _ in $(seq 100); do answers && break; sleep 0.1; done
fi
# The settings dialogs and the clipboard need a display.
if [ -z "$DISPLAY" ]; then
    SCREEN=57
    while [ -e "/tmp/.X11-unix/X$SCREEN" ]; do SCREEN=$((SCREEN + 1)); done
    Xvfb ":$SCREEN" -nolisten tcp > /dev/null 2>&1 &
    STARTED+=($!)
    export DISPLAY=":$SCREEN"
fi
MONO_IOMAP=all mono src/bin/Release/net48/EpicQuest.exe --Server "http://127.0.0.1:$PORT/" "$@"
