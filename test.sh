#!/bin/bash
# Installs what the tests need (Mono, Xvfb, xdotool, xdg-utils), builds the program and its tests,
# makes the kernel32 stand-in and runs the tests under Xvfb with the stand-ins' environment.
set -e
cd "$(dirname "$0")"
RUN=$PWD/.run

if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v xdotool >/dev/null || ! command -v xdg-open >/dev/null || ! command -v xauth >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel libmono-system-windows-forms4.0-cil xvfb xauth xdotool xdg-utils
fi

dotnet build src/USB_Monitor.Tests -nologo -v q
mkdir -p "$RUN/test-registry"
gcc -shared -fPIC -o "$RUN/libkernel32.so" stubs/kernel32.c -ldl

LD_PRELOAD=$RUN/libkernel32.so MONO_IOMAP=all MONO_REGISTRY_PATH=$RUN/test-registry \
    xvfb-run -a -s "-screen 0 1024x768x24" dotnet test src/USB_Monitor.Tests --no-build -nologo
