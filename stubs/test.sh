#!/usr/bin/env bash
# Runs all tests on a clean checkout, as root: installs what is missing, builds, sets up the network
# namespaces, starts the device and virtual serial port driver stand-ins afresh and runs the tests
# in the PC namespace under Xvfb. Usage: sudo bash stubs/test.sh
set -eu
. "$(dirname "$0")/env.sh"

install_packages
build
TEST_PROJECT=$REPO/tests/ConfigurationTool.Tests/ConfigurationTool.Tests.csproj
dotnet build "$TEST_PROJECT" -nologo -v q
link_driver_setup "$REPO/tests/ConfigurationTool.Tests/bin/Debug/net48"
stop_stand_ins
start_stand_ins
trap stop_stand_ins EXIT
unset DISPLAY
in_pc_ns dotnet test "$TEST_PROJECT" --no-build --logger "console;verbosity=normal"
