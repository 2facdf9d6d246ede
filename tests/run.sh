#!/usr/bin/env bash
# End-to-end tests, one a job: the built exe under Mono, copied into a fresh folder with a settings/
# written here, started from another folder. Run under a display (xvfb-run) for the dialog.
root=$(cd "$(dirname "$0")/.." && pwd)
export PATH="$root/stubs:$HOME/.dotnet/tools:$PATH"
pass=0 fail=0
check() { if eval "$2"; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL: $1"; fi; }
fresh() {
  d=$(mktemp -d); s=$d/settings; mkdir "$s"
  cp "$root/src/bin/Debug/net48/L2UpdaterLauncher.exe" "$d"
  echo '/bin/echo out && (Get-Location).Path | Set-Content ran.txt' > "$s/L2Updater.ps1"
}
launch() { (cd / && timeout 60 mono "$d/L2UpdaterLauncher.exe" >/dev/null); }
ran() { for i in $(seq 150); do [ -s "$s/ran.txt" ] && return; sleep 0.2; done; false; }

fresh; launch
check "updater runs in settings/ and can print" 'ran && [ "$(cat "$s/ran.txt")" = "$s" ]'

fresh; printf 'disableselfupdate = 1\nDisableSelfUpdate=10\nOther=1\n' > "$s/_settings.ini"; launch
check "only DisableSelfUpdate=1 turns to 0" 'ran && [ "$(cat "$s/_settings.ini")" = "$(printf "disableselfupdate = 0\nDisableSelfUpdate=10\nOther=1")" ]'
fresh; echo DisableSelfUpdate=0 > "$s/_settings.ini"; touch -d 2000-01-01Z "$s/_settings.ini"; launch
check "unchanged ini is not rewritten" 'ran && [ "$(stat -c %Y "$s/_settings.ini")" = 946684800 ]'

fresh; rm "$s/L2Updater.ps1"; echo DisableSelfUpdate=1 > "$s/_settings.ini"; launch & pid=$!
w=$(timeout 30 xdotool search --sync --name Updater | head -1)
check "missing script shows a dialog" '[ -n "$w" ] && xdotool key --window "$w" Return 2>/dev/null'
wait $pid; rc=$?
check "launcher ends after OK, ini untouched" '[ $rc = 0 ] && grep -qx DisableSelfUpdate=1 "$s/_settings.ini"'

echo "$pass passed, $fail failed"
[ $fail = 0 ]
