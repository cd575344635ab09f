#!/usr/bin/env python3
"""Makes assets/config.bt, the config tables the client loads (Database.ConfigManager), from the
readable files beside this script:

  schema.txt      every table in the order ConfigManager reads them, with its columns in row
                  order (generated from the ReadRow code of src/Database/Cfg*.cs)
  tables/<file>.tsv  the rows of a table (<file> is the table's fileName, e.g. item.tsv for
                  Cfgitem): a header line naming columns, then one row a line, tab-separated;
                  lines starting with '#' are comments. A column left out (or an empty cell)
                  takes its default: 0, "", or an empty array. A table with no .tsv is empty.
  strings.tsv     the strings table (Cfgstrings): key <tab> text; the row id of a key is its
                  value in the enum Locale.TextDef (src/Locale/TextDef.cs); a number key is the
                  row id itself (texts the code asks for by number).

Cell syntax: int/float/long as numbers; string/localize as text (\\t and \\n escapes allowed);
int[]/float[] as [1,2,3]; int[][]/float[][] as [[1,2],[3,4]]; string[] as a|b|c.

File format (all little-endian; a string is an int byte length then UTF-8 bytes):
  int table count, then per table: string name, int block length, block =
    int row count; int string block length; string block (the strings of 'string' columns,
    which rows refer to by offset, -1 for ""); int 1 (has key column); int 0 (int keys);
    per row: int id, int row offset; int row data length; row data (the columns in order).
  Arrays are an int count then their items; a 2d array an int count then that many arrays.

Run: python3 assets/config/make.py            (writes assets/config.bt)
     python3 assets/config/make.py --schema   (first writes schema.txt again from the table
                                               order of ConfigManager.cs and the ReadRow code of
                                               src/Database/Cfg*.cs, after a table changed)
"""
import os, re, struct, sys

HERE = os.path.dirname(os.path.abspath(__file__))
OUT = os.path.join(HERE, '..', 'config.bt')
SRC = os.path.join(HERE, '..', '..', 'src')
TEXTDEF = os.path.join(SRC, 'Locale', 'TextDef.cs')

READ_TYPES = {'Read_int': 'int', 'Read_float': 'float', 'Read_long': 'long', 'Read_localize': 'localize',
              'Read_string': 'localize', 'Read_int_array': 'int[]', 'Read_int_array_2d': 'int[][]',
              'Read_float_array': 'float[]', 'Read_float_array_2d': 'float[][]', 'Read_string_array': 'string[]'}


def method_body(src, start):
    depth, i = 1, start
    while depth and i < len(src):
        if src[i] == '{':
            depth += 1
        elif src[i] == '}':
            depth -= 1
        i += 1
    return src[start:i]


def write_schema():
    """schema.txt from the C# code: the order of ConfigManager's s_tables, then per table the
    reads of its ReadRow(int, int, int) in order ('m_x_ba_pos = ...Read_int()' is a string of the
    string block; 'm_key = id;' the key)."""
    db = os.path.join(SRC, 'Database')
    order = re.findall(r'new TableEntry\((\w+)\.fileName', open(os.path.join(db, 'ConfigManager.cs'), encoding='utf-8').read())
    out = ['# The tables of config.bt, in the order ConfigManager reads them (generated from the ReadRow',
           '# code of src/Database/Cfg*.cs by make.py --schema). "table <class> <file name>" then one line a',
           '# column in row order: <name> <type>. The key column (type key) is the row id.',
           '# Types: int float long string (string block) localize (inline text) int[] int[][] float[]',
           '# float[][] string[]', '']
    for cls in order:
        src = open(os.path.join(db, cls + '.cs'), encoding='utf-8').read()
        file_name = re.search(r'const string fileName\s*=\s*"([^"]+)"', src).group(1)
        m = re.search(r'static\s+\w+\s+ReadRow\s*\(\s*int\s+\w+\s*,\s*int\s+\w+\s*,\s*int\s+\w+\s*\)\s*\{', src)
        cols, key = [], None
        for line in method_body(src, m.end()).split('\n'):
            line = line.split('//')[0]
            km = re.search(r'\.m_(\w+)\s*=\s*(id|\w*[iI][dD])\s*;', line)
            if km and 'Read' not in line and key is None:
                key = km.group(1)
                cols.append((key, 'key'))
                continue
            pm = re.search(r'\.?m_(\w+)_ba_pos\s*=\s*\w+\.Read_int\(\)', line)
            if pm:
                cols.append((pm.group(1), 'string'))
                continue
            rm = re.search(r'\.?m_(\w+)\s*=\s*(?:[\w.]+\()?\w+\.(Read_\w+)\(\)', line)
            if rm:
                cols.append((rm.group(1), READ_TYPES[rm.group(2)]))
        if key is None:
            cols.insert(0, ('id', 'key'))
        out.append('table %s %s' % (cls, file_name))
        out.extend('  %s %s' % c for c in cols)
    open(os.path.join(HERE, 'schema.txt'), 'w', encoding='utf-8').write('\n'.join(out) + '\n')
    print('schema.txt: %d tables' % len(order))


def read_schema():
    tables = []
    cur = None
    for line in open(os.path.join(HERE, 'schema.txt'), encoding='utf-8'):
        if line.startswith('#') or not line.strip():
            continue
        parts = line.split()
        if not line.startswith(' '):
            cur = {'cls': parts[1], 'file': parts[2], 'cols': []}
            tables.append(cur)
        else:
            cur['cols'].append((parts[0], parts[1]))
    return tables


def unescape(s):
    return s.replace('\\t', '\t').replace('\\n', '\n')


