/*
 * A mutable set of indices and flags that InitData resets to fixed defaults. The constructor calls
 * InitData, so a new instance starts in that state.
 */
namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal class AdornerViewInfo
    {
        public AdornerViewInfo()
        {
            InitData();
        }

        public int VisualIndex { get; set; }

        public bool PreIsLine { get; set; }

        public bool NextIsLine { get; set; }

        public int PreBesizerIndex { get; set; }

        public int NextBesizerIndex { get; set; }

        public bool IsGetCorrectViewInfo { get; set; }

        public void InitData()
        {
            VisualIndex = -1;
            PreIsLine = true;
            NextIsLine = true;
            PreBesizerIndex = -1;
            // Using -2 here against -1 for PreBesizerIndex makes IsSameBesizer return false after
            // a reset.
            NextBesizerIndex = -2;
            IsGetCorrectViewInfo = true;
        }

        public bool IsSameBesizer()
        {
            return PreBesizerIndex == NextBesizerIndex;
        }
    }
}
