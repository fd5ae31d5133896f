/*
 * Treats IoItems as equal when their IoId matches: the same reference or two nulls are equal, and
 * one null is unequal. Null hashes to 0, so sets and Distinct collapse items that share an IoId.
 */
using System.Collections.Generic;
using Configuration.Generator.Shared.XmlModels.UiControls;

namespace Configuration.Generator.Shared.XmlModels.Comparers
{
    public class IoItemComparerById: IEqualityComparer<IoItem>
    {
        public bool Equals(IoItem x, IoItem y)
        {
            if (ReferenceEquals(x, y)) return true;

            if (x is null || y is null) return false;

            return x.IoId == y.IoId;
        }

        public int GetHashCode(IoItem obj)
        {
            if (obj is null) return 0;

            return obj.IoId.GetHashCode();
        }
    }
}
