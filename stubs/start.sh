#!/usr/bin/env bash
# Starts the stand-ins for the hosts these machines lack - the web site with the update file, the
# stats server and the game - and then the program, pointed at them. Build first with
# `dotnet build`. Stopping the program stops the stand-ins.
# Usage: stubs/start.sh [COMBATLOG]   (the game plays the tests' combat log by default)
set -euo pipefail
cd "$(dirname "$0")/.."
LOG=${1:-tests/Conan_Stats.Tests/Logs/CombatLog-2010-05-14_2103.txt}
BIN=src/Conan_Stats/bin/Debug/net48
RUN=${TMPDIR:-/tmp}/conan-stats
mkdir -p "$RUN"
trap 'kill $(jobs -p) 2>/dev/null || true' EXIT

# The web site: the version file, a page about the new version and the update installer
mcs -nologo -out:stubs/update-site/ConanStatsSetup.exe stubs/update-site/ConanStatsSetup.cs
python3 -m http.server 8000 --bind 127.0.0.1 --directory stubs/update-site > "$RUN/site.log" 2>&1 &

# The stats server, with one account: user name Hero, password secret, guild Lions
mono stubs/StatsServer/bin/Debug/net48/StatsServer.exe --port 4800 --least-version 1.0.0.0 \
    --account Hero:secret:Lions --bad-logs "$RUN/BadLogs.txt" \
    --events stubs/update-site/events --events-url http://127.0.0.1:8000/events/ &

# The game, writing its combat log into its folder while it is played
bash stubs/game/game.sh "$LOG" "$RUN/game" 10 &

# The program's application settings, pointed at the stand-ins
sed -i -e 's|<value>203.0.113.6</value>|<value>127.0.0.1</value>|' \
    -e 's|<value>http://www.statsmaker.example/ConanStats/ConanStatsVersion.txt</value>|<value>http://127.0.0.1:8000/ConanStatsVersion.txt</value>|' \
    "$BIN/Conan_Stats.exe.config"

MONO_IOMAP=all mono "$BIN/Conan_Stats.exe"
