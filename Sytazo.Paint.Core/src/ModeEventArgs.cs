namespace Sytazo.Paint
{
    /// <summary>
    /// 表示场景中使用的模式发生了变化的事件的参数。
    /// </summary>
    public class ModeEventArgs: ValueChangeEventArgs<Mode>
    {
        /// <summary>
        /// 使用旧模式和新模式创建事件参数。
        /// </summary>
        /// <param name="oldMode">旧模式。</param>
        /// <param name="newMode">新模式。</param>
        public ModeEventArgs(Mode oldMode, Mode newMode)
            : base(oldMode, newMode)
        {
        }
    }
}
