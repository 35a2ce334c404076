#!/usr/bin/env bash
# Stand-in for the game, which these machines lack. It makes a game folder with a scripts/ folder,
# writes the registry value that AoCFolderFinder reads (Mono keeps HKLM in
# /etc/mono/registry/LocalMachine), and then, as the game does while it is played, writes the lines
# of the combat log it is given into CombatLog-<date>_<time>.txt in that folder, a few at a time.
# Usage: game.sh COMBATLOG [GAMEFOLDER] [SECONDS BETWEEN WRITES]
set -euo pipefail
LOG=${1:?usage: game.sh COMBATLOG [GAMEFOLDER] [SECONDS]}
GAME=${2:-/tmp/conan-game}
PAUSE=${3:-2}

mkdir -p "$GAME/scripts"
SUDO=""
if [ "$(id -u)" != "0" ]; then SUDO="sudo"; fi
KEY="/etc/mono/registry/LocalMachine/software/funcom/age of conan"
$SUDO mkdir -p "$KEY"
printf '<values>\n<value name="LastInstalledClient"\ntype="string">%s</value>\n</values>\n' "$GAME" | $SUDO tee "$KEY/values.xml" >/dev/null

OUT="$GAME/CombatLog-$(date +%Y-%m-%d_%H%M).txt"
: > "$OUT"
echo "Game stand-in: writing $LOG into $OUT"
COUNT=0
while IFS= read -r LINE || [ -n "$LINE" ]; do
    printf '%s\n' "$LINE" >> "$OUT"
    COUNT=$((COUNT + 1))
    if [ $((COUNT % 3)) = 0 ]; then sleep "$PAUSE"; fi
done < "$LOG"
echo "Game stand-in: all $COUNT lines written"
