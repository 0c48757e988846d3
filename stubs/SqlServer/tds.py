# Stand-in for SQL Server (a host program that cannot be had here): the TDS side. It speaks the part
# of the TDS protocol that Mono's SqlClient uses (pre-login without encryption, SQL login, SQL batches,
# RPC calls with typed, output and table-valued parameters, typed result sets, errors) and hands each
# statement or procedure call to the databases of sqlserver.py. It is not SQL Server.
import datetime
import socket
import struct
import threading

PACKET_SIZE = 4096
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # Latin1_General_CI_AS
DAY0 = datetime.datetime(1900, 1, 1)
STRINGS = (0xE7, 0xEF)  # nvarchar, nchar


class SqlError(Exception):
    """An error reported to the client as an ERROR token (a SqlException there)."""

    def __init__(self, message, number=50000):
        super().__init__(message)
        self.number = number


class Small(int):
    """A smallint value (the client unboxes such columns as short)."""


class Big(int):
    """A bigint value (the client unboxes such columns as long)."""


class Real(float):
    """A real (4-byte float) value."""


class Bit(int):
    """A bit value."""


class Reader:
    def __init__(self, data):
        self.data, self.pos = data, 0

    def take(self, n):
        self.pos += n
        return self.data[self.pos - n:self.pos]

    def u8(self):
        return self.take(1)[0]

    def u16(self):
        return struct.unpack('<H', self.take(2))[0]

    def u32(self):
        return struct.unpack('<I', self.take(4))[0]

    def text(self, chars):
        return self.take(2 * chars).decode('utf-16-le')

    def more(self):
        return self.pos < len(self.data)


def b_varchar(s):
    return bytes([len(s)]) + s.encode('utf-16-le')


def us_varchar(s):
    return struct.pack('<H', len(s)) + s.encode('utf-16-le')


def parse_datetime(text):
    """Reads the canonical text form the databases store (and the ISO forms the code sends)."""
    text = text.strip().rstrip('Z').replace(' ', 'T')
    whole, _, fraction = text.partition('.')
    value = datetime.datetime.strptime(whole, '%Y-%m-%dT%H:%M:%S' if 'T' in whole else '%Y-%m-%d')
    return value + datetime.timedelta(microseconds=int((fraction + '000000')[:6]))


