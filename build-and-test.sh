#!/usr/bin/env bash
# Builds the region, the host stand-in, the example and the tests, then runs the tests under
# Xvfb with Mono. Installs the Debian packages that a fresh machine lacks.
set -euo pipefail
cd "$(dirname "$0")"
missing=""
for package in mono-devel libmono-system-windows-forms4.0-cil libgdiplus xvfb; do
  dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing
fi
dotnet build examples/Worksheet/Worksheet.csproj -nologo -v q
dotnet build tests/ComboBoxListRegion.Tests.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
  tests/bin/Debug/net48/ComboBoxListRegion.Tests.dll -noshadow
