#!/bin/bash
# Starts USB Monitor here: installs Mono, Xvfb and xdg-utils from Debian when missing, builds it,
# starts the stand-in printer (network, serial and USB, see stubs/) and runs the program under Mono
# with the kernel32 stand-in, on $DISPLAY or on an Xvfb display :99 of its own. Ctrl+C or closing
# the window ends the run and the stand-in printer.
set -e
cd "$(dirname "$0")"
ROOT=$PWD
RUN=$ROOT/.run
APP=$ROOT/src/USB_Monitor/bin/Debug/net48
mkdir -p "$RUN/registry"

if ! command -v mono >/dev/null || ! command -v Xvfb >/dev/null || ! command -v xdg-open >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel libmono-system-windows-forms4.0-cil xvfb xdg-utils
fi

dotnet build src/USB_Monitor/USB_Monitor.csproj -v q -nologo
gcc -shared -fPIC -o "$RUN/libkernel32.so" stubs/kernel32.c -ldl

# UDP_Client's address: Mono reads user settings only from user.config, in a folder named after
# the program's URL, so the network scan asks 127.0.0.1 and nothing else.
export XDG_DATA_HOME=$RUN/data
CFG=$XDG_DATA_HOME/USB_Monitor/USB_Monitor.exe_Url_$(printf 'file://%s' "$APP/USB_Monitor.exe" | sha1sum | cut -d' ' -f1)
mkdir -p "$CFG"
cat > "$CFG/user.config" <<'XML'
<?xml version="1.0" encoding="utf-8"?>
<configuration>
  <userSettings>
    <USB_Monitor.Properties.Settings>
      <setting name="BroadcastIP" serializeAs="String">
        <value>127.0.0.1</value>
      </setting>
    </USB_Monitor.Properties.Settings>
  </userSettings>
</configuration>
XML

PIDS=()
trap 'kill "${PIDS[@]}" 2>/dev/null; wait' EXIT
if [ -z "$DISPLAY" ]; then
    Xvfb :99 -screen 0 1024x768x24 >/dev/null 2>&1 &
    PIDS+=($!)
    export DISPLAY=:99
fi

export MONO_REGISTRY_PATH=$RUN/registry
python3 -u stubs/printer.py --net --com --usb --dir "$APP" > "$RUN/printer.log" 2>&1 &
PIDS+=($!)
until grep -q ready "$RUN/printer.log"; do sleep 0.2; done
echo "stand-in printer: $RUN/printer.log"

cd "$APP"
LD_PRELOAD=$RUN/libkernel32.so MONO_IOMAP=all mono USB_Monitor.exe
