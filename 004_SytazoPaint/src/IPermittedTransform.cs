namespace Sytazo.Paint
{
    /// <summary>
    /// 指示图形具备变换权限
    /// </summary>
    public interface IPermittedTransform
    {
        /// <summary>
        /// 获取图形操作权限
        /// </summary>
        PermittedTransforms PermittedTransform { get; }
    }
}
