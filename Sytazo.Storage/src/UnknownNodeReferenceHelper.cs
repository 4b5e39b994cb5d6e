using System;
using System.Collections.Generic;
using Sytazo.Storage.Log;

#nullable enable


namespace Sytazo.Storage
{
    internal class UnknownNodeReferenceHelper
    {
        /// <summary>
        /// 记录图元中未知节点的引用
        /// </summary>
        public static void RecordReference(IReferenceManager referenceManager, StorableNode node)
        {
            // A null manager means there is nothing to record, so the walk is skipped.
            if (referenceManager == null)
            {
                return;
            }

            foreach (var referenceId in GetReferenceId(node))
            {
                try
                {
                    // Each id is added on its own, so one missing reference does not stop the
                    // rest.
                    referenceManager.AddReference(referenceId);
                }
                catch (ReferenceMissingException e)
                {
                    StorageStaticLoggerFactory.Logger?.Warning("未知节点中的引用未找到", e);
                }
            }
        }

        private static IList<string> GetReferenceId(StorableNode node)
        {
            var referenceIdList = new List<string>();

            //这是引用对象，建立引用
            if (!string.IsNullOrWhiteSpace(node.StringValue) && node.StringValue.StartsWith("id://"))
            {
                var referenceId = new Standard.IdUri(node.StringValue);
                referenceIdList.Add(referenceId.Value);
            }

            foreach (var childrenNode in node.Children)
            {
                var result = GetReferenceId(childrenNode);
                referenceIdList.AddRange(result);
            }

            return referenceIdList;
        }
    }
}
