#!/usr/bin/env python3
"""Stand-in for the vacuum gauge controllers with an Ethernet interface (hardware).

Each device is a real UDP endpoint on port 7000 that speaks the tool's frame protocol, and a TCP
port 8000 (its serial tunnel) that accepts and keeps connections. Frames: command byte, two
length bytes (the whole frame, high byte first), two address bytes (high first), data, then the
checksum, the byte sum of all before it. Discovery (the four bytes 01 00 04 05, broadcast) is
answered with the same four bytes from each device's own address. GET (02) answers with the
register's data, SET (03) with no data, and an address the device does not hold with a NAK (FF).
Setting the IP address 0.0.0.0 turns DHCP on; any other address turns it off and moves the
device there. Runs as root inside the device namespace of stubs/netns.sh, whose addresses it owns.
"""
import select
import socket
import subprocess

INTERFACE = "veth-dev"
UDP_PORT = 7000
TCP_PORT = 8000
DISCOVERY = bytes([0x01, 0x00, 0x04, 0x05])
GET, SET, NAK = 0x02, 0x03, 0xFF
# Register addresses, as in DeviceDataAddress and IpConfigAddress.
HW_VERSION, MAC_ADDRESS, BRAND, CHANNELS, SERIAL_NR = 0x0001, 0x0003, 0x0004, 0x0005, 0x0006
IP_ADDRESS, NETMASK, GATEWAY, DHCP = 0x0101, 0x0102, 0x0103, 0x0104


def frame(cmd, address, data=b""):
    length = 6 + len(data)
    body = bytes([cmd, length >> 8, length & 0xFF, address >> 8, address & 0xFF]) + data
    return body + bytes([sum(body) & 0xFF])


def ip_command(*args):
    subprocess.run(["ip", *args], stdout=subprocess.DEVNULL, stderr=subprocess.DEVNULL)


class Device:
    def __init__(self, address, serial_nr, brand, hw_type, channels, mac, netmask, gateway):
        self.address = address
        self.serial_nr = serial_nr
        self.brand = brand
        self.hw_type = hw_type
        self.channels = channels
        self.mac = bytes.fromhex(mac.replace("-", ""))
        self.netmask = netmask
        self.gateway = gateway
        self.dhcp = False
        self.connections = []
        self.bind()

    def bind(self):
        self.interface_address = "%s/%s" % (self.address, self.netmask)
        ip_command("addr", "add", self.interface_address, "dev", INTERFACE)
        self.udp = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
        self.udp.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
        self.udp.bind((self.address, UDP_PORT))
        self.tcp = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
        self.tcp.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
        self.tcp.bind((self.address, TCP_PORT))
        self.tcp.listen()

    def registers(self):
        return {
            HW_VERSION: bytes([self.hw_type]),
            MAC_ADDRESS: self.mac,
            BRAND: bytes([self.brand]),
            CHANNELS: bytes([self.channels]),
            SERIAL_NR: self.serial_nr.encode("ascii"),
            IP_ADDRESS: socket.inet_aton(self.address),
            NETMASK: socket.inet_aton(self.netmask),
            GATEWAY: socket.inet_aton(self.gateway),
            DHCP: bytes([self.dhcp]),
        }

    def answer(self, request):
        """Returns the reply to one frame and the address to move to afterwards, if any."""
        if len(request) < 6 or sum(request[:-1]) & 0xFF != request[-1]:
            return frame(NAK, 0), None
        cmd, address, data = request[0], request[3] << 8 | request[4], request[5:-1]
        if cmd == GET and address in self.registers():
            return frame(GET, address, self.registers()[address]), None
        if cmd == SET and address in (IP_ADDRESS, NETMASK, GATEWAY) and len(data) == 4:
            value = socket.inet_ntoa(data)
            if address == NETMASK:
                self.netmask = value
            elif address == GATEWAY:
                self.gateway = value
            elif value == "0.0.0.0":
                self.dhcp = True
            else:
                self.dhcp = False
                return frame(SET, address), value
            return frame(SET, address), None
        return frame(NAK, address), None

    def move(self, new_address, devices):
        old_address, old_interface_address = self.address, self.interface_address
        if new_address == old_address:
            return
        self.udp.close()
        self.tcp.close()
        self.address = new_address
        self.bind()
        if all(device.address != old_address for device in devices):
            ip_command("addr", "del", old_interface_address, "dev", INTERFACE)


def main():
    ip_command("addr", "flush", "dev", INTERFACE)
    # Removing one device's address must leave the others of the same subnet in place.
    with open("/proc/sys/net/ipv4/conf/%s/promote_secondaries" % INTERFACE, "w") as setting:
        setting.write("1")
    devices = [
        Device("198.51.100.10", "44010001", 1, 0x01, 1, "00-A0-41-10-00-01",
               "255.255.255.0", "198.51.100.254"),
        Device("198.51.100.11", "44020002", 2, 0x05, 2, "00-A0-41-20-00-02",
               "255.255.255.0", "198.51.100.254"),
    ]
    # Discovery arrives by broadcast, which a socket bound to one device's address does not get.
    discovery = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    discovery.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    discovery.setsockopt(socket.SOL_SOCKET, socket.SO_BROADCAST, 1)
    discovery.bind(("", UDP_PORT))
    print("devices ready", flush=True)

    while True:
        owners = {discovery: None}
        for device in devices:
            owners[device.udp] = owners[device.tcp] = device
            for connection in device.connections:
                owners[connection] = device
        readable, _, _ = select.select(list(owners), [], [])
        for sock in readable:
            device = owners[sock]
            if sock is discovery:
                request, sender = sock.recvfrom(2048)
                if request == DISCOVERY:
                    for each in devices:
                        each.udp.sendto(DISCOVERY, sender)
            elif sock is device.udp:
                request, sender = sock.recvfrom(2048)
                reply, new_address = device.answer(request)
                sock.sendto(reply, sender)
                if new_address:
                    device.move(new_address, devices)
            elif sock is device.tcp:
                device.connections.append(sock.accept()[0])
            else:
                try:
                    data = sock.recv(4096)
                except OSError:
                    data = b""
                if not data:
                    sock.close()
                    device.connections.remove(sock)


if __name__ == "__main__":
    main()
