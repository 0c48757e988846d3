#!/usr/bin/env python3
# Stand-in for SQL Server (a host program that cannot be had here): the monitoring databases ION_Data,
# ION_Network and ApplicationModules held in SQLite, with only the tables and columns the project's code
# uses, the project's statements run on them after the rewrites SQLite needs, and the stored procedures
# the project calls written here from what their callers pass and read back. tds.py speaks the protocol.
"""Usage:
  sqlserver.py [--port PORT] [--data DIR] [SEED.sql]   serve on 127.0.0.1,PORT (1433 if not given); a seed
                                                      file makes the databases anew and fills them
  sqlserver.py [--data DIR] --dump [TABLE]             print what the tables (or one table) hold
SEED.sql: SQL statements, each database's after a line 'USE <database>'. DIR defaults to ./sqlserver-data."""
import argparse
import os
import re
import sqlite3
import threading

import tds

SCHEMAS = {
    'ION_Data': '''
        CREATE TABLE Namespace (ID SMALLINT PRIMARY KEY, Name NVARCHAR COLLATE NOCASE, Description NVARCHAR);
        CREATE TABLE SourceType (ID SMALLINT PRIMARY KEY, Name NVARCHAR COLLATE NOCASE);
        CREATE TABLE TimeZone (ID SMALLINT PRIMARY KEY, DisplayName NVARCHAR COLLATE NOCASE, Bias SMALLINT,
            DaylightBias SMALLINT);
        CREATE TABLE Source (ID INT PRIMARY KEY, Name NVARCHAR COLLATE NOCASE, NamespaceID SMALLINT,
            SourceTypeID SMALLINT, TimeZoneID SMALLINT, Description NVARCHAR, DisplayName NVARCHAR COLLATE NOCASE);
        CREATE TABLE Quantity (ID SMALLINT PRIMARY KEY, Name NVARCHAR COLLATE NOCASE);
        CREATE TABLE DataLogStamp (ID INT PRIMARY KEY, SourceID INT, TimestampUTC DATETIME,
            TimestampSourceLT DATETIME, FractionOfASecond REAL);
        CREATE TABLE DataLog (DataLogStampID INT, QuantityID SMALLINT, Value FLOAT);
        CREATE TABLE DataLog2 (SourceID INT, QuantityID SMALLINT, TimestampUTC DATETIME, Value FLOAT);
        CREATE TABLE Recorder (ID INT PRIMARY KEY, SourceID INT, Name NVARCHAR COLLATE NOCASE, Label NVARCHAR);
        CREATE TABLE Channel (ID INT PRIMARY KEY, RecorderID INT, Name NVARCHAR COLLATE NOCASE, Label NVARCHAR,
            QuantityID SMALLINT, InputDeviceID INT, IsCurrentConfiguration BIT);
        CREATE TABLE DefaultLabelQuantity (QuantityID SMALLINT, Label NVARCHAR);''',
    'ION_Network': '''
        CREATE TABLE SRC_Namespace (NamespaceID SMALLINT PRIMARY KEY, Name NVARCHAR COLLATE NOCASE,
            Description NVARCHAR);
        CREATE TABLE SRC_Source (SourceID INT PRIMARY KEY, Name NVARCHAR COLLATE NOCASE,
            DisplayName NVARCHAR COLLATE NOCASE, NamespaceID SMALLINT, TimeZoneID SMALLINT, Active BIT);
        CREATE TABLE SRC_TimeZone (TimeZoneID SMALLINT PRIMARY KEY, DisplayName NVARCHAR COLLATE NOCASE);
        CREATE TABLE MM_MeasurementMap (ID SMALLINT PRIMARY KEY, FullName NVARCHAR, StandardName NVARCHAR);
        CREATE TABLE TS_Triples (Model NVARCHAR, SubjectNamespace NVARCHAR, Subject NVARCHAR,
            PredicateNamespace NVARCHAR, Predicate NVARCHAR, ObjectNamespace NVARCHAR, Object NVARCHAR);''',
    'ApplicationModules': '''
        CREATE TABLE DataSourceTopic (DataSourceId INT, TopicId BIGINT, DataSourceRepresentation NVARCHAR,
            UnitId INT, Description NVARCHAR, Active BIT);''',
}

sqlite3.register_converter('SMALLINT', lambda raw: tds.Small(int(raw)))
sqlite3.register_converter('BIGINT', lambda raw: tds.Big(int(raw)))
sqlite3.register_converter('REAL', lambda raw: tds.Real(float(raw)))
sqlite3.register_converter('BIT', lambda raw: tds.Bit(int(raw)))
sqlite3.register_converter('DATETIME', lambda raw: tds.parse_datetime(raw.decode()))

