/*
 * Parses the XML parts of an unpacked PowerPoint Open XML package with LINQ to XML. It reads three
 * kinds of part: a slide's relationships file becomes an Id-to-Target map, the extended-properties
 * part becomes a PowerPointVersion, and a slide part becomes numbered picture and media entries.
 * The methods share no state, and each call loads its own file. The picture and media readers
 * return relationship Ids (r:embed, r:link), which are the keys that ReadSlideRels maps to targets
 * for the same slide's rels file.
 */
using System;
using System.Collections.Generic;
using Sytazo.Office.OfficeShow.Mode;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Sytazo.EasiNote.Office.PowerPointAnalyser
{
    /// <summary>
    /// Stateless and all static. Load failures such as a missing file or malformed XML reach the
    /// caller as XDocument or XElement exceptions.
    /// </summary>
    internal class OpenXmlAnalysis
    {
        /// <summary>
        /// 读取Rels Xml
        /// </summary>
        /// <param name="xmlName">rel的路径</param>
        /// <param name="condition">条件(未使用)</param>
        /// <returns></returns>
        public static Dictionary<string, string> ReadSlideRels(string xmlName, string condition = "/media/image")
        {
            // Every child of the root counts as a relationship, whatever its type, so layouts,
            // links and media all end up in the map.
            XDocument xDoc = XDocument.Load(xmlName);
            //返回值
            var dic = new Dictionary<string, string>();
            //遍历所有关系
            foreach (XElement element in xDoc.Root.Elements())
            {                 
                // If a relationship lacks a Target or Id attribute, Attribute returns null and
                // .Value throws NullReferenceException.
                String target = element.Attribute("Target").Value; //Target
                String id = element.Attribute("Id").Value; //Id
                // Only %20 is decoded and other escapes stay as they are, e.g.
                // ../media/a%20b%281%29.png becomes ../media/a b%281%29.png.
                target = target.Replace("%20", " "); //把空格替换一下
                // Add throws ArgumentException on a repeated Id, so duplicate Ids fail the whole
                // call.
                dic.Add(id, target);
            }

            return dic;
        }

        /// <summary>
        /// 读取PPT Xml
        /// </summary>
        /// <param name="xmlName">ppt的路径</param>
        /// <returns>对应的PPT版本</returns>
        public static PowerPointVersion ReadPowerPointVersion(string xmlName)
        {
            XNamespace ns = "http://schemas.openxmlformats.org/officeDocument/2006/extended-properties";
            // The default also covers a missing AppVersion and any other value, e.g. 16.0000 gives
            // Ppt2010.
            var version = PowerPointVersion.Ppt2010;
            //获取xml
            XElement xEle = XElement.Load(xmlName);
            var key = ns + "AppVersion";
            // Element searches only direct children of the root, so AppVersion must sit
            // immediately under it.
            XElement bNode = xEle.Element(key);
            if (bNode != null)
            {
                string v = bNode.Value;
                // The match is exact, so 12.0 or 12.0000 with surrounding whitespace keeps the
                // default.
                if (v.Equals("12.0000")) version = PowerPointVersion.Ppt2007;
                if (v.Equals("14.0000")) version = PowerPointVersion.Ppt2010;
                if (v.Equals("15.0000")) version = PowerPointVersion.Ppt2013;
            }

            return version;
        }

        /// <summary>
        /// Numbers the slide's p:pic elements from 1 in document order, skipping any whose cNvPr
        /// has a click hyperlink; each value is the blip's r:embed Id. E.g. plain picture, media
        /// picture, plain picture gives {1: first embed, 2: third embed}.
        /// </summary>
        public static Dictionary<int, string> ReadSlidePictures(string xmlName)
        {
            XNamespace aNs = "http://schemas.openxmlformats.org/drawingml/2006/main";
            XNamespace rNs = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            XNamespace pNs = "http://schemas.openxmlformats.org/presentationml/2006/main";

            XDocument sldDoc = XDocument.Load(xmlName);

            var picKey = pNs + "pic";
            var blipFillKey = pNs + "blipFill";
            var blipKey = aNs + "blip";
            var embedKey = rNs + "embed";
            var nvPicPrKey = pNs + "nvPicPr";
            var cNvPrKey = pNs + "cNvPr";
            var hlinkClickKey = aNs + "hlinkClick";


            // The lambda captures index and advances it only as the lazy query is enumerated after
            // Where, so only kept pictures use up numbers; a second enumeration would continue
            // counting from where the first stopped.
            int index = 1;
            // These element chains throw NullReferenceException if a p:pic lacks nvPicPr/cNvPr,
            // blipFill/blip or r:embed.
            var imgIter =
                sldDoc.Descendants(picKey)
                .Where(picture => picture.Element(nvPicPrKey).Element(cNvPrKey).Element(hlinkClickKey) == null)
                    .Select(picture => new
                    {
                        Index = index++,
                        Embed = picture.Element(blipFillKey).Element(blipKey).Attribute(embedKey).Value
                    });
            var dic = new Dictionary<int, string>();
            // Indices are produced uniquely, so Add cannot collide here.
            foreach (var pic in imgIter)
                dic.Add(pic.Index, pic.Embed);

            return dic;
        }
       
        /// <summary>
        /// 解析返回值为
        /// int: 第几个多媒体, 1开始
        /// string: 以*分隔的
        /// 1视频, 0:音频
        /// vedio or audio link
        /// 实际指向的多媒体
        /// 多媒体的名字
        /// </summary>
        /// <param name="xmlName">xml名字</param>
        /// <returns></returns>
        public static Dictionary<int, string> ReadSlideMedias(string xmlName)
        {
            XNamespace aNs = "http://schemas.openxmlformats.org/drawingml/2006/main";
            XNamespace rNs = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            XNamespace pNs = "http://schemas.openxmlformats.org/presentationml/2006/main";
            XDocument sldDoc = XDocument.Load(xmlName);
            //picture key
            var picKey = pNs + "pic";
            //blipFill key    
            var blipFillKey = pNs + "blipFill";
            //blip key
            var blipKey = aNs + "blip";
            //嵌入资源
            var embedKey = rNs + "embed";
            //nvPicPr key
            var nvPicPrKey = pNs + "nvPicPr";
            //cNvPr key
            var cNvPrKey = pNs + "cNvPr";
            //hlink key
            var hlinkClickKey = aNs + "hlinkClick";
            //nvpr key
            var nvPrKey = pNs + "nvPr";
            //video key
            var videoFileKey = aNs + "videoFile";
            //audio key
            var audioFileKey = aNs + "audioFile";
            //有链接的视频地址
            var linkKey = rNs + "link";
            // Media get their own numbering from 1, independent of ReadSlidePictures. They are
            // p:pic elements that have a click hyperlink and a videoFile or audioFile under nvPr;
            // when both are present, the video wins.
            int index = 1;
            //筛选出所有多媒体元素
            var imgIter =
                sldDoc.Descendants(picKey)
                .Where(picture => picture.Element(nvPicPrKey).Element(cNvPrKey).Element(hlinkClickKey) != null
                    && (picture.Element(nvPicPrKey).Element(nvPrKey).Element(videoFileKey) != null
                        || picture.Element(nvPicPrKey).Element(nvPrKey).Element(audioFileKey) != null))
                    .Select(picture => new //select投射
                    {
                        Index = index++, //第几个多媒体
                        IsVideo = picture.Element(nvPicPrKey).Element(nvPrKey).Element(videoFileKey) != null,
                        DefaultEmbed = picture.Element(nvPicPrKey).Element(nvPrKey).Element(videoFileKey) != null ? picture.Element(nvPicPrKey).Element(nvPrKey).Element(videoFileKey).Attribute(linkKey).Value : picture.Element(nvPicPrKey).Element(nvPrKey).Element(audioFileKey).Attribute(linkKey).Value, //视频或音频的链接
                        Embed = picture.Element(blipFillKey).Element(blipKey).Attribute(embedKey).Value, //嵌入资源
                        MediaName = picture.Element(nvPicPrKey).Element(cNvPrKey).Attribute("name").Value, //音乐或视频的名字
                    });
            // A videoFile or audioFile without an r:link attribute makes the enumeration below
            // throw NullReferenceException.
            var dic = new Dictionary<int, string>(); //返回值
            foreach (var pic in imgIter)
            {
                // Fields are joined with '*', e.g. a video with link rId3, blip rId4 and name
                // Movie 1 gives 1*rId3*rId4*Movie 1.
                string v = (pic.IsVideo ? "1*" : "0*") + pic.DefaultEmbed + "*";
                dic.Add(pic.Index, v + pic.Embed + "*" + pic.MediaName);
            }
            return dic;
        }
    }


}