def parse_list(text, conv):
    text = text.strip()
    if not text:
        return []
    if text.startswith('[[') or text.startswith('{{'):
        inner = text[1:-1].strip()
        rows = re.findall(r'[\[{]([^\]}]*)[\]}]', inner)
        return [[conv(x) for x in r.split(',') if x.strip()] for r in rows]
    text = text.strip('[]{}')
    return [conv(x) for x in text.split(',') if x.strip()]


class Writer:
    def __init__(self):
        self.b = bytearray()

    def i32(self, v):
        self.b += struct.pack('<i', int(v))

    def i64(self, v):
        self.b += struct.pack('<q', int(v))

    def f32(self, v):
        self.b += struct.pack('<f', float(v))

    def s(self, text):
        data = text.encode('utf-8')
        self.i32(len(data))
        self.b += data

    def raw(self, data):
        self.b += data


def to_int(x):
    x = x.strip()
    return int(float(x)) if x else 0


def to_float(x):
    x = x.strip()
    return float(x) if x else 0.0


def write_cell(w, strings, typ, cell):
    cell = cell if cell is not None else ''
    if typ == 'int':
        w.i32(to_int(cell))
    elif typ == 'long':
        w.i64(to_int(cell))
    elif typ == 'float':
        w.f32(to_float(cell))
    elif typ == 'localize':
        w.s(unescape(cell))
    elif typ == 'string':
        text = unescape(cell)
        if text == '':
            w.i32(-1)
        else:
            if text not in strings['pos']:
                strings['pos'][text] = len(strings['data'].b)
                strings['data'].s(text)
            w.i32(strings['pos'][text])
    elif typ in ('int[]', 'float[]'):
        conv = to_int if typ == 'int[]' else to_float
        vals = parse_list(cell, conv)
        w.i32(len(vals))
        for v in vals:
            (w.i32 if typ == 'int[]' else w.f32)(v)
    elif typ in ('int[][]', 'float[][]'):
        conv = to_int if typ == 'int[][]' else to_float
        rows = parse_list(cell, conv)
        if rows and not isinstance(rows[0], list):
            rows = [rows]
        w.i32(len(rows))
        for r in rows:
            w.i32(len(r))
            for v in r:
                (w.i32 if typ == 'int[][]' else w.f32)(v)
    elif typ == 'string[]':
        items = [unescape(x) for x in cell.split('|')] if cell.strip() else []
        w.i32(len(items))
        for it in items:
            w.s(it)
    else:
        raise ValueError('unknown column type ' + typ)


def read_tsv(path):
    rows = []
    header = None
    for line in open(path, encoding='utf-8'):
        line = line.rstrip('\n').rstrip('\r')
        if not line.strip() or line.startswith('#'):
            continue
        cells = line.split('\t')
        if header is None:
            header = [c.strip() for c in cells]
        else:
            rows.append(dict(zip(header, cells)))
    return header or [], rows


def text_ids():
    ids = {}
    for m in re.finditer(r'^\s*(\w+)\s*=\s*(-?\d+)\s*,', open(TEXTDEF, encoding='utf-8').read(), re.M):
        ids[m.group(1)] = int(m.group(2))
    return ids


def table_rows(t):
    if t['cls'] == 'Cfgstrings':
        ids = text_ids()
        rows = []
        for line in open(os.path.join(HERE, 'strings.tsv'), encoding='utf-8'):
            line = line.rstrip('\n')
            if not line.strip() or line.startswith('#'):
                continue
            key, _, text = line.partition('\t')
            key = key.strip()
            if key not in ids and not key.isdigit():
                sys.exit('strings.tsv: %s is no TextDef key' % key)
            rows.append({'id': str(ids.get(key, key)), 'id#text': key, 'text': text})
        return rows
    path = os.path.join(HERE, 'tables', t['file'] + '.tsv')
    if not os.path.exists(path):
        return []
    header, rows = read_tsv(path)
    names = [c for c, _ in t['cols']]
    for h in header:
        if h not in names:
            sys.exit('%s: no column %s in table %s' % (path, h, t['cls']))
    return rows


def table_block(t):
    rows = table_rows(t)
    strings = {'data': Writer(), 'pos': {}}
    data = Writer()
    index = []
    key = next((c for c, ty in t['cols'] if ty == 'key'), 'id')
    for r in rows:
        index.append((to_int(r.get(key, '0')), len(data.b)))
        seen_key = False
        for c, ty in t['cols']:
            if ty == 'key':
                seen_key = True
                continue
            cell = r.get(c, '')
            if t['cls'] == 'Cfgstrings' and c == 'id':
                cell = r['id#text']
            write_cell(data, strings, ty, cell)
    w = Writer()
    w.i32(len(rows))
    w.i32(len(strings['data'].b))
    w.raw(strings['data'].b)
    w.i32(1)
    w.i32(0)
    for rid, pos in index:
        w.i32(rid)
        w.i32(pos)
    w.i32(len(data.b))
    w.raw(data.b)
    return w.b, len(rows)


def main():
    if '--schema' in sys.argv[1:]:
        write_schema()
    tables = read_schema()
    out = Writer()
    out.i32(len(tables))
    filled = 0
    for t in tables:
        block, n = table_block(t)
        out.s(t['file'])
        out.i32(len(block))
        out.raw(block)
        filled += 1 if n else 0
    with open(OUT, 'wb') as f:
        f.write(out.b)
    print('%s: %d tables, %d with rows, %d bytes' % (os.path.normpath(OUT), len(tables), filled, len(out.b)))


if __name__ == '__main__':
    main()
