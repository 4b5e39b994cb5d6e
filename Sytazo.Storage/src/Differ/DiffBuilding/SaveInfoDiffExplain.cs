using System.Collections.Generic;

namespace Sytazo.Storage.Differ.DiffBuilding
{
    /// <summary>
    ///     数据对比信息的生成时使用的类型。
    /// </summary>
    internal class SaveInfoDiffExplain
    {
        /// <summary>
        ///     构造一个 <see cref="SaveInfoDiffExplain" /> 的实例。
        /// </summary>
        /// <param name="propertyName"> 当前数据所描述的属性的名称。 </param>
        /// <param name="action"> 当前数据的变动类型。 </param>
        public SaveInfoDiffExplain(string propertyName, DeltaAction action)
        {
            // PropertyName and Action are fixed at construction; old/new values and the select key
            // are filled in afterwards by the builder, so any of them may still be null.
            this.PropertyName = propertyName;
            this.Action = action;

            // Children always starts as an empty list, so callers can call Any() or Add() on it
            // without a null check.
            this.Children = new List<SaveInfoDiffExplain>();
        }

        /// <summary>
        ///     获取或设置当前对比信息对应的属性的名称。
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        ///     获取或设置当前对比信息产生的动作类型。
        /// </summary>
        public DeltaAction Action { get; set; }

        /// <summary>
        ///     获取或设置变动前的属性值。
        /// </summary>
        public string OldValue { get; set; }

        /// <summary>
        ///     获取或设置变动后的属性值。
        /// </summary>
        public string NewValue { get; set; }

        /// <summary>
        ///     获取或设置用以查询当前实体的属性的名称。
        /// </summary>
        public string SelectPropertyName { get; set; }

        /// <summary>
        ///     获取或设置用以查询当前实体的属性的值。
        /// </summary>
        public string SelectPropertyValue { get; set; }

        /// <summary>
        ///     获取或设置当前对比信息下所有的属性的变动信息。
        /// </summary>
        public IList<SaveInfoDiffExplain> Children { get; set; }

        /// <summary>
        ///     获取或设置一个值，该值表示当前对比信息是否是数组数据。
        /// </summary>
        public bool IsArrayDiff { get; set; }

        /// <summary>
        ///     向当前结构添加新的属性信息。
        /// </summary>
        /// <param name="explain"> 需要添加的属性信息。 </param>
        public void AddExplain(SaveInfoDiffExplain explain)
        {
            // A null child means "no change" from the builder; dropping it here lets callers pass
            // BuildDiff results straight in.
            if (explain == null)
                return;

            this.Children.Add(explain);
        }

        /// <summary>
        ///     构建唯一定位当前属性所属数据的定位路径。
        /// </summary>
        /// <returns> 一个字符串，描述了唯一定位当前属性所属数据的定位路径。 </returns>
        public string BuildPath()
        {
            // A keyed array item renders as Name[KeyName=KeyValue], e.g. "Items[Id=7]"; without a
            // key name it is just the property name.
            if (string.IsNullOrWhiteSpace(this.SelectPropertyName))
                return this.PropertyName;

            // If the key name is set but its value is blank, the form "Name[KeyName]" is produced
            // without "=".
            return string.IsNullOrWhiteSpace(this.SelectPropertyValue)
                ? this.PropertyName + $"[{this.SelectPropertyName}]"
                : this.PropertyName + $"[{this.SelectPropertyName}={this.SelectPropertyValue}]";
        }
    }
}
