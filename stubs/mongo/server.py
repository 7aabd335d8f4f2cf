#!/usr/bin/python3
"""A stand-in for a MongoDB server, for development and tests only: no MongoDB server is to be had
here. It speaks the MongoDB wire protocol (Debian's python3-mockupdb) and keeps the data in memory
(Debian's python3-mongomock: storage, queries, updates, aggregation); nothing is written to disk.

    /usr/bin/python3 server.py [PORT] [DB=SEED_FOLDER ...]

PORT defaults to 27017 (bound to 127.0.0.1). Each SEED_FOLDER holds one file per collection,
Collection.json, an extended-JSON array of documents, loaded into database DB at start the way
mongoimport --jsonArray would load it."""
import datetime, os, sys, threading, traceback
import bson
from bson import json_util
import mockupdb, mongomock
from mongomock import aggregate as agg, filtering, helpers

# --- small mongomock patches for the pipelines the C# driver's LINQ3 provider writes ---
cmp = filtering.BsonComparable


def _as_list(v):
    return v if isinstance(v, list) else [] if v is None else [v]


def _extreme(f):
    return lambda values: f((v for v in values if v is not None), key=cmp, default=None)


G = agg._GROUPING_OPERATOR_MAP
G['$max'], G['$min'] = _extreme(max), _extreme(min)  # also over documents


def _sort_array(p, v):
    arr, by = list(p.parse(v['input']) or []), v['sortBy']
    if not isinstance(by, dict):
        return sorted(arr, key=cmp, reverse=by < 0)
    for k, d in reversed(list(by.items())):
        arr = sorted(arr, key=lambda x: filtering.resolve_sort_key(k, x), reverse=d < 0)
    return arr


def _index_of(p, v):
    s, sub = p.parse(v[0]), p.parse(v[1])
    if s is None:
        return None
    return s.find(sub, *[p.parse(x) for x in v[2:]])


EXTRA = {
    '$strLenCP': lambda p, v: len(p.parse(v[0] if isinstance(v, list) else v)),
    '$indexOfCP': _index_of,
    '$substrCP': lambda p, v: (p.parse(v[0]) or '')[p.parse(v[1]):p.parse(v[1]) + p.parse(v[2])],
    '$getField': lambda p, v: (p.parse(v.get('input', '$$CURRENT')) if isinstance(v, dict) else
                               p.parse('$$CURRENT') or {})[p.parse(v['field']) if isinstance(v, dict) else v],
    '$anyElementTrue': lambda p, v: any(helpers.mongodb_to_bool(x) for x in p.parse(v[0]) or []),
    '$sortArray': _sort_array,
}
for _op in ('$max', '$min', '$sum', '$avg', '$first', '$last'):
    EXTRA[_op] = lambda p, v, op=_op: G[op](_as_list(p._parse_or_nothing(v)) if isinstance(v, (str, dict))
                                            else list(p.parse_many(v)))
_parse = agg._Parser.parse


def _parse_extra(self, e):
    if isinstance(e, dict) and len(e) == 1:
        k, v = next(iter(e.items()))
        if k in EXTRA:
            return EXTRA[k](self, v)
    return _parse(self, e)


agg._Parser.parse = _parse_extra
_group, _project = agg._handle_group_stage, agg._handle_project_stage
# $group puts _id first and gives nothing for no input.
agg._PIPELINE_HANDLERS['$group'] = lambda c, d, o: [dict(_id=x.pop('_id'), **x) for x in _group(c, d, o)] if c else []
# A literal null (or other falsy literal) in $project is a computed field, not an exclusion.
agg._PIPELINE_HANDLERS['$project'] = lambda c, d, o: _project(c, d, {
    k: {'$literal': v} if not v and v not in (0, False) else v for k, v in o.items()})


def _elem_match(doc_val, query):  # {$elemMatch: {$not: ...}} on scalars matches values, not documents
    if not isinstance(doc_val, list) or not isinstance(query, dict):
        return False
    on_value = any(k.startswith('$') and k not in ('$and', '$or', '$nor', '$expr') for k in query)
    return any(filtering.filter_applies({'v': query}, {'v': x}) if on_value else
               isinstance(x, dict) and filtering.filter_applies(query, x) for x in doc_val)


F = filtering._filterer_inst
F._operator_map['$elemMatch'], _not = _elem_match, F._not_op
F._not_op = lambda d, k, s: _not(d, k, filtering._combine_regex_options(s) if isinstance(s, dict) and '$options' in s else s)

