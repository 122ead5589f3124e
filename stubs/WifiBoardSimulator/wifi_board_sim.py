#!/usr/bin/env python3
"""Stand-in for the Wi-Fi sensor board (a device) that 009_WIFIConsoleTool talks to over a serial line.

It serves a pseudo-terminal and answers the console commands "$MT<cmd>\\n" with lines ending in "\\n",
"OK" when a command is done and "CMD Fail" when it cannot be done:
  (empty)      console check                 FS  list the files        FD<nnn> delete file nnn
  FL<hex>      one firmware chunk             FV1 keep the upload as the gateway application, FV0 as a new sensor application
  FR           "GWCFG=<hex>" configuration page it keeps (512 bytes)   FW<hex> store a new configuration page
  FN           "SCFG=<hex>" sensor page       RA  recover: both pages back to defaults, restart
  RS reset     SS run gateway   SA run sensor   SN active scan   DN passive scan
Usage: python3 wifi_board_sim.py [--link PATH] [--networks NAME:RSSI:SEC,...]
It prints the pty it serves ("PTY /dev/pts/N"); --link also makes a symlink PATH to it (e.g. /dev/ttyUSB9, which
Mono's SerialPort.GetPortNames lists). Mono opens a pty as a serial port only with the LD_PRELOAD shim
ptyshim.c beside this file (its build line is at its top).
"""
import os
import signal
import struct
import sys
import tty
import zlib

PAGE_SIZE = 512
MODES = {0: "Open", 1: "WEP", 2: "WPA"}


def default_page():
    page = bytearray(PAGE_SIZE)
    page[10:12] = struct.pack("<H", 3000)          # server port
    page[45] = 1                                   # one Wi-Fi network configured
    page[64:69] = bytes([127, 0, 0, 1, 0])         # server host as an address
    page[192 + 64:192 + 64 + 9] = b"SensorNet"     # SSID of slot 1, open network
    return page


def default_sensor_page():
    page = bytearray(128)
    page[0:4] = struct.pack("<I", 100001)          # sensor id
    page[4] = 10                                   # report interval, minutes
    return page


def cstr(data):
    return bytes(data).split(b"\0", 1)[0].decode("ascii", "replace")


def describe(page):
    if page[68] == 0:
        host = ".".join(str(b) for b in page[64:68])
    else:
        host = cstr(page[64:192])
    ip = [".".join(str(b) for b in page[i:i + 4]) for i in (16, 20, 24, 28)]
    text = "server %s:%d; address %s mask %s dns %s gateway %s; networks %d" % (
        host, struct.unpack("<H", bytes(page[10:12]))[0], ip[0], ip[1], ip[2], ip[3], page[45])
    for n in range(min(max(page[45], 1), 3)):
        slot = page[192 + n * 100:292 + n * 100]
        text += "; ssid%d %s %s key %s" % (n + 1, cstr(slot[64:97]), MODES.get(slot[99], slot[99]),
                                           slot[0:64].rstrip(b"\0").hex().upper())
    return text


class Board:
    def __init__(self, networks):
        self.page = default_page()
        self.sensor_page = default_sensor_page()
        self.files = {1: ["GWApp", os.urandom(2048)], 2: ["SenApp", os.urandom(4096)]}
        self.upload = bytearray()
        self.networks = networks

    def handle(self, cmd):
        """Returns the answer lines of one command (without the $MT prefix)."""
        op, arg = cmd[:2], cmd[2:]
        if op != "FL" and op != "FV":
            self.upload = bytearray()              # an upload is one run of FL chunks
        try:
            if cmd == "":
                return ["WiFi board console", "OK"]
            if op == "FS":
                lines = ["File %03d %s %d bytes" % (i, f[0], len(f[1])) for i, f in sorted(self.files.items())]
                return lines + ["%d files" % len(self.files), "OK"]
            if op == "FD":
                fid = int(arg)
                if fid not in self.files:
                    return ["CMD Fail"]
                del self.files[fid]
                return ["File %03d deleted" % fid, "OK"]
            if op == "FL":
                self.upload += bytes.fromhex(arg)
                return ["OK"]
            if op == "FV":
                if not self.upload:
                    return ["CMD Fail"]
                data, self.upload = bytes(self.upload), bytearray()
                crc = zlib.crc32(data)
                if arg == "1":
                    self.files[1] = ["GWApp", data]
                    return ["Verified: GWApp %d bytes CRC %08X, loading" % (len(data), crc), "OK"]
                fid = max(self.files, default=0) + 1
                self.files[fid] = ["SenApp", data]
                return ["Verified: SenApp file %03d %d bytes CRC %08X" % (fid, len(data), crc), "OK"]
            if op == "FR":
                return ["GWCFG=" + self.page.hex().upper(), "OK"]
            if op == "FW":
                page = bytes.fromhex(arg)
                if len(page) != PAGE_SIZE:
                    return ["CMD Fail"]
                self.page = bytearray(page)
                print("CONFIG " + describe(self.page), flush=True)
                return ["Configuration saved", "OK"]
            if op == "FN":
                return ["SCFG=" + self.sensor_page.hex().upper(), "OK"]
            if op == "RA":
                self.page, self.sensor_page = default_page(), default_sensor_page()
                print("CONFIG " + describe(self.page), flush=True)
                return ["Defaults restored", "Restarting", "WiFi board console"]
            if op == "RS":
                return ["Restarting", "WiFi board console", "OK"]
            if op == "SS":
                return ["Gateway mode: " + describe(self.page), "OK"]
            if op == "SA":
                return ["Sensor mode: sensor %d, report every %d min" % (
                    struct.unpack("<I", bytes(self.sensor_page[0:4]))[0], self.sensor_page[4]), "OK"]
            if op in ("SN", "DN"):
                kind = "Active" if op == "SN" else "Passive"
                lines = ["%s scan: %s RSSI %s %s" % (kind, n, r, s) for n, r, s in self.networks]
                return lines + ["%s scan: %d networks" % (kind, len(self.networks)), "OK"]
        except ValueError:
            return ["CMD Fail"]
        return ["CMD Fail"]


def main(argv):
    link = None
    networks = [("SensorNet", "-48", "Open"), ("Office", "-63", "WPA"), ("Lab", "-71", "WEP")]
    i = 1
    while i < len(argv):
        if argv[i] == "--link":
            link, i = argv[i + 1], i + 2
        elif argv[i] == "--networks":
            networks = [tuple(n.split(":")) for n in argv[i + 1].split(",")]
            i += 2
        else:
            sys.exit(__doc__)

    master, slave = os.openpty()
    tty.setraw(slave)                              # the slave stays open here so the port can close and reopen
    name = os.ttyname(slave)
    if link:
        if os.path.islink(link):
            os.remove(link)
        os.symlink(name, link)

    def stop(*_):
        if link and os.path.islink(link):
            os.remove(link)
        sys.exit(0)
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)
    print("PTY " + name + (" LINK " + link if link else ""), flush=True)

    board = Board(networks)
    buf = b""
    while True:
        buf += os.read(master, 4096)
        while b"\n" in buf:
            line, buf = buf.split(b"\n", 1)
            line = line.strip(b"\r\0").decode("ascii", "replace")
            start = line.find("$MT")
            if start < 0:
                continue
            cmd = line[start + 3:]
            print("CMD " + (cmd[:40] + "..." if len(cmd) > 40 else cmd), flush=True)
            for answer in board.handle(cmd):
                os.write(master, (answer + "\n").encode("ascii"))


if __name__ == "__main__":
    main(sys.argv)
