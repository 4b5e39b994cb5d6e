/*
 * Holds per-view state as an index, two line flags and two Bezier indices, all set to fixed
 * starting values by InitData, which the constructor calls.
 */
namespace Sytazo.Paint.Shapes
{ 
    internal class AdornerViewInfo
    {
        public int VisualIndex { get; set; }
        public bool PreIsLine { get; set; }
        public bool NextIsLine { get; set; }

        public int PreBesizerIndex { get; set; }
        public int NextBesizerIndex { get; set; }
        public bool IsGetCorrectViewInfo { get; set; }

        public AdornerViewInfo()
        {
            InitData();
        }

        public void InitData()
        {
            this.VisualIndex = -1;
            this.PreIsLine = true;
            this.NextIsLine = true;
            this.PreBesizerIndex = -1;
            // Pre and next indices start at different values (-1 and -2), so IsSameBesizer returns
            // false after every reset.
            this.NextBesizerIndex = -2;
            IsGetCorrectViewInfo = true;
        }

        public bool IsSameBesizer()
        {
            return this.PreBesizerIndex == this.NextBesizerIndex;
        }
    }
}
