// Stands in for SLua's LuaTable: a read-only view of a MoonSharp table, enumerated as TablePair {key, value}.
using System.Collections;
using System.Collections.Generic;
using MoonSharp.Interpreter;

namespace SLua
{
    public class LuaTable : IEnumerable<LuaTable.TablePair>
    {
        public struct TablePair
        {
            public object key;
            public object value;
        }

        internal readonly Table table;

        internal LuaTable(Table table) { this.table = table; }

        public object this[string key] { get { return LuaState.ToObject(table.Get(key)); } }

        public object this[int key] { get { return LuaState.ToObject(table.Get(key)); } }

        public IEnumerator<TablePair> GetEnumerator()
        {
            foreach (var p in table.Pairs)
            {
                yield return new TablePair { key = LuaState.ToObject(p.Key), value = LuaState.ToObject(p.Value) };
            }
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