H = agg._PIPELINE_HANDLERS
H['$replaceWith'] = lambda c, d, o: H['$replaceRoot'](c, d, {'newRoot': o})
H['$unset'] = lambda c, d, o: _project(c, d, {k: 0 for k in _as_list(o)})

# --- the server ---
client = mongomock.MongoClient()
cursors, next_cursor = {}, [1]
lock = threading.Lock()


def cursor_reply(db, coll, docs, batch_size, key='firstBatch'):
    n = batch_size or (101 if key == 'firstBatch' else len(docs))
    cid = 0
    if len(docs) > n:
        cid = next_cursor[0] = next_cursor[0] + 1
        cursors[cid] = (db, coll, docs[n:])
    return {'cursor': {key: docs[:n], 'id': bson.int64.Int64(cid), 'ns': '%s.%s' % (db, coll)}}


def write_error(i, e):
    return {'index': i, 'code': getattr(e, 'code', None) or 2, 'errmsg': str(e)}


def hello(_cmd, _db):
    return {'ismaster': True, 'isWritablePrimary': True, 'helloOk': True, 'maxBsonObjectSize': 16777216,
            'maxMessageSizeBytes': 48000000, 'maxWriteBatchSize': 100000, 'localTime': datetime.datetime.utcnow(),
            'logicalSessionTimeoutMinutes': 30, 'connectionId': 1, 'minWireVersion': 0, 'maxWireVersion': 17,
            'readOnly': False}


def insert(cmd, db):
    coll, errors, n = db[cmd['insert']], [], 0
    for i, d in enumerate(cmd.get('documents', [])):
        try:
            coll.insert_one(d)
            n += 1
        except Exception as e:
            errors.append(write_error(i, e))
            if cmd.get('ordered', True):
                break
    return dict({'n': n}, **({'writeErrors': errors} if errors else {}))


def find(cmd, db):
    coll, limit = cmd['find'], cmd.get('limit', 0)
    docs = list(db[coll].find(cmd.get('filter', {}), cmd.get('projection') or None, skip=cmd.get('skip', 0),
                              limit=abs(limit), sort=list(cmd['sort'].items()) if cmd.get('sort') else None))
    single = cmd.get('singleBatch') or limit < 0
    return cursor_reply(db.name, coll, docs, len(docs) if single else cmd.get('batchSize'))


def aggregate(cmd, db):
    coll = cmd['aggregate']
    docs = list(db[coll].aggregate(cmd['pipeline'])) if isinstance(coll, str) else []
    return cursor_reply(db.name, coll, docs, cmd.get('cursor', {}).get('batchSize'))


def get_more(cmd, db):
    dbn, coll, docs = cursors.pop(cmd['getMore'], (db.name, cmd['collection'], []))
    return cursor_reply(dbn, coll, docs, cmd.get('batchSize'), 'nextBatch')


def update(cmd, db):
    coll, errors, n, modified, upserted = db[cmd['update']], [], 0, 0, []
    for i, u in enumerate(cmd.get('updates', [])):
        try:
            if u.get('upsert') and isinstance(u['u'], dict) and u['u'].get('_id', 0) is None:
                del u['u']['_id']  # a replacement with a null id gets a new one
            r = coll._update(u.get('q', {}), u['u'], upsert=u.get('upsert', False), multi=u.get('multi', False))
            n, modified = n + r['n'], modified + r['nModified']
            if r.get('upserted') is not None:
                upserted.append({'index': i, '_id': r['upserted']})
        except Exception as e:
            errors.append(write_error(i, e))
            if cmd.get('ordered', True):
                break
    r = {'n': n, 'nModified': modified}
    r.update({'upserted': upserted} if upserted else {}, **({'writeErrors': errors} if errors else {}))
    return r


def find_and_modify(cmd, db):
    coll, proj = db[cmd['findAndModify']], cmd.get('fields') or None
    old = coll.find_one(cmd.get('query', {}), sort=list(cmd['sort'].items()) if cmd.get('sort') else None)
    last, value = {'n': int(bool(old))}, old
    if cmd.get('remove'):
        if old:
            coll.delete_one({'_id': old['_id']})
    elif old or cmd.get('upsert'):
        r = coll._update({'_id': old['_id']} if old else cmd.get('query', {}), cmd['update'], upsert=not old)
        last.update({'n': 1, 'updatedExisting': bool(old)}, **({} if old else {'upserted': r['upserted']}))
        if cmd.get('new'):
            value = coll.find_one({'_id': old['_id'] if old else r['upserted']})
    return {'lastErrorObject': last, 'value': value and coll._copy_only_fields(value, proj, dict)}


