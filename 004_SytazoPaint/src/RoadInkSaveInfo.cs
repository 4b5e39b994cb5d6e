using System.Windows; 
using Sytazo.Paint.Inks; 
using Sytazo.Storage; 
using Sytazo.Storage.Standard; 

namespace Sytazo.Paint
{
    /// <summary> 
    ///     表示一组用笔尖构建并使用笔刷渲染的笔迹。 
    /// </summary> 
    [SaveInfoContract("RoadInk", Description = "图案笔")]
    public class RoadInkSaveInfo:ElementSaveInfo
    {
        /// <summary>
        ///     笔触轨迹。
        /// </summary>
        [SaveInfoMember("Points", IsRequired = true)]
        public StylusPointArray Points { get; set; }

        /// <summary>
        ///    笔迹风格。
        /// </summary>
        [SaveInfoMember("StrokeType", IsRequired = true, Description = "笔迹类型")]
        public InkType StrokeType { get; set; }       
    }
}
