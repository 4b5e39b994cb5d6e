/*
 * Collects storage log messages into separate sections and renders them either as a standalone
 * HTML report or as a plain-text summary. CompoundDocumentLogger keeps an ordered list of
 * SectionLogger instances. Section(name) creates a new one, appends it and makes it the target of
 * every later Info, Warning and Error call, so messages logged before the first Section call are
 * dropped. Each SectionLogger starts a stopwatch when it is constructed and stops it on Dispose,
 * which gives the elapsed time shown for each section. SaveReport builds HTML with inline CSS and
 * JavaScript and writes it to a timestamped file, and ToString gives a text version of the same
 * data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Sytazo.Storage;

/// <summary>
/// 复合文档
/// </summary>
internal class CompoundDocumentLogger : IStorageLogger
{
    /// <summary>
    /// 各个部分的存储节点
    /// </summary>
    private readonly IList<SectionLogger> _sections = new List<SectionLogger>();

    /// <summary>
    /// 当前的节点
    /// </summary>
    private SectionLogger? _currentSectionLogger;

    /// <summary>
    /// 文档
    /// </summary>
    public CompoundDocumentSaveInfo? Document { get; set; }

    /// <summary>
    /// 警告
    /// </summary>
    public IList<StorageException> WarningExceptions => _sections.SelectMany(s => s.WarningExceptions).ToList();

    /// <summary>
    /// 错误集合
    /// </summary>
    public IList<StorageException> Errors => _sections.SelectMany(s => s.Errors).ToList();

    /// <summary>
    /// 输出技巧消息
    /// </summary>
    /// <param name="msg"></param>
    public void Info(string msg)
    {
        // The null-conditional call discards the message when Section has not been called yet.
        // Otherwise it goes to the most recently opened section, whether or not that section's
        // work is still running.
        _currentSectionLogger?.Info(msg);
    }

    /// <summary>
    /// 输出警告消息
    /// </summary>
    /// <param name="msg"></param>
    public void Warning(string msg)
    {
        // Routed like Info: the warning is dropped if no section exists yet, otherwise it is added
        // to the current section's string warnings.
        _currentSectionLogger?.Warning(msg);
    }

    /// <summary>
    /// 输出警告
    /// </summary>
    /// <param name="exception"></param>
    public void Warning(StorageException exception)
    {
        // Warning exceptions are kept apart from string warnings in the section, and the reports
        // show only their Message.
        _currentSectionLogger?.Warning(exception);
    }

    /// <summary>
    /// 输出错误
    /// </summary>
    /// <param name="exception"></param>
    public void Error(StorageException exception)
    {
        // Dropped if no section has been opened; otherwise counted in the section's Errors, which
        // decides the red icon in the summary.
        _currentSectionLogger?.Error(exception);
    }

    /// <summary>
    /// 输出日志
    /// </summary>
    /// <param name="reportPath"></param>
    public void SaveReport(string reportPath)
    {
        // The whole page is built in memory and written once at the end. The page holds the head
        // with style and script, an optional document table, a summary table with one row per
        // section, and a details block per section.
        StringBuilder sb = new StringBuilder();

        sb.AppendLine("<html>");
        sb.AppendLine("<head>");

        sb.AppendLine("<meta content=\"en-us\" http-equiv=\"Content-Language\">");
        sb.AppendLine("<meta content=\"text/html; charset=utf-8\" http-equiv=\"Content-Type\">");
        sb.AppendLine("<title>存储报告</title>");

        // Styles are inlined so the file renders without external resources. The CSS class names
        // emitted later (IconSuccessEncoded, textCentered, messageCell and so on) must match those
        // defined in GetReportStyle.
        sb.AppendFormat("<style>{0}</style>\r\n", GetReportStyle());

        // The inline script defines ToggleMessageVisibility, which the info rows written in the
        // details loop call from their onclick handlers.
        sb.AppendFormat("<script type=\"text/javascript\" language=\"javascript\"> {0}</script>\r\n", GetReportScript());

        sb.AppendLine("</style>");
        sb.AppendLine("</head>");

        sb.AppendLine("<h1>存储报告</h2>");
        sb.AppendLine("<div id=\"content\">");

        // Document is optional; when it is null the document information table is left out and the
        // report starts with the summary.
        if (Document is not null)
        {
            sb.AppendLine("<h2>文档信息</h2>");
            // Each entry is a label and value pair rendered as one table row. Both dates use the
            // invariant culture, so the report text does not depend on the machine's locale.
            var properties = new[]
            {
                new[] { "CreatedDocumentVersion", Document.CreatedDocumentVersion },
                new[] { "DocumentVersion", Document.DocumentVersion },
                new[] { "AppVersion", Document.AppVersion },
                new[] { "CreatedAppVersion", Document.CreatedAppVersion },
                new[] { "Creator", Document.Creator },
                new[] { "LastModifiedBy", Document.LastModifiedBy },
                new[] { "CreatedDateTime", Document.CreatedDateTime.ToString(CultureInfo.InvariantCulture) },
                new[] { "ModifiedDateTime", Document.ModifiedDateTime.ToString(CultureInfo.InvariantCulture) }
            };

            sb.AppendLine("<table><tbody>");
            sb.AppendFormat("<tr><th>{0}</th><th>{1}</th></tr>\r\n", "属性", "值");
            foreach (var pair in properties)
            {
                sb.AppendFormat("<tr><td>{0}</td><td>{1}</td></tr>\r\n", pair[0], pair[1]);
            }
            sb.AppendLine("</tbody></table>");
        }

        sb.AppendLine("<h2>概要</h2>");

        sb.AppendLine("<table><tbody>");
        // The first header cell is empty because that column only holds the status icon set
        // through a CSS class.
        sb.AppendFormat("<tr><th>{0}</th><th>{1}</th><th>{2}</th><th>{3}</th><th>{4}</th><th>{5}</th></tr>\r\n", "", "文件", "路径", "错误", "警告", "信息");

        // A single snapshot drives both the summary loop and the details loop, so the rows and
        // detail blocks appear in the same order as the sections were opened.
        var sections = _sections.ToList();
        foreach (var row in sections)
        {
            // Severity decides the icon. Any error wins over warnings. For example, 0 errors and 2
            // string warnings gives IconWarningEncoded, and a section with only infos keeps the
            // success icon.
            string icon = "IconSuccessEncoded";
            if (row.Errors.Any())
            {
                icon = "IconErrorEncoded";
            }
            else if (row.Warnings.Any() || row.WarningExceptions.Any())
            {
                icon = "IconWarningEncoded";
            }

            // The warning column adds string warnings and warning exceptions, so 1 + 2 shows as 3.
            // The link target {6} is the file name without extension, which matches the anchor
            // written for the section in the details loop.
            sb.AppendFormat("<tr><td class=\"{0}\"></td><td><a href=\"#{6}\">{1}</a></td><td>{2}</td><td class=\"textCentered\">{3}</td><td class=\"textCentered\">{4}</td><td class=\"textCentered\">{5}</td></tr>\r\n",
                icon,
                Path.GetFileName(row.Name),
                row.Name,
                row.Errors.Count,
                row.Warnings.Count + row.WarningExceptions.Count,
                row.Infos.Count,
                Path.GetFileNameWithoutExtension(row.Name));
        }

        sb.AppendLine("</tbody></table>");

        sb.AppendLine("<h2>详情</h2>");

        sb.AppendLine("<div id=\"messages\">");
        foreach (var section in sections)
        {
            // This base name serves both as the section anchor and as the suffix of the row names
            // that the toggle script looks up.
            string name = Path.GetFileNameWithoutExtension(section.Name);
            sb.AppendFormat("<h3><a name=\"{0}\">{0}</a></h3>\r\n", name);

            sb.AppendLine("<table><tbody>");
            sb.AppendFormat("<tr><th>{0}</th><th class=\"messageCell\">{1}</th></tr>\r\n", "", "信息");

            // Rows go errors first, then string warnings, then warning exceptions, then collapsed
            // infos. AppendFormat formats each error through its ToString, so the full exception
            // text is shown, while warning exceptions below show only Message.
            foreach (var error in section.Errors)
            {
                // The xmp element shows its content as literal text, so angle brackets in
                // exception text are displayed rather than parsed.
                sb.AppendFormat("<tr><td class=\"IconErrorEncoded\"></td><td><xmp>{0}</xmp></td></tr>\r\n", error);
            }
            foreach (string warnnings in section.Warnings)
            {
                sb.AppendFormat("<tr><td class=\"IconWarningEncoded\"></td><td><xmp>{0}</xmp></td></tr>\r\n", warnnings);
            }
            foreach (var exception in section.WarningExceptions)
            {
                sb.AppendFormat("<tr><td class=\"IconWarningEncoded\"></td><td><xmp>{0}</xmp></td></tr>\r\n", exception.Message);
            }
            // Infos are hidden at first. The "show" row is visible, while the info rows and the
            // "hide" row start with display:none. Clicking flips all three groups. With 3 infos
            // this writes one show row, three hidden rows and one hidden hide row.
            if (section.Infos.Any())
            {
                sb.AppendFormat("<tr name=\"MessageRowHeaderShow{0}\"><td class=\"IconInfoEncoded\"></td><td><a href=\"#\" name=\"{0}Message\" onclick=\"ToggleMessageVisibility('{0}'); return false;\">显示 {1} 其他消息</a></td></tr>\r\n",
                    name,
                    section.Infos.Count);
                foreach (var info in section.Infos)
                {
                    sb.AppendFormat("<tr name=\"MessageRowClass{0}\" style=\"display: none;\"><td class=\"IconInfoEncoded\"></td><td>{1}</td></tr>\r\n", name, info);
                }
                sb.AppendFormat("<tr name=\"MessageRowHeaderHide{0}\" style=\"display: none;\"><td class=\"IconInfoEncoded\"></td><td><a href=\"#\" name=\"{0}Message\" onclick=\"ToggleMessageVisibility('{0}'); return false;\">隐藏 {1} 其他消息</a></td></tr>\r\n", name, section.Infos.Count);
            }

            sb.AppendLine("</tbody></table>");
            // ElapsedMilliseconds is read at render time. If the section has not been disposed,
            // its stopwatch is still running and the value is the time from creation until now.
            sb.AppendLine($"<div>{$"耗时：{section.ElapsedMilliseconds}"}</div>");
        }

        sb.AppendLine("</div>");

        sb.AppendLine("</div>");

        // HTML结束
        sb.AppendLine("</html>");

        string content = sb.ToString();
        try
        {
            // reportPath is used as a directory. The file name is Document.Name (empty when there
            // is no document), an underscore and the local time to the second, so two reports for
            // the same name in the same second get the same path.
            TextFileWriter.WriteAllTextSafety(Path.Combine(reportPath, $"{Document?.Name ?? string.Empty}_{DateTime.Now.ToString("yyyy-MM-dd HHmmss", CultureInfo.InvariantCulture)} .html"), content);
        }
        catch (IOException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }
        catch (Exception)
        {
            // IO and access errors are ignored silently. Any other exception, including one raised
            // while building the path, only breaks into an attached debugger, so SaveReport never
            // lets a write failure escape to the caller.
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }
    }

    /// <summary>
    /// 释放
    /// </summary>
    public void Dispose()
    {
        // After this, logging calls are dropped until Section is called again, and both reports
        // show no sections.
        _sections.Clear();
        _currentSectionLogger = null;
    }

    /// <summary>
    /// 新区域
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public SectionLogger Section(string name)
    {
        // Every call creates a new section, even for a name already used. The earlier section
        // stays in the list and in the reports but no longer receives messages through this
        // logger. Callers can still log straight to the returned instance.
        var sectionLogger = new SectionLogger(name);
        _sections.Add(sectionLogger);
        _currentSectionLogger = sectionLogger;
        return sectionLogger;
    }

    /// <summary>
    /// 字符串输出
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        // The text report uses the same document properties as the HTML one but lists no infos;
        // per section it writes name, elapsed time, errors, string warnings and warning
        // exceptions.
        var sb = new StringBuilder();
        sb.AppendLine("<----------------------存储报告-----------------------");

        if (Document is not null)
        {
            sb.AppendLine("文档信息");
            var properties = new[]
           {
                new[] { "CreatedDocumentVersion", Document.CreatedDocumentVersion },
                new[] { "DocumentVersion", Document.DocumentVersion },
                new[] { "AppVersion", Document.AppVersion },
                new[] { "CreatedAppVersion", Document.CreatedAppVersion },
                new[] { "Creator", Document.Creator },
                new[] { "LastModifiedBy", Document.LastModifiedBy },
                new[] { "CreatedDateTime", Document.CreatedDateTime.ToString(CultureInfo.InvariantCulture) },
                new[] { "ModifiedDateTime", Document.ModifiedDateTime.ToString(CultureInfo.InvariantCulture) }
            };

            foreach (var p in properties)
            {
                // Written as "label:value" with an explicit CRLF, matching the line endings used
                // elsewhere in the reports.
                sb.AppendFormat("{0}:{1}\r\n", p[0], p[1]);
            }

            sb.AppendLine();
        }

        foreach (var item in _sections)
        {
            sb.AppendLine(item.Name);
            sb.AppendLine($"耗时：{item.ElapsedMilliseconds}");
            foreach (var exception in item.Errors)
            {
                // Errors print the full exception ToString, while warning exceptions below print
                // only Message, matching the HTML detail rows.
                sb.AppendLine(exception.ToString());
            }
            foreach (var warn in item.Warnings)
            {
                sb.AppendLine(warn);
            }
            foreach (var exception in item.WarningExceptions)
            {
                sb.AppendLine(exception.Message);
            }
        }

        sb.AppendLine("-----------------------存储报告---------------------->");
        return sb.ToString();
    }

    /// <summary>
    /// Returns the CSS placed inside the report's style element. The id selectors #content and
    /// #messages match the div ids written by SaveReport.
    /// </summary>
    private static string GetReportStyle()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(" /* Body style, for the entire document */");
        sb.AppendLine("body");
        sb.AppendLine("{");
        sb.AppendLine("    background: #F3F3F4;");
        sb.AppendLine("    color: #1E1E1F;");
        sb.AppendLine("    font-family: \"Segoe UI\", Tahoma, Geneva, Verdana, sans-serif;");
        sb.AppendLine("    padding: 0;");
        sb.AppendLine("    margin: 0;");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("/* Header1 style, used for the main title */");
        sb.AppendLine("h1");
        sb.AppendLine("{");
        sb.AppendLine("    padding: 10px 0px 10px 10px;");
        sb.AppendLine("    font-size: 21pt;");
        sb.AppendLine("    background-color: #E2E2E2;");
        sb.AppendLine("    border-bottom: 1px #C1C1C2 solid; ");
        sb.AppendLine("    color: #201F20;");
        sb.AppendLine("    margin: 0;");
        sb.AppendLine("    font-weight: normal;");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("/* Header2 style, used for \"Overview\" and other sections */");
        sb.AppendLine("h2");
        sb.AppendLine("{");
        sb.AppendLine("    font-size: 18pt;");
        sb.AppendLine("    font-weight: normal;");
        sb.AppendLine("    padding: 15px 0 5px 0;");
        sb.AppendLine("    margin: 0;");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("/* Header3 style, used for sub-sections, such as project name */");
        sb.AppendLine("h3");
        sb.AppendLine("{");
        sb.AppendLine("    font-weight: normal;");
        sb.AppendLine("    font-size: 15pt;");
        sb.AppendLine("    margin: 0;");
        sb.AppendLine("    padding: 15px 0 5px 0;");
        sb.AppendLine("    background-color: transparent;");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("/* Color all hyperlinks one color */");
        sb.AppendLine("a");
        sb.AppendLine("{");
        sb.AppendLine("    color: #1382CE;");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("/* Table styles */ ");
        sb.AppendLine("table");
        sb.AppendLine("{");
        sb.AppendLine("    border-spacing: 0 0;");
        sb.AppendLine("    border-collapse: collapse;");
        sb.AppendLine("    font-size: 10pt;");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("table th");
        sb.AppendLine("{");
        sb.AppendLine("    background: #E7E7E8;");
        sb.AppendLine("    text-align: left;");
        sb.AppendLine("    text-decoration: none;");
        sb.AppendLine("    font-weight: normal;");
        sb.AppendLine("    padding: 3px 6px 3px 6px;");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("table td");
        sb.AppendLine("{");
        sb.AppendLine("    vertical-align: top;");
        sb.AppendLine("    padding: 3px 6px 5px 5px;");
        sb.AppendLine("    margin: 0px;");
        sb.AppendLine("    border: 1px solid #E7E7E8;");
        sb.AppendLine("    background: #F7F7F8;");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("/* Local link is a style for hyperlinks that link to file:/// content, there are lots so color them as 'normal' text until the user mouse overs */");
        sb.AppendLine(".localLink");
        sb.AppendLine("{");
        sb.AppendLine("    color: #1E1E1F;");
        sb.AppendLine("    background: #EEEEED;");
        sb.AppendLine("    text-decoration: none;");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine(".localLink:hover");
        sb.AppendLine("{");
        sb.AppendLine("    color: #1382CE;");
        sb.AppendLine("    background: #FFFF99;");
        sb.AppendLine("    text-decoration: none;");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("/* Center text, used in the over views cells that contain message level counts */ ");
        sb.AppendLine(".textCentered");
        sb.AppendLine("{");
        sb.AppendLine("    text-align: center;");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("/* The message cells in message tables should take up all avaliable space */");
        sb.AppendLine(".messageCell");
        sb.AppendLine("{");
        sb.AppendLine("    width: 100%;");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("/* Padding around the content after the h1 */ ");
        sb.AppendLine("#content ");
        sb.AppendLine("{");
        sb.AppendLine("  padding: 0px 12px 12px 12px; ");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("/* The overview table expands to width, with a max width of 97% */ ");
        sb.AppendLine("#overview table");
        sb.AppendLine("{");
        sb.AppendLine("    width: auto;");
        sb.AppendLine("    max-width: 75%; ");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("/* The messages tables are always 97% width */");
        sb.AppendLine("#messages table");
        sb.AppendLine("{");
        sb.AppendLine("    width: 97%;");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("/* All Icons */");
        // All four icon classes share a minimum size and a centred, non-repeating background, so
        // an empty table cell still shows its icon.
        sb.AppendLine(".IconSuccessEncoded, .IconInfoEncoded, .IconWarningEncoded, .IconErrorEncoded");
        sb.AppendLine("{");
        sb.AppendLine("    min-width:18px;");
        sb.AppendLine("    min-height:18px; ");
        sb.AppendLine("    background-repeat:no-repeat;");
        sb.AppendLine("    background-position:center;");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("/* Success icon encoded */");
        sb.AppendLine(".IconSuccessEncoded");
        sb.AppendLine("{");
        sb.AppendLine("    /* Note: Do not delete the comment below. It is used to verify the correctness of the encoded image resource below before the product is released */");
        sb.AppendLine("    /* [---XsltValidateInternal-Base64EncodedImage:IconSuccess#Begin#background-image: url(data:image/png;base64,#Separator#);#End#] */");
        // The icon image is embedded as a data URI in the stylesheet, so the report needs no
        // separate image files.
        sb.AppendLine("    background-image: url(data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAABOElEQVR4XqVTIWvDQBh9HVWBwWzEYGow19KpQiBqrqKiYqpVkf0BcTX9ASdr2jBZMRFRe1CYysjcYDAoTIS5wCB6eXAXsjt2YezBme/73vfeF156MFBV1QLAHEBotCSAxPO8HVo4axGv6pfnn/k2lnEYPARoP9bY4wxnoUAHUIV8/bS+OLwf4MLsZobl7bIEMKzdnLSDR5GJTjKxf92Ds+SAJ/Dm2tqAjd8wuZ4gizKk92mzhBxy6WDOggvRKAKxed78cEIuF4THj6NT3T/3UXwVSN9SaChOyAV/ULfRhwHeScWVXIEw1C2YDqiklTvV9QIZXAZQoBIVqexUVxzJBQnDYbuAU11xEp1EpnBgBcmdxpc6iUOdxGk8jkvDSVeUp81HZKaZbW4Vd0LdZ9/MHmc4qzj49+/8DReTp9S7vY7uAAAAAElFTkSuQmCC);");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("/* Information icon encoded */");
        sb.AppendLine(".IconInfoEncoded");
        sb.AppendLine("{");
        sb.AppendLine("    /* Note: Do not delete the comment below. It is used to verify the correctness of the encoded image resource below before the product is released */");
        sb.AppendLine("    /* [---XsltValidateInternal-Base64EncodedImage:IconInformation#Begin#background-image: url(data:image/png;base64,#Separator#);#End#] */");
        sb.AppendLine("    background-image: url(data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAABBElEQVR4Xs2TsYrCQBCG1wVFo3DXWHkHNvZJIdem8AXiA5i8xRXWFvcWiVibF7BIKxamtwmolY2FxsNrnF9GiVkSCGnuh2GL2e9nZvm3IlKK49ihw6YyU62AytM0zU0ClQTYpcNfHv50d3MRi/31hR50asLpNcRXuxoSYJFRxAZPeP29Or3Po1+RJ5iM9eaRMAMmkhv+JDwr8G70ea+kMB3uggEosfNj7BwpJmDAYgI7C/6YblGZJmBhYKYfTF1BFTOmFCX1PwwChKSomAlg4CEcRcWMJ5FtxHPYrReCwYCVDFg//dYRjcwcqFG2no/IH8OgRjgz33g/dWf0cAd3mRGlv/MNZL1xS4xD8eEAAAAASUVORK5CYII=);");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("/* Warning icon encoded */");
        sb.AppendLine(".IconWarningEncoded");
        sb.AppendLine("{");
        sb.AppendLine("    /* Note: Do not delete the comment below. It is used to verify the correctness of the encoded image resource below before the product is released */");
        sb.AppendLine("    /* [---XsltValidateInternal-Base64EncodedImage:IconWarning#Begin#background-image: url(data:image/png;base64,#Separator#);#End#] */");
        sb.AppendLine("    background-image: url(data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAAAx0lEQVR4XpWSMQ7CMAxFf4xAyBMLCxMrO8dhaBcuwdCJS3RJBw7SA/QGTCxdWJgiQYWKXJWKIXHIlyw5lqr34tQgEOdcBsCOx5yZK3hCCKdYXneQkh4pEfqzLfu+wVDSyyzFoJjfz9NB+pAF+eizx2Vruts0k15mPgvS6GYvpVtQhB61IB/dk6AF6fS4Ben0uIX5odtFe8Q/eW1KvFeH4e8khT6+gm5B+t3juyDt7n0jpe+CANTd+oTUjN/U3yVaABnSUjFz/gFq44JaVSCXeQAAAABJRU5ErkJggg==);");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("/* Error icon encoded */");
        sb.AppendLine(".IconErrorEncoded");
        sb.AppendLine("{");
        sb.AppendLine("    /* Note: Do not delete the comment below. It is used to verify the correctness of the encoded image resource below before the product is released */");
        sb.AppendLine("    /* [---XsltValidateInternal-Base64EncodedImage:IconError#Begin#background-image: url(data:image/png;base64,#Separator#);#End#] */");
        sb.AppendLine("    background-image: url(data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAABP0lEQVR4XqWTvUoDQRSFr4NBWRAD+gA+gMXmDWJlFbC3iCBY2Qm2YmttKyhYaaFtGiPY2CWFD2BjEwiugkv8XecbcmHmEgTJgUs2371ndmY4OyNGZVluedD21TStW19nWZadKrDGFV+915tONdhsVU/LkhSMHjPMqi/sYAx6b3s79Y/Lc/lLc9u7kh0cFR40/G4e3ZhflYf7wVxbzUNZKX8/ORZm8cAdZ/66v8tpYFy67lLJIpYziwev48JGHsRyi3UdVnNgsfDg5fzpZTXz6rt4rhC/0TO9ZBbvrBh9PvRluLGWvPXnpYCFnpWTKWUXiM/Mm6n4TiYGqKvBMefn/0SmwcLriOe8D4fKnlnvBBYLD15NIinMNUjIXFjMNY19n8RGEmUSRkj+HWUeAKy6cNGR2npLrGD0mFEzfOrP+Rf4+xT8EskwMAAAAABJRU5ErkJggg==);");
        sb.AppendLine("}");
        sb.AppendLine(" ");
        return sb.ToString();
    }

    /// <summary>
    /// Returns the JavaScript placed inside the report's script element. It linkifies the messages
    /// div on load and provides the row-toggling functions used by the info rows.
    /// </summary>
    private static string GetReportScript()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("// Startup ");
        sb.AppendLine("// Hook up the the loaded event for the document/window, to linkify the document content");
        // After load, the contents of the element with id "messages" are rewritten so URLs in the
        // detail text become links. attachEvent and addEventListener are tried in turn to register
        // the handler.
        sb.AppendLine("var startupFunction = function () { linkifyElement(\"messages\"); };");
        sb.AppendLine("");
        sb.AppendLine("if (window.attachEvent) {");
        sb.AppendLine("    window.attachEvent('onload', startupFunction);");
        sb.AppendLine("}");
        sb.AppendLine("else if (window.addEventListener) {");
        sb.AppendLine("    window.addEventListener('load', startupFunction, false);");
        sb.AppendLine("}");
        sb.AppendLine("else {");
        sb.AppendLine("    document.addEventListener('load', startupFunction, false);");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("// Toggles the visibility of table rows with the specified name ");
        sb.AppendLine("function toggleTableRowsByName(name) {");
        sb.AppendLine("    var allRows = document.getElementsByTagName('tr');");
        sb.AppendLine("    for (i = 0; i < allRows.length; i++) {");
        sb.AppendLine("        var currentName = allRows[i].getAttribute('name');");
        // Rows are matched by exact name. Only rows whose name equals the given string are
        // toggled.
        sb.AppendLine("        if (!!currentName && currentName == name) {");
        // A row counts as visible when its inline display is empty. Hidden rows were emitted with
        // display:none, so each call switches a row between '' and 'none'.
        sb.AppendLine("            var isVisible = allRows[i].style.display == '';");
        sb.AppendLine("            isVisible ? allRows[i].style.display = 'none' : allRows[i].style.display = '';");
        sb.AppendLine("        }");
        sb.AppendLine("    }");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("function scrollToFirstVisibleRow(name) {");
        sb.AppendLine("    var allRows = document.getElementsByTagName('tr');");
        sb.AppendLine("    for (i = 0; i < allRows.length; i++) {");
        sb.AppendLine("        var currentName = allRows[i].getAttribute('name');");
        sb.AppendLine("        var isVisible = allRows[i].style.display == '';");

        // Unlike the toggle function, this matches by prefix (indexOf == 0) and returns after
        // scrolling to the first visible match.
        sb.AppendLine("        if (!!currentName && currentName.indexOf(name) == 0 && isVisible) {");
        sb.AppendLine("            allRows[i].scrollIntoView(true);");
        sb.AppendLine("            return true;");
        sb.AppendLine("        }");
        sb.AppendLine("    }");

        sb.AppendLine("");
        sb.AppendLine("    return false;");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("// Linkifies the specified text content, replaces candidate links with html links ");
        sb.AppendLine("function linkify(text) {");
        sb.AppendLine("    if (!text || 0 === text.length) {");
        sb.AppendLine("        return text;");
        sb.AppendLine("    }");

        sb.AppendLine("");
        sb.AppendLine("    // Find http, https and ftp links and replace them with hyper links ");
        // Matches http, https or ftp URLs with an optional port and a limited set of path
        // characters; the g and i flags replace every match regardless of case.
        sb.AppendLine("    var urlLink = /(http|https|ftp)\\:\\/\\/[a-zA-Z0-9\\-\\.]+(:[a-zA-Z0-9]*)?\\/?([a-zA-Z0-9\\-\\._\\?\\,\\/\\\\\\+&%\\$#\\=~;\\{\\}])*/gi;");

        sb.AppendLine("");
        // $& inserts the whole matched URL both as the href and as the link text.
        sb.AppendLine("    return text.replace(urlLink, '<a href=\"$&\">$&</a>');");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("// Linkifies the specified element by ID");
        sb.AppendLine("function linkifyElement(id) {");
        sb.AppendLine("    var element = document.getElementById(id);");
        sb.AppendLine("    if (!!element) {");
        sb.AppendLine("        element.innerHTML = linkify(element.innerHTML);");
        sb.AppendLine("    }");
        sb.AppendLine("}");

        sb.AppendLine("");
        // projectName is the section name without extension that SaveReport used to build the row
        // names. An empty or missing name returns early.
        sb.AppendLine("function ToggleMessageVisibility(projectName) {");
        sb.AppendLine("    if (!projectName || 0 === projectName.length) {");
        sb.AppendLine("        return;");
        sb.AppendLine("    }");

        sb.AppendLine("");
        // Toggling all three groups together keeps them in step: when the info rows appear, the
        // show row hides and the hide row appears, and the reverse on the next click.
        sb.AppendLine("    toggleTableRowsByName(\"MessageRowClass\" + projectName);");
        sb.AppendLine("    toggleTableRowsByName('MessageRowHeaderShow' + projectName);");
        sb.AppendLine("    toggleTableRowsByName('MessageRowHeaderHide' + projectName);");
        sb.AppendLine("}");

        sb.AppendLine("");
        sb.AppendLine("function ScrollToFirstVisibleMessage(projectName) {");
        sb.AppendLine("    if (!projectName || 0 === projectName.length) {");
        sb.AppendLine("        return;");
        sb.AppendLine("    }");

        sb.AppendLine("");
        sb.AppendLine("    // First try the 'Show messages' row");
        // The show row is tried first because it is the only visible row while infos are
        // collapsed. If it is hidden, the infos are expanded and the first info row is used
        // instead.
        sb.AppendLine("    if (!scrollToFirstVisibleRow('MessageRowHeaderShow' + projectName)) {");
        sb.AppendLine("        // Failed to find a visible row for 'Show messages', try an actual message row ");
        sb.AppendLine("        scrollToFirstVisibleRow('MessageRowClass' + projectName);");
        sb.AppendLine("    }");
        sb.AppendLine("}");
        return sb.ToString();
    }
}

