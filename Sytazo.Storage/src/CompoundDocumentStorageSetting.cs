/*
 * Holds the build options. CachePath defaults to the system temp directory, reports are off by
 * default, and ReportPath stays null until set.
 */
using System.IO;

namespace Sytazo.Storage
{
    /// <summary>
    /// 描述文档生成过程中的配置。
    /// </summary>
    public class CompoundDocumentStorageSetting
    {
        public string CachePath { get; set; }

        public string ReportPath { get; set; }

        public bool ReportEnable { get; set; }

        public CompoundDocumentStorageSetting()
        {
            CachePath = Path.GetTempPath();
            ReportEnable = false;
        }
    }
}
