/*
 * Base for objects that raise PropertyChanged and forward change events from child objects held in
 * their properties. SetValue swaps a child: it unhooks the old child's event, stores the new
 * value, and hooks the new child's event to this object's forwarding handler. It then raises a
 * change for the property's name. Forwarded events keep the child as sender and carry the child's
 * own arguments.
 */
namespace Sytazo.Paint.Table.Utils
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// 属性通知类
    /// </summary>
    public abstract class NotifyBase : INotifyPropertyChanged
    {
        /// <summary>
        /// 属性变更事件
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// 通知属性变化
        /// </summary>
        /// <param name="propertyName">属性名</param>
        protected void RaisePropertyChanged([CallerMemberName] string? propertyName = "")
        {
            // When the name is omitted, CallerMemberName fills it with the calling member's name.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 通知属性变化
        /// </summary>
        /// <param name="sender">发送方</param>
        /// <param name="args">参数</param>
        protected void RaisePropertyChanged(object? sender, PropertyChangedEventArgs args)
        {
            // This overload is the handler hooked onto child objects, so a child's event reaches
            // this object's listeners unchanged.
            this.PropertyChanged?.Invoke(sender, args);
        }

        /// <summary>
        /// 设置值
        /// </summary>
        /// <typeparam name="T">值类型</typeparam>
        protected void SetValue<T>(ref T property, T value, [CallerMemberName] string? propertyName = "") where T : INotifyPropertyChanged
        {
            // 如果值未发生改变则不需要重新设置
            if (ReferenceEquals(property, value))
            {
                // Same reference: nothing is unhooked, hooked or raised.
                return;
            }

            // 移除旧事件
            if (property != null)
            {
                // Unhooking the outgoing child stops its later changes from being forwarded after
                // it is replaced.
                property.PropertyChanged -= this.RaisePropertyChanged;
            }

            // 新值==旧值的引用
            property = value;

            // Assigning null only unhooks the old child and raises the change.
            if (property != null)
            {
                // 先移除掉防止重复设置
                property.PropertyChanged -= this.RaisePropertyChanged;

                // 新事件
                property.PropertyChanged += this.RaisePropertyChanged;
            }

            // 通知属性变更
            this.RaisePropertyChanged(propertyName);
        }
    }
}
