#!/bin/bash
# Builds FVReboot once, then runs it under Mono as a user does, each case in its own folder.
root=$(cd "$(dirname "$0")/.." && pwd)
bin=$(mktemp -d)
dotnet build "$root/src" -o "$bin" -nologo -v q >/dev/null || { echo "build failed"; exit 1; }
pass=0 fail=0
check() { # NAME OUTPUT [grep -F pattern | !pattern]...
  local name=$1 out=$2 ok=1 p; shift 2
  for p; do
    if [[ $p == !* ]]; then grep -qF -- "${p#!}" <<<"$out" && ok=0
    else grep -qF -- "$p" <<<"$out" || ok=0; fi
  done
  if ((ok)); then pass=$((pass + 1)); echo "ok: $name"; else fail=$((fail + 1)); printf 'FAIL: %s\n%s\n' "$name" "$out"; fi
}
case_dir() { # STUB_NAME... : a fresh folder with FVReboot.exe and the stand-in under these names
  dir=$(mktemp -d); cp "$bin"/FVReboot.exe* "$dir"
  for n; do cp "$root/stubs/FlightplanVisualizer.exe" "$dir/$n"; done
}
fvr() { mono "$dir/FVReboot.exe" "$@" </dev/null 2>&1; }
busy() { # NAME SECONDS: a process of that name that runs so long
  cp "$(command -v sleep)" "$dir/$1"; "$dir/$1" "$2" & busy_pid=$!
}
enter='Press ENTER to close this window'

case_dir FlightplanVisualizer.exe; busy fvr-busy-$$ 4; start=$SECONDS
out=$(fvr fvr-busy-$$); waited=$((SECONDS - start))
kill -0 $busy_pid 2>/dev/null && out+=$'\nbusy process still running'
((waited >= 3)) || out+=$'\ndid not wait'
check restart "$out" 'Started Flightplan Visualizer !!!' 'Stand-in started as FlightplanVisualizer.exe' "!$enter" '!still running' '!did not wait'

case_dir GMapTest.exe
check "test build alone" "$(fvr none-$$)" 'Stand-in started as GMapTest.exe'
case_dir GMapTest.exe FlightplanVisualizer.exe
check "main build first" "$(fvr none-$$)" 'Stand-in started as FlightplanVisualizer.exe' '!GMapTest'

case_dir
check "missing executable" "$(fvr none-$$)" "Unable to start Flightplan Visualizer as EXE-file: $dir/FlightplanVisualizer.exe" "$enter"

case_dir FlightplanVisualizer.exe
for args in '' 'a b' "''"; do
  eval "set -- $args"
  check "wrong arguments ($args)" "$(fvr "$@")" 'Arguments for FVReboot are wrong !!!' "$enter" '!Started' '!Stand-in'
done

busy fvr-long-$$ 150
check time-out "$(fvr fvr-long-$$)" 'Timed out waiting for Flightplan Visualizer to stop running !!!' "$enter" '!Started' '!Stand-in'
kill $busy_pid

echo "$pass passed, $fail failed"
((fail == 0))
