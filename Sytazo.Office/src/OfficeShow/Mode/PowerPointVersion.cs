namespace Sytazo.Office.OfficeShow.Mode
{
    /// <summary>
    /// PowerPoint versions. The short names are what a presentation's package and the PowerPoint application
    /// report; they are the same values as the long names.
    /// </summary>
    public enum PowerPointVersion
    {
        PowerPoint2007,
        PowerPoint2010,
        PowerPoint2013,
        PowerPoint2016,
        Ppt2007 = PowerPoint2007,
        Ppt2010 = PowerPoint2010,
        Ppt2013 = PowerPoint2013
    }
}
