/*
 * Flag values giving where a caret sits within a document.
 */
using System;

namespace Sytazo.Paint
{
    /// <summary>
    /// Some values share bits: DocumentStart 0x0110 includes DocumentTop's 0x0100, and DocumentEnd
    /// 0x11000 includes DocumentBottom's 0x10000.
    /// </summary>
    [Flags]
    public enum CaretPosition
    {
        //文档中心处
        DocumentCenter = 0x0001,
        //文档开始处
        DocumentStart = 0x0110,
        //文档顶端
        DocumentTop = 0x0100,
        //文档末端
        DocumentEnd = 0x11000,
        //文档底部
        DocumentBottom = 0x10000
    }
}
