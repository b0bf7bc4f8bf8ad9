#!/usr/bin/env bash
# Stand-in network: two network namespaces of the project's own, joined by a veth pair, so that
# the tool's broadcasts on every interface that is up reach the device stand-in and nothing else.
#   ecfg-pc   veth-pc  198.51.100.1/24  the tool, the virtual serial port driver stand-in, the tests
#   ecfg-dev  veth-dev                  the device stand-in, which adds its own addresses
# Run as root; running it again changes nothing.
set -eu

ip netns list | grep -qw ecfg-pc || ip netns add ecfg-pc
ip netns list | grep -qw ecfg-dev || ip netns add ecfg-dev
# veth-pc has index 100, so that an interface a test adds with a lower index is listed before it.
if ! ip -n ecfg-pc -o link show veth-pc 2>/dev/null | grep -q '^100:'; then
    ip -n ecfg-pc link delete veth-pc 2>/dev/null || true
    ip -n ecfg-dev link delete veth-dev 2>/dev/null || true
    ip link add veth-pc netns ecfg-pc index 100 type veth peer name veth-dev netns ecfg-dev
fi
ip -n ecfg-pc addr replace 198.51.100.1/24 dev veth-pc
for ns in ecfg-pc ecfg-dev; do
    ip -n $ns link set lo up
done
ip -n ecfg-pc link set veth-pc up
ip -n ecfg-dev link set veth-dev up
