// Stand-in for Realms.Schema.RealmSchema (Realm .NET SDK); not the real product.
using System;
using System.Collections.Generic;

namespace Realms.Schema
{
    public class RealmSchema
    {
        internal static readonly HashSet<Type> DefaultTypes = new HashSet<Type>();

        public static void AddDefaultTypes(IEnumerable<Type> types)
        {
            DefaultTypes.UnionWith(types);
        }
    }
}