/// <summary>
/// 存储节点日志
/// </summary>
internal class SectionLogger : IStorageLogger, IDisposable
{
    /// <summary>
    /// Started in the constructor and stopped only by Dispose; it measures how long the section was
    /// open.
    /// </summary>
    private readonly Stopwatch _stopwatch;

    /// <summary>
    /// Keeps increasing until Dispose stops the stopwatch, after which it stays at the final value.
    /// </summary>
    public long ElapsedMilliseconds => _stopwatch.ElapsedMilliseconds;

    /// <summary>
    /// 存储节点名字
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// 信息
    /// </summary>
    public IList<string> Infos { get; }

    /// <summary>
    /// 警告
    /// </summary>
    public IList<string> Warnings { get; }

    /// <summary>
    /// 异常警告
    /// </summary>
    public IList<StorageException> WarningExceptions { get; }

    /// <summary>
    /// 错误
    /// </summary>
    public IList<StorageException> Errors { get; }

    /// <summary>
    /// 存储节点日志
    /// </summary>
    /// <param name="name"></param>
    public SectionLogger(string name)
    {
        // All four lists start empty, so the reports can enumerate and count them without null
        // checks. The stopwatch starts last, so the time counts from the moment the section is
        // created.
        Name = name;
        Infos = new List<string>();
        Warnings = new List<string>();
        Errors = new List<StorageException>();
        WarningExceptions = new List<StorageException>();
        _stopwatch = new Stopwatch();
        _stopwatch.Start();
    }

