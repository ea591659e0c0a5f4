#!/usr/bin/env bash
# Builds every project of All.sln, then runs the tests under Mono (on an Xvfb display when there
# is none) and ends with the plain line "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"
dotnet build All.sln -nologo -m -v:q -clp:ErrorsOnly
export MONO_IOMAP=all
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
xml=$(mktemp)
run=(mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
     tests/Velledex.Tests/bin/Debug/net48/Velledex.Tests.dll -noshadow -parallel none -xml "$xml")
if [ -z "${DISPLAY:-}" ]; then
  # Windows Forms needs a display: a virtual one, ready before the tests start.
  n=99; while [ -e /tmp/.X$n-lock ] || [ -e /tmp/.X11-unix/X$n ]; do n=$((n + 1)); done
  Xvfb :$n -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 &
  xvfb=$!; trap 'kill $xvfb 2>/dev/null' EXIT
  for _ in $(seq 100); do [ -e /tmp/.X11-unix/X$n ] && break; sleep 0.1; done
  export DISPLAY=:$n
fi
"${run[@]}" || true
python3 - "$xml" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    runs = ET.parse(sys.argv[1]).getroot().findall('assembly')
except Exception:
    runs = []
passed = sum(int(a.get('passed', 0)) for a in runs)
failed = sum(int(a.get('failed', 0)) + int(a.get('errors', 0)) for a in runs) + (0 if runs else 1)
print('%d passed, %d failed' % (passed, failed))
sys.exit(1 if failed else 0)
PY
