namespace Sytazo.Paint.Effects.Animations
{
    public enum AnimationOrientation
    {
        //方向
        //右进->左出
        RightToLeft,
        //左进->右出
        LeftToRight,
        //下进->上出
        BottomToTop,
        //上进->下出
        TopToBottom,
        //左上->右下
        LeftTopToRightBottom,
        //右上->左下
        RightTopToLeftBottom,
        //右下->左上
        RightBottomToLeftTop,
        //左下->右上
        LeftBottomToRightTop
    }
}
