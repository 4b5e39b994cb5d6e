/*
 * Reads the clipboard's data object, retrying while another process holds it; the enum's values
 * are attempt counts.
 */
using System.Runtime.InteropServices;
using System.Threading;
using Forms = System.Windows.Forms;

namespace Sytazo.Windows;

/// <summary>
/// 读取剪贴板时的重试力度；值为尝试的次数。
/// </summary>
public enum PerfomanceLevel
{
    /// <summary>
    /// 剪贴板被其它进程占用时重试，最多尝试 3 次。
    /// </summary>
    Handled = 3,
}

/// <summary>
/// 剪贴板读取：剪贴板被其它进程占用时稍等后重试。
/// </summary>
public static class ClipboardHelper
{
    public static Forms.IDataObject GetDataObject(PerfomanceLevel level) => GetDataObject((int)level);

    /// <summary>
    /// 读取剪贴板的数据，剪贴板被占用时每隔 50 毫秒重试，共尝试 <paramref name="tryCount" /> 次；最后一次失败的异常会抛出。
    /// </summary>
    public static Forms.IDataObject GetDataObject(int tryCount)
    {
        // The filter catches only before the last attempt, so with 3 tries attempts one and two
        // each sleep 50 ms and a failure of the third propagates; a count of 1 or less means one
        // attempt with no retry.
        for (var i = 1; ; i++)
        {
            try
            {
                return Forms.Clipboard.GetDataObject();
            }
            catch (ExternalException) when (i < tryCount)
            {
                Thread.Sleep(50);
            }
        }
    }
}
