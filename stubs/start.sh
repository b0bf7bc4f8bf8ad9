#!/usr/bin/env bash
# Starts the tool with its stand-ins: installs what is missing, builds, sets up the network
# namespaces, starts the device and virtual serial port driver stand-ins unless they run already
# (they keep running after the tool closes, so a restart finds the same devices and mappings) and
# runs the tool in the PC namespace, under Xvfb when no display is set. Arguments go to the tool:
#   sudo bash stubs/start.sh [-v] [-r RETRIES] [IP=PORT ...]
# Stop the stand-ins with: sudo bash stubs/start.sh --stop
set -eu
. "$(dirname "$0")/env.sh"

if [ "${1:-}" = "--stop" ]; then
    stop_stand_ins
    exit 0
fi
install_packages
build
link_driver_setup "$APP_DIR"
start_stand_ins
echo "devices: 198.51.100.10, 198.51.100.11; virtual serial ports: $(grep ports: "$RUN_DIR/vserial.log" | cut -d' ' -f2-)"
in_pc_ns mono "$APP_DIR/ConfigurationTool.exe" "$@"
