#!/usr/bin/env python3
"""Stand-in for SQL Server, which can't be had here. It speaks the part of SQL Server's TDS
protocol that Mono's System.Data.SqlClient uses for this library's jobs, on 127.0.0.1, and runs
each statement on a SQLite file, one SQLite connection per client connection.
Usage: python3 stubs/sqlserver.py PORT DBFILE [SCHEMA.sql ...]"""
import datetime, re, socketserver, sqlite3, struct, sys

EPOCH = datetime.datetime(1900, 1, 1)
COLLATION = bytes.fromhex('0904d00034')
DESCRIPTOR = b'\x08' + bytes(7) + b'\x01'
sqlite3.register_adapter(datetime.datetime, lambda d: d.isoformat(' '))
sqlite3.register_converter('datetime', lambda b: datetime.datetime.fromisoformat(b.decode()))


def bvarchar(text):
    return bytes([len(text)]) + text.encode('utf-16-le')


def token(kind, body):
    return bytes([kind]) + struct.pack('<H', len(body)) + body


def done(kind=0xFD, status=0, count=0):
    return struct.pack('<BHHQ', kind, status, 0, count)


def tsql(sql):
    """Rewrites the T-SQL forms that the given SQL uses and SQLite lacks."""
    sql = re.sub(r'TOP\s+100\s+PERCENT', '', sql, flags=re.I)
    sql = re.sub(r'DELETE\s+(\w+)\s+FROM\s+(\w+)\s+\1\b', r'DELETE FROM \2 AS \1', sql, flags=re.I)
    return re.sub(r'UPDATE\s+(\w+)\s+(SET\b.*?)\s+FROM\s+(\w+)\s+\1\b', r'UPDATE \3 AS \1 \2', sql,
                  flags=re.I | re.S)


def rpc_values(data, pos):
    """The values of an RPC to sp_executesql: the statement, its declarations, then the parameters."""
    values = []
    while pos < len(data):
        size = data[pos]
        name = data[pos + 1:pos + 1 + 2 * size].decode('utf-16-le').lstrip('@')
        pos += 2 + 2 * size
        kind = data[pos]
        if kind == 0xE7:  # NVARCHAR: max length, collation, then length 0xFFFF for null
            size = struct.unpack_from('<H', data, pos + 8)[0]
            value = None if size == 0xFFFF else data[pos + 10:pos + 10 + size].decode('utf-16-le')
            pos += 10 + (0 if size == 0xFFFF else size)
        elif kind in (0x26, 0x6F):  # INTN, DATETIMEN: max size, then length 0 for null
            size = data[pos + 2]
            raw = data[pos + 3:pos + 3 + size]
            pos += 3 + size
            if not size:
                value = None
            elif kind == 0x26:
                value = int.from_bytes(raw, 'little', signed=True)
            else:
                days, ticks = struct.unpack('<iI', raw)
                value = EPOCH + datetime.timedelta(days=days, milliseconds=ticks * 10 / 3)
        else:
            raise ValueError('parameter type 0x%02X is not supported' % kind)
        values.append((name, value))
    return values[0][1], dict(values[2:])


def results(cursor, kind):
    """COLMETADATA and ROW tokens typed from the values, then DONE with the row count."""
    if cursor.description is None:
        return done(kind, 0x10, max(cursor.rowcount, 0))
    rows = cursor.fetchall()
    columns, meta = [], b''
    for i, description in enumerate(cursor.description):
        values = [row[i] for row in rows if row[i] is not None]
        if values and all(type(v) is int for v in values):
            size = 4 if all(-2 ** 31 <= v < 2 ** 31 for v in values) else 8
            meta += struct.pack('<IHBB', 0, 1, 0x26, size)
        elif values and all(isinstance(v, datetime.datetime) for v in values):
            size = 'datetime'
            meta += struct.pack('<IHBB', 0, 1, 0x6F, 8)
        else:
            size = 'nvarchar'
            meta += struct.pack('<IHBH', 0, 1, 0xE7, 8000) + COLLATION
        meta += bvarchar(description[0])
        columns.append(size)
    out = b'\x81' + struct.pack('<H', len(columns)) + meta
    for row in rows:
        out += b'\xd1'
        for size, value in zip(columns, row):
            if value is None:
                out += b'\xff\xff' if size == 'nvarchar' else b'\0'
            elif size == 'nvarchar':
                text = str(value).encode('utf-16-le')
                out += struct.pack('<H', len(text)) + text
            elif size == 'datetime':
                delta = value - EPOCH
                out += b'\x08' + struct.pack('<iI', delta.days, round((delta.seconds + delta.microseconds / 1e6) * 300))
            else:
                out += bytes([size]) + value.to_bytes(size, 'little', signed=True)
    return out + done(kind, 0x10, len(rows))