# T-SQL that SQLite reads otherwise: N'...' literals, TOP n, schema-qualified table names.
TSQL = re.compile(r"(?<!\w)N('(?:[^']|'')*')|('(?:[^']|'')*')|\bTOP\s+(\d+)\s+|\b(FROM|JOIN)(\s+)\[?\w+\]?\.(?=\[?\w)",
                  re.IGNORECASE)


def rewrite(sql):
    limit = []

    def replace(m):
        if m.group(3):
            limit.append(m.group(3))
            return ''
        return m.group(1) or m.group(2) or m.group(4) + m.group(5)

    sql = TSQL.sub(replace, sql).rstrip().rstrip(';')
    return sql + ('\nLIMIT ' + limit[0] if limit else '')


def insert_row(db, table, **values):
    db.execute('INSERT INTO %s (%s) VALUES (%s)' % (table, ', '.join(values), ', '.join('?' * len(values))),
               list(values.values()))


def add(db, table, p, column='ID', **values):
    """Inserts a row under the next ID and hands that ID back in the @ID output parameter."""
    p['id'] = db.execute('SELECT COALESCE(MAX(%s), 0) + 1 FROM %s' % (column, table)).fetchone()[0]
    insert_row(db, table, **{column: p['id']}, **values)


def items(p, name):
    return p[name].split(p['delimiterchar']) if p[name] else []


def stamp_id(db, source_id, timestamp, fraction):
    row = db.execute('SELECT ID FROM DataLogStamp WHERE SourceID = ? AND TimestampUTC = ? AND FractionOfASecond = ?',
                     (source_id, timestamp, fraction)).fetchone()
    if row:
        return row[0]
    p = {}
    add(db, 'DataLogStamp', p, SourceID=source_id, TimestampUTC=timestamp, FractionOfASecond=fraction)
    return p['id']


def insert_data_log_bulk(db, p):
    for timestamp, fraction, value in zip(items(p, 'timestamputcs'), items(p, 'fractionofaseconds'), items(p, 'values')):
        stamp = stamp_id(db, p['sourceid'], tds.format_datetime(tds.parse_datetime(timestamp)), float(fraction))
        insert_row(db, 'DataLog', DataLogStampID=stamp, QuantityID=p['quantityid'], Value=float(value) if value else None)


def overwrite_data_log2_bulk(db, p):
    for timestamp, value in zip(items(p, 'timestamputcs'), items(p, 'values')):
        timestamp = tds.format_datetime(tds.parse_datetime(timestamp))
        db.execute('DELETE FROM DataLog2 WHERE SourceID = ? AND QuantityID = ? AND TimestampUTC = ?',
                   (p['sourceid'], p['quantityid'], timestamp))
        insert_row(db, 'DataLog2', SourceID=p['sourceid'], QuantityID=p['quantityid'], TimestampUTC=timestamp,
                   Value=float(value) if value else None)


def insert_channels_bulk(db, p):
    for recorder, name, label, quantity, device, current in zip(*(items(p, k) for k in (
            'recorderids', 'names', 'labels', 'quantityids', 'inputdeviceids', 'iscurrentconfigurations'))):
        add(db, 'Channel', {}, RecorderID=int(recorder), Name=name, Label=label, QuantityID=int(quantity),
            InputDeviceID=int(device), IsCurrentConfiguration=int(current))


