#!/usr/bin/env python3
# Stand-in for the lighting fixture. Starting it plugs the fixture in: a raw pseudo-terminal linked
# at PORT (default /dev/ttyUSB129). Ending it (SIGTERM, SIGINT) unplugs it: the link is removed.
# Meanwhile it plays the fixture's side of the upload: it reads 136-byte packets, answers each with
# ACK (6) and appends it to IMAGE, or answers NAK (21) once to the packet numbers given (1 = first),
# or with --silent answers nothing.
import argparse, os, signal, sys, tty

ACK, NAK, PACKET = b"\x06", b"\x15", 136

parser = argparse.ArgumentParser()
parser.add_argument("port", nargs="?", default="/dev/ttyUSB129")
parser.add_argument("--image", help="file the accepted packets are appended to")
parser.add_argument("--nak", type=int, nargs="*", default=[], help="packet numbers answered NAK once")
parser.add_argument("--silent", action="store_true", help="answer nothing")
args = parser.parse_args()

master, slave = os.openpty()  # the slave stays open, so the master reads no EIO when the program closes
tty.setraw(slave)
if os.path.lexists(args.port):
    os.remove(args.port)
os.symlink(os.ttyname(slave), args.port)


def unplug(signum, frame):
    os.remove(args.port)
    sys.exit(0)


signal.signal(signal.SIGTERM, unplug)
signal.signal(signal.SIGINT, unplug)
naks = set(args.nak)
accepted = 0
pending = b""
while True:
    pending += os.read(master, 4096)
    while len(pending) >= PACKET:
        packet, pending = pending[:PACKET], pending[PACKET:]
        if args.silent:
            continue
        if accepted + 1 in naks:
            naks.discard(accepted + 1)
            os.write(master, NAK)
            continue
        accepted += 1
        if args.image:
            with open(args.image, "ab") as image:
                image.write(packet)
        os.write(master, ACK)