def delete(cmd, db):
    coll, n = db[cmd['delete']], 0
    for d in cmd.get('deletes', []):
        n += (coll.delete_one if d.get('limit') else coll.delete_many)(d.get('q', {})).deleted_count
    return {'n': n}


def create_indexes(cmd, db):
    coll = db[cmd['createIndexes']]
    for ix in cmd.get('indexes', []):
        try:
            coll.create_index(list(ix['key'].items()), **{k: v for k, v in ix.items() if k in ('name', 'unique', 'sparse')})
        except Exception:
            traceback.print_exc()
    return {'numIndexesAfter': len(coll.index_information())}


def list_indexes(cmd, db):
    docs = [{'v': 2, 'key': dict(i['key']), 'name': n} for n, i in db[cmd['listIndexes']].index_information().items()]
    return cursor_reply(db.name, cmd['listIndexes'], docs, None)


def list_collections(cmd, db):
    docs = [{'name': n, 'type': 'collection', 'options': {}, 'info': {'readOnly': False}}
            for n in db.list_collection_names(filter=cmd.get('filter') or None)]
    return cursor_reply(db.name, '$cmd.listCollections', docs, None)


def create(cmd, db):
    if cmd['create'] in db.list_collection_names():
        return {'ok': 0, 'code': 48, 'codeName': 'NamespaceExists', 'errmsg': 'Collection already exists.'}
    db.create_collection(cmd['create'])
    return {}


COMMANDS = {
    'ismaster': hello, 'isMaster': hello, 'hello': hello, 'insert': insert, 'find': find, 'aggregate': aggregate,
    'getMore': get_more, 'update': update, 'findAndModify': find_and_modify, 'delete': delete,
    'createIndexes': create_indexes, 'listIndexes': list_indexes, 'listCollections': list_collections, 'create': create,
    'buildInfo': lambda c, d: {'version': '6.0.0', 'versionArray': [6, 0, 0, 0]},
    'killCursors': lambda c, d: {'cursorsKilled': [cursors.pop(i, None) and i for i in c.get('cursors', [])]},
    'count': lambda c, d: {'n': d[c['count']].count_documents(c.get('query') or {}, **{
        k: c[k] for k in ('skip', 'limit') if c.get(k)})},
    'distinct': lambda c, d: {'values': d[c['distinct']].distinct(c['key'], c.get('query') or None)},
    'drop': lambda c, d: d.drop_collection(c['drop']),
    'dropIndexes': lambda c, d: (d[c['dropIndexes']].drop_indexes() if c.get('index') == '*'
                                 else d[c['dropIndexes']].drop_index(c['index'])),
    'dropDatabase': lambda c, d: client.drop_database(d.name),
    'listDatabases': lambda c, d: {'databases': [{'name': n, 'sizeOnDisk': 0, 'empty': False}
                                                 for n in client.list_database_names()]},
}


def handle(request):
    cmd = request.doc
    if os.environ.get('MONGO_STUB_VERBOSE'):
        print(request.command_name, dict(cmd), flush=True)
    with lock:
        try:
            f = COMMANDS.get(request.command_name, lambda c, d: {})
            reply = f(cmd, client[request.namespace or 'admin']) or {}
        except Exception as e:
            traceback.print_exc()
            reply = {'ok': 0, 'errmsg': str(e), 'code': getattr(e, 'code', None) or 2}
    if not (isinstance(request, mockupdb.OpMsg) and request.flags & 2):  # moreToCome: no answer
        request.replies(reply)
    return True


def load_seed(dbname, folder):
    for f in sorted(os.listdir(folder)):
        if f.endswith('.json'):
            with open(os.path.join(folder, f), encoding='utf-8') as fh:
                docs = json_util.loads(fh.read())
            client[dbname][f[:-5]].insert_many(docs if isinstance(docs, list) else [docs])


if __name__ == '__main__':
    args = sys.argv[1:]
    port = int(args.pop(0)) if args and args[0].isdigit() else 27017
    for a in args:
        load_seed(*a.split('=', 1))
    server = mockupdb.MockupDB(port=port, request_timeout=10 ** 6)
    server._address = ('127.0.0.1', port)
    server.autoresponds(handle)
    server.run()
    print('mongo stand-in listening on 127.0.0.1:%d' % port, flush=True)
    threading.Event().wait()
