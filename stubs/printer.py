#!/usr/bin/env python3
"""Stand-in label printer for running USB Monitor here, where no printer is attached.

A printer is a device, so this only plays one: it prints every block that it receives as
"[way] hex bytes" on standard output and answers each block with the same bytes. By its options
it serves
  --net  TCP on 127.0.0.1:--port (default 9100), and FrmScan's UDP search request, which it
         answers with that TCP port;
  --com  a serial port: a pty whose program end is linked as /dev/ttyACM0;
  --usb  a USB printer: the usbprint entries that PrinterControl.GetUsbPrinter reads, written into
         Mono's registry under $MONO_REGISTRY_PATH, and a pty linked under the device path that
         GetUsbPrinter builds, in --dir (the folder the program runs in), for CreateFile to open.
It prints "ready" once it serves, and removes its links and registry entries when it ends.
"""
import argparse, os, pty, selectors, shutil, signal, socket, sys, tty

# FrmScan.SEARCH_REQUEST, FrmScan.SEARCH_PORT and FrmScan.REPLY_PORT.
SEARCH_REQUEST = b"PRINTER_SEARCH"
SEARCH_PORT = 9110
REPLY_PORT = 9111

COM_LINK = "/dev/ttyACM0"
CLASS_GUID = "{28d78fad-5a12-11d1-ae5b-0000f803a8c2}"
# Lower case, as Mono keeps registry key names (see GetUsbPrinter's IndexOf).
INSTANCE_ID = "usb\\vid_1234&pid_5678\\standin01"
PORT_DESCRIPTION = "Stand-in Printer"


def show(way, data):
    print("[%s] %s %r" % (way, data.hex(), data), flush=True)


def write_key(root, key, values):
    """Writes one key as Mono's file registry keeps it: a folder with values.xml."""
    folder = os.path.join(root, "LocalMachine", *key.lower().split("\\"))
    os.makedirs(folder, exist_ok=True)
    esc = lambda s: str(s).replace("&", "&amp;").replace("<", "&lt;").replace(">", "&gt;").replace('"', "&quot;")
    with open(os.path.join(folder, "values.xml"), "w") as f:
        f.write("<values>\n")
        for name, value in values.items():
            kind = "int" if isinstance(value, int) else "string"
            f.write('<value name="%s"\ntype="%s">%s</value>\n' % (esc(name), kind, esc(value)))
        f.write("</values>\n")


def open_pty(link):
    master, slave = pty.openpty()
    tty.setraw(slave)
    if os.path.islink(link):
        os.unlink(link)
    os.symlink(os.ttyname(slave), link)
    # The slave stays open here too, so the master keeps working while the program reopens it.
    return master, slave


def main():
    parser = argparse.ArgumentParser(description="Stand-in label printer")
    parser.add_argument("--net", action="store_true")
    parser.add_argument("--com", action="store_true")
    parser.add_argument("--usb", action="store_true")
    parser.add_argument("--port", type=int, default=9100)
    parser.add_argument("--dir", default=".")
    args = parser.parse_args()

    sel = selectors.DefaultSelector()
    cleanup = []
    signal.signal(signal.SIGTERM, lambda *a: sys.exit(0))
    try:
        if args.net:
            server = socket.create_server(("127.0.0.1", args.port))
            sel.register(server, selectors.EVENT_READ, "accept")
            search = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
            search.bind(("127.0.0.1", SEARCH_PORT))
            sel.register(search, selectors.EVENT_READ, "search")
        if args.com:
            if os.path.exists(COM_LINK) and not os.path.islink(COM_LINK):
                sys.exit(COM_LINK + " is a real device: not replaced")
            master, _ = open_pty(COM_LINK)
            cleanup.append(lambda: os.unlink(COM_LINK))
            sel.register(master, selectors.EVENT_READ, "com")
        if args.usb:
            reg = os.environ.get("MONO_REGISTRY_PATH", "")
            if not reg or os.path.realpath(reg) == "/etc/mono/registry":
                sys.exit("--usb needs MONO_REGISTRY_PATH set to a folder of the run's own")
            sub_key = "##?#" + INSTANCE_ID.replace("\\", "#") + "#" + CLASS_GUID
            classes = "SYSTEM\\CurrentControlSet\\Control\\DeviceClasses\\" + CLASS_GUID
            write_key(reg, "SYSTEM\\CurrentControlSet\\services\\usbprint\\Enum", {"Count": 1, "0": INSTANCE_ID})
            write_key(reg, classes + "\\" + sub_key, {"DeviceInstance": INSTANCE_ID})
            write_key(reg, classes + "\\" + sub_key + "\\#\\Device Parameters",
                      {"Port Description": PORT_DESCRIPTION, "Port Number": 1})
            cleanup.append(lambda: shutil.rmtree(os.path.join(reg, "LocalMachine", "system", "currentcontrolset"), True))
            # The device path that GetUsbPrinter builds from the interface key's name.
            link = os.path.join(args.dir, "\\\\?\\" + sub_key[4:])
            master, _ = open_pty(link)
            cleanup.append(lambda: os.unlink(link))
            sel.register(master, selectors.EVENT_READ, "usb")
        print("ready", flush=True)

        while True:
            for key, _ in sel.select():
                if key.data == "accept":
                    conn, _ = key.fileobj.accept()
                    sel.register(conn, selectors.EVENT_READ, "net")
                elif key.data == "search":
                    data, _ = key.fileobj.recvfrom(1024)
                    show("search", data)
                    # The requester may send from another address of this machine; the answer
                    # stays on loopback, where this printer serves.
                    if data.strip() == SEARCH_REQUEST:
                        key.fileobj.sendto(str(args.port).encode(), ("127.0.0.1", REPLY_PORT))
                elif key.data == "net":
                    data = key.fileobj.recv(65536)
                    if not data:
                        sel.unregister(key.fileobj)
                        key.fileobj.close()
                        continue
                    show("net", data)
                    key.fileobj.sendall(data)
                else:
                    data = os.read(key.fileobj, 65536)
                    show(key.data, data)
                    os.write(key.fileobj, data)
    except KeyboardInterrupt:
        pass
    finally:
        for step in cleanup:
            try:
                step()
            except OSError:
                pass


if __name__ == "__main__":
    main()
