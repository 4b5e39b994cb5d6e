/*
 * Ordered list of adapter creators; PictureFactory tries them first to last.
 */
using Sytazo.Paint.Features.Elements.Images;
using System.Collections.Generic;

namespace Sytazo.Paint.Features.Elements.Images
{
    internal class PictureAdapterCreators : List<PictureAdapterCreator>
    {
    }
}
