/*
 * Treats two metadata entries as equal when their contract names match exactly (ordinal,
 * case-sensitive). Two nulls are equal; one null and one non-null are not.
 */
using System;
using System.Collections.Generic;

namespace Sytazo.Storage
{
    /// <summary>
    /// 元数据比较 通过MetadataSaveInfo的合约名称进行比较
    /// </summary>
    internal class MetadataComparer : IEqualityComparer<MetadataSaveInfo>
    {
        public bool Equals(MetadataSaveInfo x, MetadataSaveInfo y)
        {
            if (x == null && y == null)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            return x.Name.Equals(y.Name);
        }

        public int GetHashCode(MetadataSaveInfo obj)
        {
            // Hashes the same Name that Equals compares, so equal entries always hash alike.
            return obj.Name.GetHashCode();
        }
    }
}
