#!/usr/bin/env bash
# Installs what a new machine lacks, builds SafePLC.sln and runs every test assembly under Mono;
# ends with "N passed, N failed".
set -u
cd "$(dirname "$0")"
export MONO_IOMAP=all
need=""
command -v mono >/dev/null 2>&1 || need="$need mono-devel"
command -v xvfb-run >/dev/null 2>&1 || need="$need xvfb xauth"
command -v ip >/dev/null 2>&1 || need="$need iproute2"
ldconfig -p | grep -q libpcap.so.0.8 || need="$need libpcap0.8"
if [ -n "$need" ]; then
  apt-get update >/dev/null && DEBIAN_FRONTEND=noninteractive apt-get install -y $need >/dev/null || { echo "install of$need failed"; exit 1; }
fi
dotnet build SafePLC.sln -nologo -v q -clp:ErrorsOnly || { echo "0 passed, 1 failed"; exit 1; }
# One X server (Xvfb) for all test assemblies that show windows.
for n in $(seq 91 140); do [ -e /tmp/.X11-unix/X$n ] || [ -e /tmp/.X$n-lock ] || break; done
Xvfb :$n -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 &
xvfb_pid=$!
trap 'kill $xvfb_pid 2>/dev/null' EXIT
for i in $(seq 1 50); do [ -e /tmp/.X11-unix/X$n ] && break; sleep 0.2; done
export DISPLAY=:$n
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe 2>/dev/null | head -1)
passed=0; failed=0
# Runs one test assembly; sets t f e s from its summary line (empty when the runner died).
run_one() {
  out=$(timeout 900 mono "$runner" "$1" -noshadow -nocolor 2>&1); rc=$?
  line=$(echo "$out" | grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" | tail -1)
}
for dir in tests/*.Tests; do
  [ -d "$dir" ] || continue
  name=$(basename "$dir")
  dll="$dir/bin/Debug/net48/$name.dll"
  [ -f "$dll" ] || { echo "missing $dll"; failed=$((failed+1)); continue; }
  run_one "$dll"
  # Mono's Windows Forms under Xvfb now and then dies in native code: such a run is tried once more.
  if [ -z "$line" ] || ! echo "$line" | grep -q "Errors: 0, Failed: 0"; then
    echo "$out" | grep -v "^\s*at " | tail -n 60
    echo "$name: trying once more"
    run_one "$dll"
  fi
  echo "$out" | grep -v "^\s*at " | tail -n 30
  if [ -z "$line" ]; then echo "$name: runner gave no totals (exit $rc)"; failed=$((failed+1)); continue; fi
  t=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/')
  e=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
  f=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
  s=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
  passed=$((passed + t - f - s)); failed=$((failed + f + e))
done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
