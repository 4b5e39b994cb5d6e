namespace Sytazo.Paint.Ink.InkPredictors.DynamicRenderers
{
    /// <summary>
    /// 加入预测点笔迹生成器
    /// </summary>
    internal interface IPredictorInkStrokeTipBuilder
    {
        /// <summary>
        /// 是否是笔尖轮廓实实在在的点 (如果为true 则加入预测点时不会连接笔尖轮廓填充点 false 则连接填充点)
        /// </summary>
        bool IsUpPoint { get; set; }


        /// <summary>
        /// 启动加入预测点短笔迹生成
        /// </summary>
        /// <param name="stylusPointCollectionInfo">原始笔迹信息</param>
        void InitPredictorStart(
            Sytazo.Paint.Inks.DynamicRenderer.StylusPointCollectionInfo stylusPointCollectionInfo); //触屏笔迹信息
    }
}
