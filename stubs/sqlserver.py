#!/usr/bin/env python3
"""Stand-in for Microsoft SQL Server, which these machines lack, for BrabeRen's tests and tries.

It speaks as much TDS 7.4 as Mono's SqlClient uses (PRELOGIN without encryption, LOGIN7, SQL
batches and sp_executesql requests; any login is taken) and runs the T-SQL that it receives on a
SQLite database: DECLARE, SET @v = ..., SELECT @v = ..., IF [NOT] EXISTS with BEGIN ... END and
ELSE, and the SQL Server functions and names that the program uses.

usage: sqlserver.py DATABASE_FILE [PORT]   (port 1433 by default; a missing file is made from
calverio.sql beside this script)
"""
import datetime
import os
import re
import socketserver
import sqlite3
import struct
import sys

TOKEN = re.compile(r"\s+|--[^\n]*|/\*.*?\*/|(N?'(?:[^']|'')*'|\[[^\]]*\]|@\w+|\d+(?:\.\d*)?|\w+|<>|!=|<=|>=|.)",
                   re.S | re.I)
STARTS = {"select", "insert", "update", "delete", "declare", "set", "if", "else", "begin", "end", "create", "drop"}
# T-SQL functions that SQLite names otherwise or lacks; the others are registered under their own names
RENAMED = {"scope_identity": "last_insert_rowid", "right": "tsql_right", "convert": "tsql_convert"}
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # SQL_Latin1_General_CP1_CI_AS
SYS_OBJECTS = "(SELECT rowid AS object_id, name, 'U' AS type FROM sqlite_master WHERE type = 'table')"


def clause(toks, i, out):
    """Takes the tokens of one statement from toks[i] into out, up to where SQL Server starts the next."""
    depth = 0
    while i < len(toks):
        low = toks[i].lower()
        seen = [t.lower() for t in out]
        if depth == 0 and out and (low == ";" or low in STARTS and not (
                low == "select" and (seen[0] == "insert" and "select" not in seen and "values" not in seen
                                     or seen[-1] in ("union", "all", "except", "intersect"))
                or low == "set" and seen[0] == "update" and "set" not in seen)):
            break
        depth += (low == "(") - (low == ")")
        out.append(toks[i])
        i += 1
    return out, i


def statement(toks, i):
    """Parses the statement at toks[i]: a token list, ('block', [...]) or ('if', cond, then, else)."""
    low = toks[i].lower()
    if low == "begin":
        body, i = [], i + 1
        while toks[i].lower() != "end":
            if toks[i] == ";":
                i += 1
                continue
            node, i = statement(toks, i)
            body.append(node)
        return ("block", body), i + 1
    if low == "if":
        cond, i = clause(toks, i + 1, [])
        then, i = statement(toks, i)
        while i < len(toks) and toks[i] == ";":
            i += 1
        if i < len(toks) and toks[i].lower() == "else":
            other, i = statement(toks, i + 1)
            return ("if", cond, then, other), i
        return ("if", cond, then, None), i
    return clause(toks, i + 1, [toks[i]])


def split(words, sep=","):
    """Splits a token list at the separators outside parentheses."""
    parts, depth = [[]], 0
    for w in words:
        depth += (w == "(") - (w == ")")
        if w == sep and depth == 0:
            parts.append([])
        else:
            parts[-1].append(w)
    return parts


