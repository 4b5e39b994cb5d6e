using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 自定义图形阴影绘制上下文
    /// </summary>
    public readonly struct CustomShadowContext
    {
        private readonly ShadowInfo _shadowInfo;
        private readonly ElementEffect _effect;
        private readonly double _rotation;
        private readonly double _thickness;
        private readonly double _opacity;

        /// <summary>
        /// 获取阴影信息
        /// </summary>
        public ShadowInfo ShadowInfo => _shadowInfo;

        /// <summary>
        /// 获取效果类型
        /// </summary>
        public ElementEffect Effect => _effect;

        /// <summary>
        /// 获取旋转角度
        /// </summary>
        public double Rotation => _rotation;

        /// <summary>
        /// 获取厚度
        /// </summary>
        public double Thickness => _thickness;

        /// <summary>
        /// 获取不透明度
        /// </summary>
        public double Opacity => _opacity;

        /// <summary>
        /// 构造绘制上下文
        /// </summary>
        /// <param name="shadowInfo">阴影信息</param>
        /// <param name="effect">效果</param>
        /// <param name="rotation">旋转</param>
        /// <param name="thickness">厚度</param>
        /// <param name="opacity">不透明度</param>
        internal CustomShadowContext(ShadowInfo shadowInfo, ElementEffect effect, double rotation, double thickness = 0, double opacity = 1)
        {
            _shadowInfo = shadowInfo;
            _effect = effect;
            _rotation = rotation;
            _thickness = thickness;
            _opacity = opacity;
        }
    }
}
