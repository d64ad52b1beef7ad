// Stand-in for the EA modelling host's object model, written for this project (not the vendor's code).
using System;
using System.Collections;
using System.Collections.Generic;

namespace EA
{
    /// <summary>An ordered list of model objects; the owner supplies the factory used by AddNew.</summary>
    public class Collection : IEnumerable
    {
        readonly List<object> items = new List<object>();
        readonly Func<string, string, object> create;

        internal Collection(Func<string, string, object> create) { this.create = create; }
        internal void Add(object o) { items.Add(o); }

        public short Count => (short)items.Count;
        public object GetByName(string name) => items.Find(o => NameOf(o) == name);
        public object AddNew(string name, string type) { var o = create(name, type); items.Add(o); return o; }
        public void Delete(short index) { items.RemoveAt(index); }
        public IEnumerator GetEnumerator() => items.GetEnumerator();

        static string NameOf(object o) =>
            o is Element e ? e.Name : o is Package p ? p.Name : o is TaggedValue t ? t.Name : null;
    }
}