class Batch:
    """Runs one T-SQL batch on a SQLite connection; its variables live as long as the batch."""

    def __init__(self, db):
        self.db, self.vars, self.types, self.results = db, {}, {}, []

    def run(self, sql, params):
        self.vars.update(params)
        self.execute(statement(["BEGIN"] + [t for t in TOKEN.findall(sql) if t] + ["END"], 0)[0])

    def execute(self, node):
        if node[0] == "block":
            for child in node[1]:
                self.execute(child)
        elif node[0] == "if":
            if self.query(["SELECT", "CASE", "WHEN"] + node[1] + ["THEN", "1", "ELSE", "0", "END"]).fetchone()[0]:
                self.execute(node[2])
            elif node[3]:
                self.execute(node[3])
        else:
            self.simple(node)

    def assign(self, name, value):
        name = name[1:].lower()
        if value is not None and self.types.get(name, "").endswith("int"):
            value = int(value)
        self.vars[name] = value

    def simple(self, words):
        low = [w.lower() for w in words]
        if low[0] == "declare":
            for part in split(words[1:]):
                self.vars[part[0][1:].lower()] = None
                self.types[part[0][1:].lower()] = part[1].lower()
        elif low[0] == "set" and words[1].startswith("@"):
            self.assign(words[1], self.query(["SELECT"] + words[3:]).fetchone()[0])
        elif low[0] == "select" and words[1].startswith("@") and words[2] == "=":
            end = 1 + len(split(low[1:], "from")[0])
            items = split(words[1:end])
            cur = self.query(["SELECT"] + sum(([","] + item[2:] for item in items), [])[1:] + words[end:])
            for row in cur.fetchall():
                for item, value in zip(items, row):
                    self.assign(item[0], value)
        else:
            cur = self.query(words)
            if cur.description:
                self.results.append(([d[0] for d in cur.description], cur.fetchall()))
            elif low[0] in ("insert", "update", "delete"):
                self.results.append(cur.rowcount)

    def query(self, words):
        out, i = [], 0
        while i < len(words):
            w, low = words[i], words[i].lower()
            after = words[i + 1] if i + 1 < len(words) else ""
            if low.startswith("n'"):
                w = w[1:]
            elif low.startswith("@"):
                w = low
            elif low == "sys" and after == "." and words[i + 2].lower() == "objects":
                w, i = SYS_OBJECTS, i + 2
            elif low in RENAMED and after == "(":
                w = RENAMED[low]
            elif i > 1 and words[i - 2].lower() == "convert" and words[i - 1] == "(":
                w = "'" + low + "'"
            out.append(w)
            i += 1
        return self.db.execute(" ".join(out), self.vars)


def connect(path):
    db = sqlite3.connect(path, isolation_level=None, check_same_thread=False)

    def object_id(name):
        name = re.sub(r"[\[\]]", "", name or "").split(".")[-1]
        row = db.execute("SELECT rowid FROM sqlite_master WHERE type = 'table' AND name = ? COLLATE NOCASE",
                         (name,)).fetchone()
        return row and row[0]

    def convert(kind, value):
        if value is None:
            return None
        if kind.endswith("int"):
            return int(float(value))
        return float(value) if kind in ("float", "real", "decimal", "numeric", "money") else str(value)

    db.create_function("object_id", 1, object_id)
    db.create_function("tsql_convert", 2, convert)
    db.create_function("tsql_right", 2, lambda s, n: None if s is None else str(s)[-n:] if n > 0 else "")
    db.create_function("getdate", 0, lambda: datetime.datetime.now().isoformat(" ", "milliseconds"))
    return db


# ---- TDS ----

def ucs2(text):
    return text.encode("utf-16-le")


def b_varchar(text):
    return bytes([len(text)]) + ucs2(text)


def done(status, count=0, more=True):
    return struct.pack("<BHHQ", 0xFD, status | (0x01 if more else 0), 0xC1, count)


def result_set(columns, rows):
    """COLMETADATA and ROW tokens; each column's type follows its values, and every column is nullable."""
    kinds = []
    meta = struct.pack("<BH", 0x81, len(columns))
    for c, name in enumerate(columns):
        values = [r[c] for r in rows if r[c] is not None]
        if all(isinstance(v, int) for v in values):
            kind = 4 if all(-2 ** 31 <= v < 2 ** 31 for v in values) else 8
            info = bytes([0x26, kind])
        elif all(isinstance(v, (int, float)) for v in values):
            kind, info = "f", bytes([0x6D, 8])
        else:
            kind, info = "s", struct.pack("<BH", 0xE7, 8000) + COLLATION
        kinds.append(kind)
        meta += struct.pack("<IH", 0, 0x0001) + info + b_varchar(name)
    data = b""
    for row in rows:
        data += b"\xD1"
        for kind, v in zip(kinds, row):
            if kind == "s":
                data += b"\xFF\xFF" if v is None else struct.pack("<H", len(ucs2(str(v)))) + ucs2(str(v))
            elif v is None:
                data += b"\x00"
            elif kind == "f":
                data += struct.pack("<Bd", 8, v)
            else:
                data += bytes([kind]) + v.to_bytes(kind, "little", signed=True)
    return meta + data + done(0x10, len(rows))


