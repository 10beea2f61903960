#!/usr/bin/python3
# Stand-in for a flow/density meter on Modbus, for tests: a slave (Debian's python3-pymodbus 3.0) that
# serves the holding registers of a ProLink register map (ConfigFiles/Modbus/ModbusRegisters.xml) with
# the values below, over TCP on 127.0.0.1 or over a serial line (RTU or ASCII). Registers other than
# WRITABLE refuse writes with exception 02 (illegal data address), as a meter's identity registers do.
#
#   modbus_slave.py MAP.xml --tcp PORT [--unit N]
#   modbus_slave.py MAP.xml --serial DEVICE --framer rtu|ascii [--baud N] [--unit N]
#
# Prints "ready" once it listens (TCP) or has opened the line (serial).
import argparse
import asyncio
import struct
import sys
import xml.etree.ElementTree as ET

from pymodbus.datastore import ModbusServerContext, ModbusSlaveContext, ModbusSparseDataBlock
from pymodbus.framer.ascii_framer import ModbusAsciiFramer
from pymodbus.framer.rtu_framer import ModbusRtuFramer
from pymodbus.server import StartAsyncSerialServer, StartAsyncTcpServer

VALUES = {
    "DeviceTypeCode": 250,
    "OutputOptionBoard": 2,
    "ManufacturerIDCode": 31,
    "TransmitterSoftwareRevision": 52,
    "FloatingPointByteOrderCode": 1,
    "TransmitterTag": "METER-01",
    "MassFlowRate": 12.5,
    "Density": 0.9982,
    "Temperature": 21.75,
    "MassFlowCutoff": 0.05,
}
WRITABLE = {"MassFlowCutoff", "EnableUseExternalTempForCalcs", "PolledVariableCode1", "PolledVariableCode2",
            "PollingControlCode1", "PollingControlCode2", "MilliampInputSource"}

# Float word/byte orders of FloatingPointByteOrderCode: the big-endian bytes ABCD as they go out.
FLOAT_ORDERS = {0: (0, 1, 2, 3), 1: (2, 3, 0, 1), 2: (1, 0, 3, 2), 3: (3, 2, 1, 0)}


def encode(data_type, length, value, float_order):
    if data_type == "Float":
        abcd = struct.pack(">f", float(value))
        raw = bytes(abcd[i] for i in FLOAT_ORDERS[float_order])
    elif data_type == "String":
        raw = str(value).encode("ascii")[:length].ljust(length, b"\0")
    else:
        raw = int(value).to_bytes(length, "big")
    return [int.from_bytes(raw[i:i + 2], "big") for i in range(0, len(raw), 2)]


def load_registers(map_path):
    items = [add.attrib for add in ET.parse(map_path).getroot().iter("add")
             if add.get("typeof") == "modbusItem" and add.get("location") == "HoldingRegister"]
    float_order = VALUES.get("FloatingPointByteOrderCode", 0)
    registers, writable = {}, set()
    for item in items:
        name, address, length = item["name"], int(item["address"]) - 1, int(item["length"])
        words = encode(item.get("dataType"), length, VALUES.get(name, 0), float_order)
        for offset, word in enumerate(words):
            registers[address + offset] = word
            if name in WRITABLE:
                writable.add(address + offset)
    return registers, writable


class MeterContext(ModbusSlaveContext):
    def __init__(self, registers, writable):
        super().__init__(hr=ModbusSparseDataBlock(registers), zero_mode=True)
        self.writable = writable

    def validate(self, fc_as_hex, address, count=1):
        if fc_as_hex in (6, 16) and any(a not in self.writable for a in range(address, address + count)):
            return False
        return super().validate(fc_as_hex, address, count)


async def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("map")
    parser.add_argument("--tcp", type=int)
    parser.add_argument("--serial")
    parser.add_argument("--framer", choices=["rtu", "ascii"], default="rtu")
    parser.add_argument("--baud", type=int, default=9600)
    parser.add_argument("--unit", type=int, default=1)
    args = parser.parse_args()

    registers, writable = load_registers(args.map)
    context = ModbusServerContext(slaves={args.unit: MeterContext(registers, writable)}, single=False)
    if args.tcp:
        server = await StartAsyncTcpServer(context=context, address=("127.0.0.1", args.tcp), defer_start=True)
        task = asyncio.create_task(server.serve_forever())
        await server.serving
        print("ready", flush=True)
        await task
    else:
        framer = ModbusRtuFramer if args.framer == "rtu" else ModbusAsciiFramer
        # 8 data bits on the pty pair for both framers (a pty refuses 7; ASCII's characters fit in 8).
        server = await StartAsyncSerialServer(context=context, framer=framer, port=args.serial,
                                              baudrate=args.baud, bytesize=8, parity="N",
                                              stopbits=1, defer_start=True)
        await server.start()
        print("ready", flush=True)
        await asyncio.Event().wait()


if __name__ == "__main__":
    try:
        asyncio.run(main())
    except KeyboardInterrupt:
        sys.exit(0)
