#!/usr/bin/env bash
# Installs what is missing, builds every project and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"

need=""
for pkg in mono-complete xvfb xauth socat libgsm1 iproute2; do
  dpkg -s "$pkg" >/dev/null 2>&1 || need="$need $pkg"
done
if [ -n "$need" ]; then
  SUDO=""; [ "$(id -u)" = 0 ] || SUDO=sudo
  $SUDO apt-get update -qq
  DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y -qq $need
fi

# Native stand-ins (stubs/native, README).
gcc -shared -fPIC -o stubs/native/libWdInterface.so stubs/native/wdinterface.c
gcc -shared -fPIC -o stubs/native/libmodemshim.so stubs/native/modemshim.c -ldl

dotnet build TurboVUi.sln -v q -nologo
export LC_ALL=C
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# The in-process tests load the watchdog board stand-in and open ptys as the gateway does, and
# keep the gateway's registry values in a folder of their own.
LD_LIBRARY_PATH="$PWD/stubs/native" LD_PRELOAD="$PWD/stubs/native/libmodemshim.so" MONO_REGISTRY_PATH="$(mktemp -d)" mono "$runner" tests/bin/Debug/net48/Tests.dll -parallel none
