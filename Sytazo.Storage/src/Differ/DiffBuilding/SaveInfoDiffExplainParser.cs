/*
 * Flattens a tree of diff explanations into a map from change action to a dictionary of dotted
 * path to new value. Parse recurses to the leaves. Each leaf yields one entry keyed by its
 * BuildPath text, and each parent merges its children's maps while prefixing their keys with its
 * own path and a dot. For example, root "Order" over leaf "Items[Id=5]" with Update and value "x"
 * becomes {Update: {"Order.Items[Id=5]": "x"}}. Only leaf actions become keys; an interior node's
 * own Action is not used.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Storage.Differ.DiffBuilding
{
    /// <summary>
    ///     用于将 <see cref="Sytazo.Storage.Differ.DiffBuilding.SaveInfoDiffExplain" /> 对象转换为等效的字典结构的解析器。
    /// </summary>
    internal class SaveInfoDiffExplainParser
    {
        /// <summary>
        ///     构建一个 <see cref="Sytazo.Storage.Differ.DiffBuilding.SaveInfoDiffExplainParser" /> 的实例。
        /// </summary>
        /// <param name="explain"> 解析使用的 <see cref="Sytazo.Storage.Differ.DiffBuilding.SaveInfoDiffExplain" /> 结构数据。 </param>
        public SaveInfoDiffExplainParser(SaveInfoDiffExplain explain)
        {
            this.Explain = explain;
        }

        /// <summary>
        ///    获取解析器中所使用的解析结构。
        /// </summary>
        public SaveInfoDiffExplain Explain { get; }

        /// <summary>
        ///     解析 <see cref="Sytazo.Storage.Differ.DiffBuilding.SaveInfoDiffExplain" />，返回等效的字典结构数据。
        /// </summary>
        /// <returns> 一个字典对象，描述了变动前或另一个相等效的 <see cref="Sytazo.Storage.Differ.DiffBuilding.SaveInfoDiffExplain" />中描述的变动。 </returns>
        public IDictionary<DeltaAction, IDictionary<string, string>> Parse()
        {
            return this.Parse(this.Explain);
        }

        /// <summary>
        /// A leaf stores NewValue, so a Delete leaf, which only sets OldValue, maps to an empty
        /// string.
        /// </summary>
        private IDictionary<DeltaAction, IDictionary<string, string>> Parse(SaveInfoDiffExplain explain)
        {
            // 不存在深度格式，直接返回
            if (!explain.Children.Any())
            {
                var dic = new Dictionary<string, string>
                {
                    {explain.BuildPath(), explain.NewValue ?? ""}
                };

                return new Dictionary<DeltaAction, IDictionary<string, string>>
                {
                    {explain.Action, dic}
                };
            }

            // 存在深度项，递归找到所有最深的属性。
            var result = new Dictionary<DeltaAction, IDictionary<string, string>>();
            foreach (var child in explain.Children)
            {
                var sub = this.Parse(child);
                // Each child's entries are merged as soon as that child is parsed. If two leaves
                // produce the same path under the same action, the later child overwrites the
                // earlier one.
                this.Merge(result, sub, explain.BuildPath());
            }

            return result;
        }

        private void Merge(IDictionary<DeltaAction, IDictionary<string, string>> container,
            IDictionary<DeltaAction, IDictionary<string, string>> other, string parentPath)
        {
            foreach (var otherPair in other)
            {
                // Action buckets are created lazily, so the result holds only the actions that
                // some leaf actually produced.
                if (!container.TryGetValue(otherPair.Key, out var dic))
                {
                    dic = new Dictionary<string, string>();
                    container[otherPair.Key] = dic;
                }

                foreach (var actualPair in otherPair.Value)
                    dic[$"{parentPath}.{actualPair.Key}"] = actualPair.Value;
            }
        }
    }
}
