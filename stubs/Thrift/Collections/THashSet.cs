// Stand-in for the Apache Thrift C# runtime (synchronous API): THashSet, the set type of Thrift set<T> fields.
using System.Collections.Generic;

namespace Thrift.Collections
{
    public class THashSet<T> : HashSet<T>
    {
        public THashSet() { }
        public THashSet(IEnumerable<T> items) : base(items) { }
    }
}