def format_datetime(value):
    return value.strftime('%Y-%m-%dT%H:%M:%S.') + '%03d' % (value.microsecond // 1000)


def read_type(r):
    """Reads a TYPE_INFO (SqlClient sends the nullable types); a table-valued parameter's column metadata comes with it."""
    start = r.pos
    t = r.u8()
    if t in (0x26, 0x6D, 0x68, 0x6F, 0x2A):  # INTN, FLTN, BITN, DATETIMN, DATETIME2N
        info = r.u8()
    elif t in STRINGS:
        info = r.u16()
        r.take(5)
    elif t == 0xF3:  # table-valued parameter: type name, columns
        r.text(r.u8()), r.text(r.u8()), r.text(r.u8())
        columns = []
        count = r.u16()
        for _ in range(0 if count == 0xFFFF else count):
            r.u32(), r.u16()
            columns.append(read_type(r))
            r.text(r.u8())
        r.u8()  # end of the metadata (no sort order is sent)
        info = columns
    else:
        raise SqlError('Parameter type 0x%02X is not supported.' % t)
    return t, info, r.data[start:r.pos]


def read_plp(r):
    total = struct.unpack('<Q', r.take(8))[0]
    if total == 0xFFFFFFFFFFFFFFFF:
        return None
    chunks = []
    while True:
        size = r.u32()
        if size == 0:
            return b''.join(chunks)
        chunks.append(r.take(size))


def read_value(r, type_info):
    t, info, _ = type_info
    if t == 0xF3:
        rows = []
        while r.u8() == 0x01:
            rows.append([read_value(r, column) for column in info])
        return rows
    if t in STRINGS:
        if info == 0xFFFF:
            raw = read_plp(r)
        else:
            size = r.u16()
            raw = None if size == 0xFFFF else r.take(size)
    else:
        size = r.u8()
        raw = r.take(size) if size else None
    if raw is None:
        return None
    if t == 0x26:
        return int.from_bytes(raw, 'little', signed=True)
    if t == 0x6D:
        return struct.unpack('<f' if len(raw) == 4 else '<d', raw)[0]
    if t == 0x68:
        return raw[0] != 0
    if t == 0x6F:
        days, ticks = struct.unpack('<iI', raw)
        return DAY0 + datetime.timedelta(days=days, milliseconds=ticks * 10 / 3)
    if t == 0x2A:
        value = datetime.datetime(1, 1, 1) + datetime.timedelta(days=int.from_bytes(raw[-3:], 'little'))
        return value + datetime.timedelta(microseconds=int.from_bytes(raw[:-3], 'little') * 10 ** 6 // 10 ** info)
    return raw.decode('utf-16-le')


def kind_of(values):
    """The result column type for a column's values (nvarchar when they are all NULL)."""
    for v in values:
        if v is None:
            continue
        if isinstance(v, (Small, Big, Bit, Real, datetime.datetime)):
            return type(v)
        if isinstance(v, int):
            return int if -2 ** 31 <= v < 2 ** 31 else Big
        if isinstance(v, float):
            return float
        return str
    return str


COLUMN_TYPES = {Small: b'\x26\x02', int: b'\x26\x04', Big: b'\x26\x08', float: b'\x6D\x08',
                Real: b'\x6D\x04', Bit: b'\x68\x01', datetime.datetime: b'\x6F\x08'}


def column_type(kind, values):
    if kind is not str:
        return COLUMN_TYPES[kind]
    if any(v is not None and len(str(v)) > 4000 for v in values):
        return b'\xE7\xFF\xFF' + COLLATION
    return b'\xE7\x40\x1F' + COLLATION


def encode(type_bytes, value):
    """A value in the form its TYPE_INFO (as the client sent it, or as a result column) gives."""
    t = type_bytes[0]
    if t in STRINGS:
        data = None if value is None else str(value).encode('utf-16-le')
        if type_bytes[1:3] == b'\xFF\xFF':
            if data is None:
                return b'\xFF' * 8
            return struct.pack('<Q', len(data)) + (struct.pack('<I', len(data)) + data if data else b'') + b'\0\0\0\0'
        return b'\xFF\xFF' if data is None else struct.pack('<H', len(data)) + data
    size = type_bytes[1]
    if value is None:
        return b'\0'
    if t == 0x26:
        data = int(value).to_bytes(size, 'little', signed=True)
    elif t == 0x6D:
        data = struct.pack('<f' if size == 4 else '<d', float(value))
    elif t == 0x68:
        data = bytes([1 if value else 0])
    elif t == 0x6F:
        if not isinstance(value, datetime.datetime):
            value = parse_datetime(str(value))
        delta = value - DAY0
        data = struct.pack('<iI', delta.days, round((delta.seconds * 1000 + delta.microseconds / 1000) * 0.3))
    else:
        raise SqlError('Output type 0x%02X is not supported.' % t)
    return bytes([size]) + data


def token(kind, body):
    return bytes([kind]) + struct.pack('<H', len(body)) + body


def done(kind=0xFD, status=0, command=0, count=None):
    if count is not None and count >= 0:
        status |= 0x10
    return struct.pack('<BHHQ', kind, status, command, max(count or 0, 0))


def error(message, number):
    body = struct.pack('<iBB', number, 1, 16) + us_varchar(message) + b_varchar('SqlServerStandIn') \
           + b_varchar('') + struct.pack('<i', 1)
    return token(0xAA, body)


def result_set(names, rows):
    """COLMETADATA and ROW tokens of one result set, typed by the values' types."""
    columns = list(zip(*rows)) if rows else [()] * len(names)
    types = [column_type(kind_of(values), values) for values in columns]
    out = bytearray(b'\x81' + struct.pack('<H', len(names)))
    for name, type_bytes in zip(names, types):
        out += struct.pack('<IH', 0, 0x0001) + type_bytes + b_varchar(name or '')
    for row in rows:
        out += b'\xD1'
        for type_bytes, value in zip(types, row):
            out += encode(type_bytes, value)
    return bytes(out)


def results(names, rows, count):
    """A batch's answer: its result set (when names are given) or its row count, and the DONE token."""
    if names is None:
        return done(count=count)
    return result_set(names, rows) + done(command=0xC1, count=len(rows))


def skip_all_headers(r):
    r.take(r.u32() - 4)


class Connection(threading.Thread):
    """One client connection: pre-login, login, then batches and RPCs until the client closes."""

    def __init__(self, sock, server):
        super().__init__(daemon=True)
        self.sock, self.server, self.database = sock, server, 'master'

    def receive(self):
        message, kind = bytearray(), None
        while True:
            header = self.read_exactly(8)
            if header is None:
                return None, None
            kind = kind or header[0]
            message += self.read_exactly(struct.unpack('>H', header[2:4])[0] - 8)
            if header[1] & 0x01:
                return kind, bytes(message)

    def read_exactly(self, n):
        data = bytearray()
        while len(data) < n:
            chunk = self.sock.recv(n - len(data))
            if not chunk:
                return None
            data += chunk
        return bytes(data)

    def send(self, payload, kind=0x04):
        size = PACKET_SIZE - 8
        for number, offset in enumerate(range(0, max(len(payload), 1), size)):
            chunk = payload[offset:offset + size]
            last = offset + size >= len(payload)
            self.sock.sendall(struct.pack('>BBHHBB', kind, 1 if last else 0, len(chunk) + 8, 0, (number + 1) % 256, 0)
                              + chunk)

    def run(self):
        try:
            while True:
                kind, message = self.receive()
                if kind is None:
                    break
                if kind == 0x12:
                    self.send(self.prelogin())
                elif kind == 0x10:
                    self.send(self.login(message))
                else:
                    self.send(self.execute(kind, message))
        except OSError:
            pass
        finally:
            self.sock.close()

    @staticmethod
    def prelogin():
        options = [(0, bytes([11, 0, 0x0C, 0x38, 0, 0])), (1, b'\x02'), (2, b'\x00'), (3, b'\0\0\0\0'), (4, b'\x00')]
        offset, table, data = 5 * len(options) + 1, bytearray(), bytearray()
        for option, value in options:
            table += struct.pack('>BHH', option, offset + len(data), len(value))
            data += value
        return bytes(table) + b'\xFF' + bytes(data)

    def login(self, message):
        offset, chars = struct.unpack('<HH', message[68:72])
        self.database = message[offset:offset + 2 * chars].decode('utf-16-le') or 'master'
        out = token(0xE3, b'\x01' + b_varchar(self.database) + b_varchar('master'))
        out += token(0xE3, b'\x07\x05' + COLLATION + b'\x00')
        out += token(0xE3, b'\x04' + b_varchar(str(PACKET_SIZE)) + b_varchar(str(PACKET_SIZE)))
        out += token(0xAD, b'\x01' + bytes([0x74, 0, 0, 0x04]) + b_varchar('SqlServerStandIn') + bytes([11, 0, 0x0C, 0x38]))
        return out + done()

    def execute(self, kind, message):
        r = Reader(message)
        skip_all_headers(r)
        try:
            if kind == 0x01:
                sql = r.text((len(message) - r.pos) // 2)
                with self.server.lock:
                    return results(*self.server.run_batch(self.database, sql))
            return self.rpc(r)
        except Exception as e:
            return error(str(e), getattr(e, 'number', 50000)) + done(0xFE if kind == 0x03 else 0xFD, 0x02)

    def rpc(self, r):
        name = r.text(r.u16())
        r.u16()
        params = []
        while r.more() and r.data[r.pos] not in (0x80, 0xFF, 0xFE):
            param_name, status = r.text(r.u8()), r.u8()
            type_info = read_type(r)
            params.append((param_name, status, type_info, read_value(r, type_info)))
        values = {p[0].lstrip('@').lower(): p[3] for p in params}
        with self.server.lock:
            self.server.run_procedure(self.database, name, values)
        out = bytearray(b'\x79' + struct.pack('<i', 0))
        for ordinal, (param_name, status, type_info, _) in enumerate(params):
            if status & 0x01:
                out += b'\xAC' + struct.pack('<H', ordinal) + b_varchar(param_name) + b'\x01' + struct.pack('<IH', 0, 1)
                out += type_info[2] + encode(type_info[2], values[param_name.lstrip('@').lower()])
        return bytes(out) + done(0xFE)


def serve(server, port):
    listener = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    listener.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    listener.bind(('127.0.0.1', port))
    listener.listen(64)
    print('SQL Server stand-in listening on 127.0.0.1,%d' % port, flush=True)
    while True:
        sock, _ = listener.accept()
        sock.setsockopt(socket.IPPROTO_TCP, socket.TCP_NODELAY, 1)
        Connection(sock, server).start()
