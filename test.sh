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
# One X server (Xvfb) for all test assemblies that show windows; it picks a free display itself.
dfile=$(mktemp); log=$(mktemp); wpf=$(mktemp -d)
Xvfb -displayfd 3 -screen 0 1280x1024x24 -nolisten tcp 3>"$dfile" >/dev/null 2>&1 &
xvfb_pid=$!
trap 'kill $xvfb_pid 2>/dev/null; rm -rf "$dfile" "$log" "$wpf"' EXIT
for i in $(seq 1 50); do [ -s "$dfile" ] && break; sleep 0.2; done
export DISPLAY=:$(head -1 "$dfile")
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe 2>/dev/null | head -1)
# Mono has no WPF: stubs/WpfRuntime writes loadable copies of its assemblies that do nothing (see there).
mono stubs/WpfRuntime/bin/Debug/net48/WpfRuntime.exe ~/.nuget/packages/microsoft.netframework.referenceassemblies.net48/1.0.3/build/.NETFramework/v4.8 "$wpf" \
  || { echo "0 passed, 1 failed"; exit 1; }
passed=0; failed=0
# Runs one test assembly; sets out, rc and line, its summary line (empty when the runner died).
# The output goes through a file and what the assembly started (an emulator) is ended after it: a
# program left running by a runner that died would otherwise hold the output open.
run_one() {
  MONO_PATH="$(dirname "$1")" timeout 180 mono "$runner" "$1" -noshadow -nocolor >"$log" 2>&1; rc=$?
  pkill -f "$PWD/$(dirname "$1")/[^ ]*\.exe" 2>/dev/null && sleep 1
  out=$(cat "$log")
  line=$(echo "$out" | grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" | tail -1)
}
for dir in tests/*.Tests; do
  [ -d "$dir" ] || continue
  name=$(basename "$dir")
  dll="$dir/bin/Debug/net48/$name.dll"
  [ -f "$dll" ] || { echo "missing $dll"; failed=$((failed+1)); continue; }
  cp "$wpf"/*.dll "$dir/bin/Debug/net48/"
  run_one "$dll"
  # Mono's Windows Forms under Xvfb now and then dies in native code, and a runner now and then hangs on
  # closing (every assembly runs in seconds): such a run is tried up to twice more.
  for try in 2 3; do
    [ -n "$line" ] && echo "$line" | grep -q "Errors: 0, Failed: 0" && break
    echo "$out" | grep -v "^\s*at " | tail -n 60
    echo "$name: try $try"
    run_one "$dll"
  done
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
