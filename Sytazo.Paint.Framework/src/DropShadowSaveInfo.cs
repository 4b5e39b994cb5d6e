/*
 * Describes a drop shadow for storage under the contract name "DropShadow". It adds an offset
 * distance and an angle to the brush, opacity and blur radius it inherits from ShadowSaveInfo.
 */
using Sytazo.Storage;

namespace Sytazo.Paint.Framework
{
    [SaveInfoContract("DropShadow", Description = "投影")]
    public class DropShadowSaveInfo : ShadowSaveInfo
    {
        public DropShadowSaveInfo() : base()
        {

        }


        [SaveInfoMember("Offset", Description = "投影的偏移量")]
        public double Offset { set => _offset = value; get => _offset; }
        private double _offset;


        [SaveInfoMember("Angle", Description = "投影的角度")]
        public double Angle { set => _angle = value; get => _angle; }
        private double _angle;
    }
}
