# Stand-in for Microsoft SQL Server: a small TDS server on 127.0.0.1:1433 that
# answers System.Data.SqlClient and runs each query, unchanged, on MariaDB.
import socketserver, struct, pymysql

COLLATION = bytes([9, 4, 0xD0, 0, 0x34])


def b_varchar(text):
    return bytes([len(text)]) + text.encode('utf-16le')


def done(status, count=0):
    return struct.pack('<BHHQ', 0xFD, status, 0, count)


def error(number, message):
    body = struct.pack('<iBBH', number, 1, 16, len(message)) + message.encode('utf-16le') + bytes(6)
    return struct.pack('<BH', 0xAA, len(body)) + body + done(2)


def results(cursor):
    out = b''
    if cursor.description:
        out = struct.pack('<BH', 0x81, len(cursor.description))
        for column in cursor.description:
            out += struct.pack('<IHBH', 0, 1, 0xE7, 8000) + COLLATION + b_varchar(column[0])
        for row in cursor.fetchall():
            out += b'\xd1'
            for value in row:
                data = b'' if value is None else str(value).encode('utf-16le')
                out += struct.pack('<H', 0xFFFF if value is None else len(data)) + data
    return out + done(0x10, cursor.rowcount)


class Handler(socketserver.StreamRequestHandler):
    def read(self):
        message = b''
        while True:
            head = self.rfile.read(8)
            if len(head) < 8:
                raise SystemExit  # the client has gone
            message += self.rfile.read(int.from_bytes(head[2:4], 'big') - 8)
            if head[1] & 1:
                return head[0], message

    def send(self, data):
        for start in range(0, len(data), 4000):
            part = data[start:start + 4000]
            self.wfile.write(struct.pack('>BBHHBB', 4, start + 4000 >= len(data), len(part) + 8, 0, 1, 0) + part)

    def handle(self):
        self.read()
        self.send(bytes([0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 255, 15, 0, 0, 0, 0, 0, 2]))
        login = self.read()[1]

        def field(at):
            offset, length = struct.unpack_from('<HH', login, at)
            return login[offset:offset + 2 * length]
        password = bytes((b ^ 0xA5) >> 4 | ((b ^ 0xA5) & 15) << 4 for b in field(44))
        try:
            db = pymysql.connect(user=field(40).decode('utf-16le'), password=password.decode('utf-16le'),
                                 database=field(68).decode('utf-16le'), autocommit=True)
        except pymysql.Error as e:
            return self.send(error(*e.args[:2]))
        ack = bytes([1, 0x74, 0, 0, 4]) + b_varchar('stub') + bytes(4)
        self.send(bytes([0xE3, 8, 0, 7, 5]) + COLLATION + bytes([0, 0xAD, len(ack), 0]) + ack + done(0))
        while True:
            kind, message = self.read()
            message = message[struct.unpack_from('<I', message)[0]:]
            params, at = [], 6
            while kind == 3 and at < len(message):
                name = message[at + 1:at + 1 + 2 * message[at]].decode('utf-16le')
                at += 2 * message[at] + 10
                size = struct.unpack_from('<H', message, at)[0]
                params.append((name, None if size == 0xFFFF else message[at + 2:at + 2 + size].decode('utf-16le')))
                at += 2 + size % 0xFFFF
            sql = params[0][1] if params else message.decode('utf-16le')
            try:
                with db.cursor() as cursor:
                    for name, value in params[2:]:
                        cursor.execute('SET ' + name + ' = %s', (value,))
                    cursor.execute(sql)
                    self.send(results(cursor))
            except pymysql.Error as e:
                self.send(error(*e.args[:2]))


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = daemon_threads = True


Server(('127.0.0.1', 1433), Handler).serve_forever()
