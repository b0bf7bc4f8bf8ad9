# Shared by start.sh and test.sh (sourced, not run): the packages, the build and the stand-ins.
# The tool and its tests run only inside the network namespace ecfg-pc that netns.sh makes.

REPO=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
RUN_DIR=/tmp/ethernet-configuration-tool
APP_DIR=$REPO/src/ConfigurationTool/bin/Debug/net48
PC_NS=ecfg-pc
DEV_NS=ecfg-dev
# Mono keeps Registry.LocalMachine in files under this folder; the driver stand-in registers its
# ports there and the tool reads them.
export MONO_REGISTRY_PATH=$RUN_DIR/registry
export VSERIAL_CONTROL=$RUN_DIR/vserial.sock
PTY_IOCTL=$RUN_DIR/libptyioctl.so

install_packages() {
    if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v xauth >/dev/null \
        || ! command -v gcc >/dev/null || ! command -v ip >/dev/null \
        || [ ! -e /usr/lib/mono/4.5/System.Windows.Forms.dll ]; then
        apt-get update
        DEBIAN_FRONTEND=noninteractive apt-get install -y mono-runtime mono-devel \
            libmono-system-windows-forms4.0-cil xvfb xauth gcc iproute2 python3
    fi
}

build() {
    dotnet build "$REPO/src/ConfigurationTool/ConfigurationTool.csproj" -nologo -v q
    mkdir -p "$RUN_DIR"
    gcc -shared -fPIC -O2 -o "$PTY_IOCTL" "$REPO/stubs/ptyioctl.c" -ldl
}

# The installer stand-in is found in the folder of the program that starts it.
link_driver_setup() {
    ln -sf "$REPO/stubs/VirtualSerialDriverSetup" "$1/VirtualSerialDriverSetup"
}

running() {
    [ -f "$RUN_DIR/$1.pid" ] && kill -0 "$(cat "$RUN_DIR/$1.pid")" 2>/dev/null
}

stop_stand_ins() {
    for name in devices vserial; do
        if running $name; then
            kill "$(cat "$RUN_DIR/$name.pid")"
            while running $name; do sleep 0.1; done
        fi
        rm -f "$RUN_DIR/$name.pid"
    done
}

# Starts the device stand-in and the virtual serial port driver stand-in unless they run already.
start_stand_ins() {
    bash "$REPO/stubs/netns.sh"
    if ! running devices; then
        rm -f "$RUN_DIR/devices.log"
        ip netns exec $DEV_NS python3 "$REPO/stubs/devices.py" > "$RUN_DIR/devices.log" 2>&1 &
        echo $! > "$RUN_DIR/devices.pid"
    fi
    if ! running vserial; then
        rm -f "$VSERIAL_CONTROL"
        ip netns exec $PC_NS python3 "$REPO/stubs/vserial.py" > "$RUN_DIR/vserial.log" 2>&1 &
        echo $! > "$RUN_DIR/vserial.pid"
    fi
    until [ -S "$VSERIAL_CONTROL" ] && grep -q "devices ready" "$RUN_DIR/devices.log" 2>/dev/null; do
        running devices || { cat "$RUN_DIR/devices.log"; return 1; }
        running vserial || { cat "$RUN_DIR/vserial.log"; return 1; }
        sleep 0.1
    done
}

# Runs a command in the PC namespace with the pseudo-terminal fix loaded, under Xvfb when no
# display is set.
in_pc_ns() {
    local xvfb=()
    [ -n "${DISPLAY:-}" ] || xvfb=(xvfb-run -a)
    ip netns exec $PC_NS env LD_PRELOAD="$PTY_IOCTL" "${xvfb[@]}" "$@"
}