def error(message):
    body = struct.pack("<iBBH", 50000, 1, 16, len(message)) + ucs2(message) + b_varchar("") + b_varchar("")
    body += struct.pack("<i", 1)
    return struct.pack("<BH", 0xAA, len(body)) + body + done(0x02, more=False)


def rpc(payload):
    """The statement and the named parameters of an sp_executesql request."""
    pos = 2
    if struct.unpack_from("<H", payload)[0] != 0xFFFF:
        pos += 2 * struct.unpack_from("<H", payload)[0] - 2
    pos += 4
    values = []
    while pos < len(payload):
        name = payload[pos + 1:pos + 1 + 2 * payload[pos]].decode("utf-16-le")
        pos += 2 + 2 * payload[pos]
        kind = payload[pos]
        if kind == 0x26:
            size = payload[pos + 2]
            value = int.from_bytes(payload[pos + 3:pos + 3 + size], "little", signed=True) if size else None
            pos += 3 + size
        elif kind == 0xE7:
            size = struct.unpack_from("<H", payload, pos + 8)[0]
            value = None if size == 0xFFFF else payload[pos + 10:pos + 10 + size].decode("utf-16-le")
            pos += 10 + (0 if size == 0xFFFF else size)
        else:
            raise ValueError("parameter type 0x%02X is not handled" % kind)
        values.append((name, value))
    return values[0][1], {name[1:].lower(): value for name, value in values[2:]}


class Handler(socketserver.BaseRequestHandler):
    def receive(self):
        kind, payload, last = None, b"", False
        while not last:
            head = self.exact(8)
            if not head:
                return None, None
            kind, last = head[0], head[1] & 0x01
            payload += self.exact(struct.unpack(">H", head[2:4])[0] - 8)
        return kind, payload

    def exact(self, size):
        data = b""
        while len(data) < size:
            chunk = self.request.recv(size - len(data))
            if not chunk:
                return b""
            data += chunk
        return data

    def send(self, payload):
        for start in range(0, max(len(payload), 1), 4088):
            part = payload[start:start + 4088]
            last = 0x01 if start + 4088 >= len(payload) else 0
            self.request.sendall(struct.pack(">BBHHBB", 0x04, last, len(part) + 8, 0, 1, 0) + part)

    def handle(self):
        db = connect(self.server.path)
        while True:
            kind, payload = self.receive()
            if kind is None:
                break
            if kind == 0x12:  # PRELOGIN: version 15.0, encryption not supported
                self.send(bytes([0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 0, 0, 0, 0, 2]))
            elif kind == 0x10:  # LOGIN7
                ack = bytes([1, 0x74, 0, 0, 4]) + b_varchar("Microsoft SQL Server") + bytes([15, 0, 0, 0])
                env = bytes([7, 5]) + COLLATION + bytes([0])
                self.send(struct.pack("<BH", 0xAD, len(ack)) + ack + struct.pack("<BH", 0xE3, len(env)) + env
                          + done(0, more=False))
            elif kind in (0x01, 0x03):
                batch, failure = Batch(db), None
                try:
                    body = payload[struct.unpack_from("<I", payload)[0]:]
                    batch.run(*((body.decode("utf-16-le"), {}) if kind == 0x01 else rpc(body)))
                except (sqlite3.Error, ValueError, IndexError) as e:
                    failure = str(e) or "syntax error"
                out = b"".join(done(0x10, r) if isinstance(r, int) else result_set(*r) for r in batch.results)
                self.send(out + (error(failure) if failure else done(0, more=False)))
        db.close()


def main():
    path = sys.argv[1]
    if not os.path.exists(path):
        with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "calverio.sql")) as f:
            sqlite3.connect(path).executescript(f.read())
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer.daemon_threads = True
    server = socketserver.ThreadingTCPServer(("localhost", int(sys.argv[2]) if len(sys.argv) > 2 else 1433), Handler)
    server.path = path
    print("listening on localhost:%d" % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