    /// <summary>
    /// 输出信息
    /// </summary>
    /// <param name="msg"></param>
    public void Info(string msg)
    {
        // Messages are kept in call order and duplicates are kept. The HTML report shows them only
        // inside the collapsible info block.
        Infos.Add(msg);
    }

    /// <summary>
    /// 输出警告
    /// </summary>
    /// <param name="msg"></param>
    public void Warning(string msg)
    {
        // String warnings count toward the warning column and the warning icon in the summary
        // together with WarningExceptions.
        Warnings.Add(msg);
    }

    /// <summary>
    /// 输出警告异常
    /// </summary>
    /// <param name="exception"></param>
    public void Warning(StorageException exception)
    {
        // Kept separately from string warnings so the exception object is preserved, even though
        // the reports print only its Message.
        WarningExceptions.Add(exception);
    }

    /// <summary>
    /// 输出异常
    /// </summary>
    /// <param name="exception"></param>
    public void Error(StorageException exception)
    {
        // A single entry here is enough to give the section the error icon in the HTML summary.
        Errors.Add(exception);
    }

    /// <summary>
    /// 保存日志
    /// </summary>
    /// <param name="reportPath"></param>
    public void SaveReport(string reportPath)
    {
        // 单个节点的无法输出
    }

    /// <summary>
    /// Stopping the stopwatch fixes ElapsedMilliseconds. The message lists are left intact, so a
    /// disposed section still reports its contents.
    /// </summary>
    public void Dispose()
    {
        _stopwatch.Stop();
    }
}