PROCEDURES = {
    'ion_data': {
        'insertdatalogstamp': lambda db, p: add(
            db, 'DataLogStamp', p, SourceID=p['sourceid'], TimestampUTC=tds.format_datetime(p['timestamputc']),
            TimestampSourceLT=tds.format_datetime(p['timestampsourcelt']), FractionOfASecond=p['fractionofasecond']),
        'insertdatalog': lambda db, p: insert_row(
            db, 'DataLog', DataLogStampID=p['datalogstampid'], QuantityID=p['quantityid'], Value=p['value']),
        'insertdatalogbulk': insert_data_log_bulk,
        'overwritedatalog2bulk': overwrite_data_log2_bulk,
        'insertdatalog2bulktable': lambda db, p: [insert_row(
            db, 'DataLog2', SourceID=source, QuantityID=quantity, TimestampUTC=tds.format_datetime(timestamp),
            Value=value) for source, quantity, timestamp, value in p['sourcequantitydata']],
        'insertquantity': lambda db, p: add(db, 'Quantity', p, Name=p['name']),
        'insertsource': lambda db, p: add(
            db, 'Source', p, Name=p['name'], NamespaceID=p['namespaceid'], SourceTypeID=p['sourcetypeid'],
            TimeZoneID=p['timezoneid'], Description=p['description'], DisplayName=p.get('displayname')),
        'insertsourcetype': lambda db, p: add(db, 'SourceType', p, Name=p['name']),
        'insertnamespace': lambda db, p: add(db, 'Namespace', p, Name=p['name'], Description=p['description']),
        'inserttimezone': lambda db, p: add(
            db, 'TimeZone', p, DisplayName=p['displayname'], Bias=p['bias'], DaylightBias=p['daylightbias']),
        'insertrecorder': lambda db, p: add(db, 'Recorder', p, SourceID=p['sourceid'], Name=p['name'], Label=p['label']),
        'insertchannel': lambda db, p: add(
            db, 'Channel', p, RecorderID=p['recorderid'], Name=p['name'], Label=p['label'],
            QuantityID=p['quantityid'], IsCurrentConfiguration=1),
        'insertchannelsbulk': insert_channels_bulk,
    },
    'ion_network': {
        'spsrc_namespace_add': lambda db, p: add(
            db, 'SRC_Namespace', p, 'NamespaceID', Name=p['aname'], Description=p['adescription']),
        'spsrc_source_add': lambda db, p: add(
            db, 'SRC_Source', p, 'SourceID', Name=p['aname'], DisplayName=p['aname'], NamespaceID=p['anamespaceid'],
            TimeZoneID=p['atimezoneid'], Active=0),
        'spmm_addmapentry': lambda db, p: add(
            db, 'MM_MeasurementMap', p, FullName=p['fullname'], StandardName=p['standardname']),
        'spts_triples_create': lambda db, p: insert_row(
            db, 'TS_Triples', Model=p['model'], SubjectNamespace=p['subject_namespace'], Subject=p['subject'],
            PredicateNamespace=p['predicate_namespace'], Predicate=p['predicate'],
            ObjectNamespace=p['object_namespace'], Object=p['object']),
    },
}


class Databases:
    """The three databases, one SQLite file each in the data folder; one statement runs at a time."""

    def __init__(self, folder, seed=None):
        self.lock = threading.Lock()
        self.connections = {}
        os.makedirs(folder, exist_ok=True)
        for name, schema in SCHEMAS.items():
            path = os.path.join(folder, name + '.sqlite')
            if seed and os.path.exists(path):
                os.remove(path)
            is_new = not os.path.exists(path)
            db = sqlite3.connect(path, detect_types=sqlite3.PARSE_DECLTYPES, check_same_thread=False,
                                 isolation_level=None)
            if is_new:
                db.executescript(schema)
            self.connections[name.lower()] = db
        if seed:
            with open(seed, encoding='utf-8-sig') as f:
                sections = re.split(r'^\s*USE\s+\[?(\w+)\]?\s*;?\s*$', f.read(), flags=re.IGNORECASE | re.MULTILINE)
            for name, script in zip(sections[1::2], sections[2::2]):
                self.database(name).executescript(rewrite(script))

    def database(self, name):
        if name.lower() not in self.connections:
            raise tds.SqlError('Cannot open database "%s" requested by the login.' % name, 4060)
        return self.connections[name.lower()]

    def run_batch(self, database, sql):
        cursor = self.database(database).execute(rewrite(sql))
        if cursor.description is None:
            return None, None, cursor.rowcount
        return [d[0] for d in cursor.description], cursor.fetchall(), None

    def run_procedure(self, database, name, params):
        procedure = PROCEDURES.get(database.lower(), {}).get(name.lower())
        if procedure is None:
            raise tds.SqlError("Could not find stored procedure '%s'." % name, 2812)
        procedure(self.database(database), params)

    def dump(self, table):
        for name, db in self.connections.items():
            for (t,) in db.execute("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name"):
                if table and t.lower() != table.lower():
                    continue
                cursor = db.execute('SELECT * FROM %s' % t)
                print('== %s.%s' % (name, t))
                print('\t'.join(d[0] for d in cursor.description))
                for row in cursor:
                    print('\t'.join('NULL' if v is None else str(v) for v in row))


def main():
    parser = argparse.ArgumentParser(description=__doc__, formatter_class=argparse.RawDescriptionHelpFormatter)
    parser.add_argument('seed', nargs='?')
    parser.add_argument('--port', type=int, default=1433)
    parser.add_argument('--data', default='sqlserver-data')
    parser.add_argument('--dump', nargs='?', const='', metavar='TABLE')
    args = parser.parse_args()
    databases = Databases(args.data, args.seed)
    if args.dump is not None:
        databases.dump(args.dump)
    else:
        tds.serve(databases, args.port)


if __name__ == '__main__':
    main()
