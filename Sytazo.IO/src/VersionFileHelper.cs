/*
 * Rotates a log file by numbered suffixes. Existing backups named file.N move to file.N+1, those
 * whose N has reached the limit are deleted, and finally the file itself becomes file.1.
 */
namespace Sytazo.IO;

internal static class VersionFileHelper
{
    public static void ControlFileVersion(string logFilePath, int maxRollBackupFileCount)
    {
        // 先找到这个日志路径下的所有版本的文件存储
        var logFileName = Path.GetFileName(logFilePath);
        var logFileList = Directory.GetFiles(Path.GetDirectoryName(logFilePath)!, logFileName + ".*");
        // 解析并排序
        var fileNameList = ParserLogFileNameList(logFileList).ToList();
        // Sorting by version in descending order means each target name has already been vacated.
        // Example with limit 5 and backups .1 to .5: .5 is deleted, .4 moves to .5, and so on down
        // to .1 moving to .2.
        fileNameList.Sort((versionFile1, versionFile2) => versionFile1.Item1.CompareTo(versionFile2.Item1) * -1);

        foreach (var (version, file) in fileNameList)
        {
            try
            {
                if (version >= maxRollBackupFileCount)
                    File.Delete(file);
                else
                    File.Move(file, $"{logFilePath}.{version + 1}");
            }
            catch (Exception)
            {
            }
        }

        // 最后处理本身的这个文件
        File.Move(logFilePath, logFilePath + ".1");
    }

    private static IEnumerable<ValueTuple<int, string>> ParserLogFileNameList(string[] logFileList)
    {
        foreach (var fileName in logFileList)
        {
            // 获取ext，ext有可能就是数字
            var versionIndex = fileName.LastIndexOf(".", StringComparison.Ordinal);
            if (versionIndex < 0 || versionIndex == fileName.Length - 1)
                continue;

            var version = fileName.Substring(versionIndex + 1);
            // Suffixes that are not integers, such as file.bak, are ignored.
            if (!int.TryParse(version, out var versionInt))
                continue;

            yield return new(versionInt, fileName);
        }
    }
}
