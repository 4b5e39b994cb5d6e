/*
 * Reads the registry to find out which Office or WPS products are installed. GetOfficePath probes
 * Office versions from newest to oldest and stops at the first key that yields a Path value,
 * labelling the result with that version. IsInstall reports success only when both a path and a
 * label come back. The newer-version probes fall back to Utility.Get64BitRegistryKey, while the
 * older ones read only through Registry.LocalMachine. Registry errors are rethrown wrapped, except
 * in IsInstallWpsPpt, which returns false on any exception.
 */
namespace Sytazo.Office.Util
{
    using System;
    using System.Security;

    using Sytazo.IO;
    using Sytazo.Office.OfficeShow.Mode;

    using Microsoft.Win32;

    /// <summary>
    /// office的校验工具
    /// </summary>
    public class OfficeVerification
    {
        /// <summary>
        /// 检查是否安装office
        /// </summary>
        public static bool IsInstall(out string version)
        {
            bool isInstall = false;
            version = "";
            string officePath;
            string officeVersion;
            // Exceptions from GetOfficePath are not caught here and pass to the caller.
            GetOfficePath(out officePath, out officeVersion);
            // When GetOfficePath returns normally, the label is always non-empty, because the
            // office 365 fallback sets it even when nothing is found. In practice, the path
            // decides the result.
            if (!string.IsNullOrEmpty(officeVersion) && !string.IsNullOrEmpty(officePath))
            {
                isInstall = true;
                version = officeVersion;
            }

            return isInstall;
        }

