// Stand-in for the Apache Thrift C# runtime (synchronous API): THashSet, the set type of Thrift set<T> fields
// (its namespace is imported by the generated files).
using System.Collections.Generic;

namespace Thrift.Collections
{
    public class THashSet<T> : HashSet<T>
    {
    }
}
