/*
 * Carries one picture annotation: the image file, its pixel position and size, and a target page
 * index.
 */
namespace Sytazo.Office.OfficeShow.Mode
{
    public class DocumentAnnotationInfo
    {
        public string FilePath { get; set; }

        public float LocationX { get; set; }

        public float LocationY { get; set; }

        public float PicWidth { get; set; }

        public float PicHeight { get; set; }

        public int CurrentPageIndex { get; set; }
    }
}