        /// <summary>
        /// 从注册表获取office安装路径
        /// </summary>
        private static void GetOfficePath(out string path, out string version)
        {
            // officePath stays empty unless one of the probes returns a non-null value.
            string officePath = string.Empty;
            string officeVersion;
            try
            {
                //office2016
                object objOffice = ComplexVerifyOfficeInstall("SOFTWARE\\Microsoft\\Office\\16.0\\Common\\InstallRoot");
                // The label is set after the first 16.0 probe, so a hit on the 16.0 PowerPoint key
                // below is still labelled office2016.
                officeVersion = "office2016";
                if (objOffice == null)
                {
                    objOffice = ComplexVerifyOfficeInstall("SOFTWARE\\Microsoft\\Office\\16.0\\PowerPoint\\InstallRoot");
                }

                //office2013
                if (objOffice == null)
                {
                    // Each fallback runs, and overwrites the label, only when every earlier probe
                    // returned null. The final label is therefore that of the first successful
                    // probe, or "office 365" when all of them fail.
                    objOffice = ComplexVerifyOfficeInstall("SOFTWARE\\Microsoft\\Office\\15.0\\Common\\InstallRoot");
                    officeVersion = "office2013";
                }

                //office2010
                if (objOffice == null)
                {
                    objOffice = ComplexVerifyOfficeInstall("SOFTWARE\\Microsoft\\Office\\14.0\\Common\\InstallRoot");
                    officeVersion = "office2010";
                }

                //office2007
                if (objOffice == null)
                {
                    objOffice = SimpleVerifyOfficeInstall("SOFTWARE\\Microsoft\\Office\\12.0\\Common\\InstallRoot");
                    officeVersion = "office2007";
                }

                //office2003
                if (objOffice == null)
                {
                    objOffice = SimpleVerifyOfficeInstall("SOFTWARE\\Microsoft\\Office\\11.0\\Common\\InstallRoot");
                    officeVersion = "office2003";
                }

                //office2002
                if (objOffice == null)
                {
                    objOffice = SimpleVerifyOfficeInstall("SOFTWARE\\Microsoft\\Office\\11.0\\Common\\InstallRoot");
                    officeVersion = "officeXP";
                }

                //office2000
                if (objOffice == null)
                {
                    objOffice = SimpleVerifyOfficeInstall("SOFTWARE\\Microsoft\\Office\\10.0\\Common\\InstallRoot");
                    officeVersion = "office2000";
                }

                //office365
                if (objOffice == null)
                {
                    // The last fallback reads the MID value under the Common key, first through
                    // Registry.LocalMachine and then through Utility.Get64BitRegistryKey.
                    const string OfficeCommonRootPath = "SOFTWARE\\Microsoft\\Office\\Common\\";
                    RegistryKey localKeyTemp = Registry.LocalMachine;
                    RegistryKey localKey = null;
                    try
                    {
                        localKey = localKeyTemp.OpenSubKey(OfficeCommonRootPath, false);
                        // This label is assigned even if the key is missing, which is why a failed
                        // search ends labelled "office 365".
                        officeVersion = "office 365";
                        const string PathValue = "MID";
                        if (localKey != null)
                        {
                            objOffice = localKey.GetValue(PathValue);
                            if (objOffice == null)
                            {
                                string path1 = Utility.Get64BitRegistryKey(
                                    "HKEY_LOCAL_MACHINE",
                                    OfficeCommonRootPath,
                                    PathValue);
                                if (!string.IsNullOrEmpty(path1))
                                {
                                    objOffice = path1;
                                }
                            }
                        }
                        else
                        {
                            string path1 = Utility.Get64BitRegistryKey(
                                "HKEY_LOCAL_MACHINE",
                                OfficeCommonRootPath,
                                PathValue);
                            if (!string.IsNullOrEmpty(path1))
                            {
                                objOffice = path1;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors in this fallback are logged and swallowed, which leaves objOffice
                        // null and the path empty.
                        Log.Error(ex);
                    }
                    finally
                    {
                        if (localKeyTemp != null)
                        {
                            localKeyTemp.Close();
                        }

                        if (localKey != null)
                        {
                            localKey.Close();
                        }
                    }
                }

                if (objOffice != null)
                {
                    // Whatever the registry returns is converted to text with ToString.
                    officePath = objOffice.ToString();
                }
            }
            catch (SecurityException ex)
            {
                // A SecurityException is rethrown as a SecurityException with a localized message,
                // and any other exception is wrapped in a plain Exception. In both cases the
                // original exception is kept as the inner exception.
                throw new System.Security.SecurityException("您没有读取注册表的权限", ex);
            }
            catch (Exception ex)
            {
                throw new Exception("读取注册表出错!", ex);
            }

            path = officePath;
            version = officeVersion;
        }

        /// <summary>
        /// 根据指定的PowerPoint版本检查是否安装Office
        /// </summary>
        /// <param name="powerPointVersion">PowerPoint版本号</param>
        public static bool IsInstallSpecificVersionOffice(PowerPointVersion powerPointVersion)
        {
            // Only the Common InstallRoot key for the requested version is probed, without the
            // extra 16.0 PowerPoint key used by GetOfficePath. Any other enum value returns false.
            bool isInstall = false;
            try
            {
                if (powerPointVersion == PowerPointVersion.PowerPoint2016)
                {
                    if (ComplexVerifyOfficeInstall("SOFTWARE\\Microsoft\\Office\\16.0\\Common\\InstallRoot") != null)
                    {
                        isInstall = true;
                    }
                }

                if (powerPointVersion == PowerPointVersion.PowerPoint2013)
                {
                    if (ComplexVerifyOfficeInstall("SOFTWARE\\Microsoft\\Office\\15.0\\Common\\InstallRoot") != null)
                    {
                        isInstall = true;
                    }
                }

                if (powerPointVersion == PowerPointVersion.PowerPoint2010)
                {
                    if (ComplexVerifyOfficeInstall("SOFTWARE\\Microsoft\\Office\\14.0\\Common\\InstallRoot") != null)
                    {
                        isInstall = true;
                    }
                }

                if (powerPointVersion == PowerPointVersion.PowerPoint2007)
                {
                    if (SimpleVerifyOfficeInstall("SOFTWARE\\Microsoft\\Office\\12.0\\Common\\InstallRoot") != null)
                    {
                        isInstall = true;
                    }
                }

                return isInstall;
            }
            catch (SecurityException ex)
            {
                throw new System.Security.SecurityException("您没有读取注册表的权限", ex);
            }
            catch (Exception ex)
            {
                throw new Exception("读取注册表出错!", ex);
            }
        }

        /// <summary>
        /// 解析注册表,Office2000，2002，2003，2007的解析
        /// </summary>
        private static object SimpleVerifyOfficeInstall(string regNode)
        {
            // Reads the Path value only through Registry.LocalMachine, with no second lookup. It
            // returns null when the key or the value is absent, and exceptions from OpenSubKey
            // propagate to the caller.
            object objOffice = null;
            RegistryKey localKeyTemp = Registry.LocalMachine;
            RegistryKey localKey = null;
            localKey = localKeyTemp.OpenSubKey(regNode, false);
            const string NodeName = "Path";
            if (localKey != null)
            {
                objOffice = localKey.GetValue(NodeName);
            }
            else
            {
                localKey = localKeyTemp.OpenSubKey(regNode, false);
                if (localKey != null)
                {
                    objOffice = localKey.GetValue(NodeName);
                }
            }

            if (localKey != null)
            {
                localKey.Close();
            }

            return objOffice;
        }

        /// <summary>
        /// 兼容解析注册表,Office2010，2013，2016的解析
        /// </summary>
        private static object ComplexVerifyOfficeInstall(string regNode)
        {
            // Reads Path through Registry.LocalMachine first. If the key is missing or the value
            // is null, it asks Utility.Get64BitRegistryKey for the same node and value name. A
            // null or empty answer from that helper leaves the result null.
            object objOffice = null;
            RegistryKey localKeyTemp = Registry.LocalMachine;
            RegistryKey localKey = null;
            localKey = localKeyTemp.OpenSubKey(regNode, false);
            const string NodeName = "Path";
            if (localKey != null)
            {
                objOffice = localKey.GetValue(NodeName);
                if (objOffice == null)
                {
                    string path = Utility.Get64BitRegistryKey(
                        "HKEY_LOCAL_MACHINE",
                        regNode,
                        NodeName);
                    if (!string.IsNullOrEmpty(path))
                    {
                        objOffice = path;
                    }
                }
            }
            else
            {
                string path = Utility.Get64BitRegistryKey(
                    "HKEY_LOCAL_MACHINE",
                    regNode,
                    NodeName);
                if (!string.IsNullOrEmpty(path))
                {
                    objOffice = path;
                }
            }

            if (localKey != null)
            {
                localKey.Close();
            }

            return objOffice;
        }

        
        /// <summary>
        /// 检查是否安装WPS演示
        /// </summary>
        public static bool IsInstallWpsPpt()
        {
            try
            {
                // The common key is checked under both the plain path and the Wow6432Node path,
                // first under the local machine and then under the current user. The || chain
                // stops at the first hit.
                const string WpsRegisterPath = "SOFTWARE\\Kingsoft\\Office\\6.0\\common\\";
                const string WpsWow6432RegisterPath = "SOFTWARE\\Wow6432Node\\Kingsoft\\Office\\6.0\\common\\";
                bool isInstall = IsWpsNodeExist(Registry.LocalMachine, WpsRegisterPath) ||
                                 IsWpsNodeExist(Registry.LocalMachine, WpsWow6432RegisterPath) ||
                                 IsWpsNodeExist(Registry.CurrentUser, WpsRegisterPath) ||
                                 IsWpsNodeExist(Registry.CurrentUser, WpsWow6432RegisterPath);

                return isInstall;
            }
            catch (Exception)
            {
                // On any exception WPS counts as absent, so CanImportOffice continues to Success.
                return false;
            }
            
        }

        /// <summary>
        /// A node counts only when its InstallRoot value exists and the file
        /// &lt;InstallRoot&gt;\office6\wpp.exe exists on disk. A missing key gives a null subKey
        /// and so false.
        /// </summary>
        private static bool IsWpsNodeExist(RegistryKey registryKey, string rootPath)
        {
            using (RegistryKey subKey = registryKey.OpenSubKey(rootPath))
            {
                object objOffice = subKey?.GetValue("InstallRoot");
                return objOffice != null && System.IO.File.Exists(objOffice + "\\office6\\wpp.exe");
            }
        }
    }
}
