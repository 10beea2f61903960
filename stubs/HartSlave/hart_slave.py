#!/usr/bin/env python3
"""Stand-in for a HART field device (a meter) on one end of a serial line, for the tests.

It answers master-to-slave frames addressed to it with slave-to-master frames as the HART data link
layer gives them: preamble of 0xFF bytes, delimiter (0x06 short / 0x86 long address), the request's
address, command, byte count, response code and field device status bytes, data, and the XOR check
byte over delimiter to data. Frames with a bad check byte, or for another address, get no answer;
commands other than 0 are answered only with a long (unique) address, as from HART 5 on.

Commands: 0 read unique identifier, 1 read primary variable, 13 read tag, descriptor and date,
44 write primary variable units (response code 2, invalid selection, for a unit it does not know).
Anything else gets response code 64 (command not implemented).

--vendor, --device-type and --universal-revision give the identity command 0 reports (the HART transmitter's,
31, 54 and 5, by default).
Lines on stdin steer it: "corrupt N" sends the next N answers with a wrong check byte.
It prints "ready" once the port is open.
"""
import argparse
import struct
import sys
import threading

import serial

MANUFACTURER_ID = 31
DEVICE_TYPE = 54
DEVICE_ID = 0x0A0B0C
UNIVERSAL_REVISION = 5
TRANSMITTER_REVISION = 1
SOFTWARE_REVISION = 6
HARDWARE_REVISION = 1
MIN_PREAMBLES = 5
TAG = "FT-101"
DESCRIPTOR = "HART STAND-IN"
DATE = (13, 12, 126)  # day, month, year - 1900

# Mass flow unit codes of the HART unit table and their factor from grams per second.
MASS_FLOW_UNITS = {70: 1.0, 71: 60.0, 72: 3600.0, 73: 0.001, 74: 0.06, 75: 3.6}
MASS_FLOW_G_PER_S = 1234.5

NOT_IMPLEMENTED = 64
INVALID_SELECTION = 2
TOO_FEW_DATA_BYTES = 5


def pack_ascii(text, length):
    """HART packed ASCII: four 6-bit characters in three bytes, padded with spaces."""
    chars = text.upper().ljust(length * 4 // 3)[: length * 4 // 3]
    out = bytearray()
    for i in range(0, len(chars), 4):
        value = 0
        for c in chars[i:i + 4]:
            value = (value << 6) | (ord(c) & 0x3F)
        out += value.to_bytes(3, "big")
    return bytes(out)


class Device:
    def __init__(self, polling_address):
        self.polling_address = polling_address
        self.pv_unit = 73
        self.corrupt = 0
        self.lock = threading.Lock()

    def unique_address(self):
        return bytes([MANUFACTURER_ID & 0x3F, DEVICE_TYPE]) + DEVICE_ID.to_bytes(3, "big")

    def addressed(self, long_frame, address):
        if long_frame:
            return address[0] & 0x3F == MANUFACTURER_ID & 0x3F and address[1:] == self.unique_address()[1:]
        return address[0] & 0x3F == self.polling_address

    def execute(self, command, data):
        """Returns (response code, reply data)."""
        if command == 0:
            return 0, bytes([254, MANUFACTURER_ID, DEVICE_TYPE, MIN_PREAMBLES, UNIVERSAL_REVISION,
                             TRANSMITTER_REVISION, SOFTWARE_REVISION, HARDWARE_REVISION << 3, 0]) \
                + DEVICE_ID.to_bytes(3, "big")
        if command == 1:
            value = MASS_FLOW_G_PER_S * MASS_FLOW_UNITS[self.pv_unit]
            return 0, bytes([self.pv_unit]) + struct.pack(">f", value)
        if command == 13:
            return 0, pack_ascii(TAG, 6) + pack_ascii(DESCRIPTOR, 12) + bytes(DATE)
        if command == 44:
            if len(data) < 1:
                return TOO_FEW_DATA_BYTES, b""
            if data[0] not in MASS_FLOW_UNITS:
                return INVALID_SELECTION, b""
            self.pv_unit = data[0]
            return 0, bytes([self.pv_unit])
        return NOT_IMPLEMENTED, b""

    def answer(self, delimiter, address, command, data):
        long_frame = delimiter & 0x80 == 0x80
        if not self.addressed(long_frame, address) or (not long_frame and command != 0):
            return None
        code, reply = self.execute(command, data)
        # A failed command returns only the two status bytes.
        body = bytes([code, 0]) + (reply if code == 0 else b"")
        # The request's address, master bit kept, burst-mode bit clear.
        frame = bytes([0x86 if long_frame else 0x06, address[0] & 0xBF]) + address[1:] \
            + bytes([command, len(body)]) + body
        check = 0
        for b in frame:
            check ^= b
        with self.lock:
            if self.corrupt > 0:
                self.corrupt -= 1
                check ^= 0x5A
        return b"\xff" * MIN_PREAMBLES + frame + bytes([check])


def frames(port):
    """Yields (delimiter, address, command, data) of each master-to-slave frame with a good check byte."""
    buffer = bytearray()
    while True:
        buffer += port.read(256)
        while True:
            # A frame starts after at least two preamble bytes.
            start = -1
            for i in range(2, len(buffer)):
                if buffer[i - 2] == 0xFF and buffer[i - 1] == 0xFF and buffer[i] in (0x02, 0x82):
                    start = i
                    break
            if start < 0:
                del buffer[:max(0, len(buffer) - 2)]
                break
            delimiter = buffer[start]
            address_length = 5 if delimiter & 0x80 else 1
            header = start + 1 + address_length + 2
            if len(buffer) < header:
                break
            count = buffer[header - 1]
            end = header + count + 1
            if len(buffer) < end:
                break
            frame = bytes(buffer[start:end])
            del buffer[:end]
            check = 0
            for b in frame[:-1]:
                check ^= b
            if check != frame[-1]:
                continue
            address = frame[1:1 + address_length]
            command = frame[1 + address_length]
            yield delimiter, address, command, frame[1 + address_length + 2:-1]


def steer(device):
    for line in sys.stdin:
        words = line.split()
        if len(words) == 2 and words[0] == "corrupt":
            with device.lock:
                device.corrupt = int(words[1])


def main():
    global MANUFACTURER_ID, DEVICE_TYPE, UNIVERSAL_REVISION
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("port", help="the device end of the serial line")
    parser.add_argument("--address", type=int, default=0, help="polling address (0-63)")
    parser.add_argument("--baud", type=int, default=1200)
    parser.add_argument("--parity", default="O", choices="NOE")
    parser.add_argument("--vendor", type=int, default=MANUFACTURER_ID, help="manufacturer ID code")
    parser.add_argument("--device-type", type=int, default=DEVICE_TYPE, help="device type code")
    parser.add_argument("--universal-revision", type=int, default=UNIVERSAL_REVISION, help="HART universal revision")
    args = parser.parse_args()
    MANUFACTURER_ID, DEVICE_TYPE, UNIVERSAL_REVISION = args.vendor, args.device_type, args.universal_revision

    device = Device(args.address)
    port = serial.Serial(args.port, baudrate=args.baud, bytesize=8, parity=args.parity, stopbits=1, timeout=0.02)
    threading.Thread(target=steer, args=(device,), daemon=True).start()
    print("ready", flush=True)
    for delimiter, address, command, data in frames(port):
        response = device.answer(delimiter, address, command, data)
        if response is not None:
            port.write(response)
            port.flush()


if __name__ == "__main__":
    main()
