/*
 * Declares the saved form of a slide collection under the "SlideCollection" contract, holding its
 * slides as an ordered list.
 */
using System.Collections;
using System.Collections.Generic;
using Sytazo.Storage;

namespace Sytazo.Paint
{
    [SaveInfoContract("SlideCollection")]
    public class SlideSaveInfoCollection : SaveInfo
    {
        [SaveInfoMember("Slides")]
        public IList<SlideSaveInfo> Slides { get; set; }
    }
}
