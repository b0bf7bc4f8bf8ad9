#!/usr/bin/env python3
"""Stand-in for the virtual serial port driver (a Windows driver this machine lacks).

It makes a few virtual ports as pseudo-terminals and registers each under the Mono registry key
HKEY_LOCAL_MACHINE\\HARDWARE\\DEVICEMAP\\SERIALCOMM as a value "\\Device\\VSerialN" whose data is
the port name. On each port it answers the configuration lines "VSP:<COMMAND>[ <argument>]"
(INIT, GETSTAT, GETIP, SETIP, SETPORT, CONNECT, DISCONNECT, RECONNECT), each with one line ending
in CR LF, and opens and closes a real TCP connection to the address and port set. Its installer
stand-in, VirtualSerialDriverSetup, asks it for one more port through the UNIX socket named by
VSERIAL_CONTROL. Runs in the PC namespace of stubs/netns.sh; the tool opens the ports with the
LD_PRELOAD fix of ptyioctl.c.
"""
import os
import select
import socket
import tty
import xml.etree.ElementTree as ElementTree

PORTS_AT_START = 2
CONNECT_TIMEOUT = 2
VALUE_PREFIX = "\\Device\\VSerial"
REGISTRY_FILE = os.path.join(os.environ.get("MONO_REGISTRY_PATH", "/etc/mono/registry"),
                             "LocalMachine", "hardware", "devicemap", "serialcomm", "values.xml")


class Port:
    def __init__(self, number):
        self.master, self.slave = os.openpty()
        tty.setraw(self.slave)
        self.value_name = VALUE_PREFIX + str(number)
        self.name = os.ttyname(self.slave)
        self.received = b""
        self.ip = ""
        self.tcp_port = None
        self.connection = None

    def disconnect(self):
        if self.connection:
            self.connection.close()
            self.connection = None

    def connect(self):
        self.disconnect()
        self.connection = socket.create_connection((self.ip, self.tcp_port), CONNECT_TIMEOUT)

    def answer(self, line):
        command, _, argument = line[len("VSP:"):].partition(" ")
        try:
            if command == "INIT":
                return "OK"
            if command == "GETSTAT":
                return "connected" if self.connection else "disconnected"
            if command == "GETIP":
                return self.ip
            if command == "SETIP":
                self.ip = argument
            elif command == "SETPORT":
                self.tcp_port = int(argument)
            elif command in ("CONNECT", "RECONNECT"):
                self.connect()
            elif command == "DISCONNECT":
                self.disconnect()
            else:
                return "ERROR unknown command " + command
            return "OK"
        except (OSError, ValueError, TypeError) as error:
            return "ERROR %s" % error

    def read(self):
        self.received += os.read(self.master, 4096)
        while b"\n" in self.received:
            line, self.received = self.received.split(b"\n", 1)
            line = line.decode("ascii", "replace").strip("\r")
            if line.startswith("VSP:"):
                os.write(self.master, (self.answer(line) + "\r\n").encode("ascii"))


def register(ports):
    """Writes the ports into the registry key, keeping the values of other drivers."""
    os.makedirs(os.path.dirname(REGISTRY_FILE), exist_ok=True)
    try:
        values = ElementTree.parse(REGISTRY_FILE).getroot()
    except (OSError, ElementTree.ParseError):
        values = ElementTree.Element("values")
    for value in list(values):
        if value.get("name", "").startswith(VALUE_PREFIX):
            values.remove(value)
    for port in ports:
        ElementTree.SubElement(values, "value", name=port.value_name, type="string").text = port.name
    ElementTree.ElementTree(values).write(REGISTRY_FILE + ".new")
    os.replace(REGISTRY_FILE + ".new", REGISTRY_FILE)


def main():
    ports = [Port(number) for number in range(PORTS_AT_START)]
    register(ports)
    control = socket.socket(socket.AF_UNIX, socket.SOCK_STREAM)
    control.bind(os.environ["VSERIAL_CONTROL"])
    control.listen()
    print("ports:", " ".join(port.name for port in ports), flush=True)

    while True:
        by_fd = {port.master: port for port in ports}
        by_fd.update({port.connection.fileno(): port for port in ports if port.connection})
        readable, _, _ = select.select([control.fileno(), *by_fd], [], [])
        for fd in readable:
            if fd == control.fileno():
                # The installer stand-in asks for one more port.
                installer = control.accept()[0]
                ports.append(Port(len(ports)))
                register(ports)
                installer.sendall(("OK %s\n" % ports[-1].name).encode("ascii"))
                installer.close()
            elif fd == by_fd[fd].master:
                by_fd[fd].read()
            elif by_fd[fd].connection and by_fd[fd].connection.fileno() == fd:
                try:
                    closed = not by_fd[fd].connection.recv(4096)
                except OSError:
                    closed = True
                if closed:
                    # The device closed the tunnel.
                    by_fd[fd].disconnect()


if __name__ == "__main__":
    main()
