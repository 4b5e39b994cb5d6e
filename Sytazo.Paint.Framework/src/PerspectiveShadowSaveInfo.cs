/*
 * Stores a perspective shadow under the contract name "PerspectiveShadow". To the inherited shadow
 * brush, opacity and blur radius it adds a vertical offset and a matrix that maps the element onto
 * its shadow. Each property simply reads and writes a private field.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Framework
{
    [SaveInfoContract("PerspectiveShadow", Description= "透视阴影")]
    public class PerspectiveShadowSaveInfo : ShadowSaveInfo
    {
        public PerspectiveShadowSaveInfo() : base()
        {

        }


        [SaveInfoMember("OffsetY", Description = "Y轴偏移")]
        public double OffsetY { set => _offsetY = value; get => _offsetY; }
        private double _offsetY;


        [SaveInfoMember("ShadowMatrix", Description = "映射变换矩阵")]
        public Matrix ShadowMatrix { set => _shadowMatrix = value; get => _shadowMatrix; }
        private Matrix _shadowMatrix;
    }
}