def error(message, kind):
    body = struct.pack('<iBBH', 50000, 1, 16, len(message)) + message.encode('utf-16-le')
    return token(0xAA, body + bvarchar('sqlite') + bvarchar('') + struct.pack('<i', 1)) + done(kind, 0x02)


class Handler(socketserver.BaseRequestHandler):
    def handle(self):
        self.db = sqlite3.connect(DBFILE, isolation_level=None, detect_types=sqlite3.PARSE_DECLTYPES)
        try:
            while True:
                kind, flags, data = self.receive()
                if kind is None:
                    break
                if flags & 0x08 and self.db.in_transaction:  # reset connection
                    self.db.rollback()
                self.send(self.answer(kind, data))
        finally:
            if self.db.in_transaction:
                self.db.rollback()
            self.db.close()

    def read(self, size):
        data = b''
        while len(data) < size:
            chunk = self.request.recv(size - len(data))
            if not chunk:
                return b''
            data += chunk
        return data

    def receive(self):
        data, flags = b'', 0
        while True:
            head = self.read(8)
            if not head:
                return None, 0, None
            kind, status, length = struct.unpack('>BBH', head[:4])
            data += self.read(length - 8)
            flags |= status
            if status & 0x01:
                return kind, flags, data

    def send(self, payload):
        for packet, start in enumerate(range(0, len(payload), 4088)):
            chunk = payload[start:start + 4088]
            last = 1 if start + 4088 >= len(payload) else 0
            self.request.sendall(struct.pack('>BBHHBB', 4, last, len(chunk) + 8, 0, packet + 1, 0) + chunk)

    def answer(self, kind, data):
        if kind == 0x12:  # PRELOGIN: version, no encryption, instance, thread id, no MARS
            options = [bytes.fromhex('0f0007d00000'), b'\x02', b'\x00', b'', b'\x00']
            head, body = b'', b''
            for number, value in enumerate(options):
                head += struct.pack('>BHH', number, 26 + len(body), len(value))
                body += value
            return head + b'\xff' + body
        if kind == 0x10:  # LOGIN7
            return (token(0xE3, b'\x01' + bvarchar('master') + bvarchar('master'))
                    + token(0xE3, b'\x07\x05' + COLLATION + b'\0')
                    + token(0xE3, b'\x04' + bvarchar('4096') + bvarchar('4096'))
                    + token(0xAD, b'\x01\x74\x00\x00\x04' + bvarchar('sqlite') + b'\x0f\x00\x00\x00')
                    + done())
        skip = struct.unpack_from('<I', data)[0]  # ALL_HEADERS
        if kind == 0x0E:  # transaction manager: begin 5, commit 7, rollback 8
            request = struct.unpack_from('<H', data, skip)[0]
            if request == 5:
                self.db.execute('BEGIN')
                return token(0xE3, b'\x08' + DESCRIPTOR + b'\0') + done()
            if self.db.in_transaction:
                self.db.execute('COMMIT' if request == 7 else 'ROLLBACK')
            return token(0xE3, (b'\x09' if request == 7 else b'\x0a') + b'\0' + DESCRIPTOR) + done()
        final = 0xFD if kind == 0x01 else 0xFE
        try:
            if kind == 0x01:  # SQL batch
                sql, values = data[skip:].decode('utf-16-le'), {}
            else:  # RPC to sp_executesql
                sql, values = rpc_values(data, skip + 6)
            out = results(self.db.execute(tsql(sql), values), 0xFD if kind == 0x01 else 0xFF)
            return out if kind == 0x01 else out + b'\x79' + bytes(4) + done(0xFE)
        except (sqlite3.Error, ValueError) as failure:
            return error(str(failure), final)


if __name__ == '__main__':
    PORT, DBFILE = int(sys.argv[1]), sys.argv[2]
    with sqlite3.connect(DBFILE) as schema:
        for path in sys.argv[3:]:
            with open(path, encoding='utf-8') as f:
                schema.executescript(f.read())
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer.daemon_threads = True
    socketserver.ThreadingTCPServer(('127.0.0.1', PORT), Handler).serve_forever()
