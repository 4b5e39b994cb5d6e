/*
 * Stores a soft-edge effect under the contract name "SoftEdge"; its only member is the radius over
 * which the edges are blurred.
 */
using Sytazo.Storage;

namespace Sytazo.Paint.Framework
{
    [SaveInfoContract("SoftEdge", Description = "柔化边缘")]
    public class SoftEdgeSaveInfo : EffectSaveInfo
    {
        public SoftEdgeSaveInfo() : base()
        {

        }


        [SaveInfoMember("Radius", Description = "指定模糊要应用于边缘的半径")]
        public double Radius { set => _radius = value; get => _radius; }
        private double _radius;
    }
}
