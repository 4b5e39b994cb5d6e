namespace Sytazo.Paint.Gestures
{
    /// <summary>
    /// A named gesture; see Frequency for how touch count decides when it fires.
    /// </summary>
    interface IGesture
    {
        /// <summary>
        /// 手势频率，如果Frequency>0, 则增加输入触点的数量才可触发这个手势
        /// Frequency==0, 则根据第一个触点被激活时CommandsMgr中的注册计数触发，获得暂时的标记数据
        /// </summary>
        int Frequency { get; set; }

        /// <summary>
        /// 手势名称
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// 此手势是否被触发，当执行Execute（）方法后设为true；
        /// 当所有触点全部离开输入设备后，通过Reset（）方法恢复为false。
        /// </summary>
        bool IsGestureTriggered { get; set; }
    }
}
