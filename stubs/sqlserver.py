# Stand-in for SQL Server, which can't be had here: a small TDS 7.4 server on 127.0.0.1:1433 that
# accepts any login and runs each query it is sent on a SQLite file, for the photo export alone.
# Usage: python3 stubs/sqlserver.py FILE.db
import re, socketserver, sqlite3, struct, sys


def bvarchar(text):
    return bytes([len(text)]) + text.encode('utf-16-le')


def done(count):
    return struct.pack('<BHHQ', 0xFD, 0x10, 0xC1, count)


def query(db, text):
    cursor = db.execute(re.sub(r'(?i)\bWITH\s*\([^)]*\)', '', text))
    rows = cursor.fetchall()
    blobs = [any(isinstance(row[i], bytes) for row in rows) for i in range(len(cursor.description))]
    out = struct.pack('<BH', 0x81, len(blobs))
    for (name, *_), blob in zip(cursor.description, blobs):
        out += struct.pack('<IH', 0, 1) + (b'\xa5\xff\xff' if blob else b'\xe7\x40\x1f\x09\x04\xd0\x00\x34') + bvarchar(name)
    for row in rows:
        out += b'\xd1'
        for value, blob in zip(row, blobs):
            if value is None:
                out += b'\xff' * (8 if blob else 2)
            elif blob:
                out += struct.pack('<QI', len(value), len(value)) + value + bytes(4)
            else:
                text = str(value).encode('utf-16-le')
                out += struct.pack('<H', len(text)) + text
    return out + done(len(rows))


class Handler(socketserver.BaseRequestHandler):
    def handle(self):
        db = sqlite3.connect(sys.argv[1])
        stream = self.request.makefile('rb')
        while True:
            body, status = b'', 0
            while not status & 1:
                head = stream.read(8)
                if len(head) < 8:
                    return
                kind, status, length = struct.unpack('>BBH', head[:4])
                body += stream.read(length - 8)
            if kind == 0x12:
                reply = struct.pack('>BHHBHHB', 0, 11, 6, 1, 17, 1, 0xFF) + bytes([15, 0, 7, 208, 0, 0, 2])
            elif kind == 0x10:
                ack = b'\x01\x74\x00\x00\x04' + bvarchar('sqlserver.py') + bytes(4)
                reply = struct.pack('<BH', 0xAD, len(ack)) + ack + done(0)
            else:
                reply = query(db, body[struct.unpack('<I', body[:4])[0]:].decode('utf-16-le'))
            for at in range(0, len(reply), 4088):
                part = reply[at:at + 4088]
                self.request.sendall(struct.pack('>BBHHBB', 4, at + 4088 >= len(reply), len(part) + 8, 0, 1, 0) + part)


socketserver.ThreadingTCPServer(('127.0.0.1', 1433), Handler).serve_forever()
