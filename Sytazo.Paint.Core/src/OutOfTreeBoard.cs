/*
 * Hosts a single transparent Slide inside its own Board, outside any visual tree, and rebuilds
 * that slide's contents from a list of SaveInfo records. Saving through ISavable and loading from
 * a single SaveInfo both throw, so the list overload is the only way to fill it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows;
using System.Windows.Markup;
using Sytazo.Paint;
using System.Diagnostics.Contracts;
using Sytazo.IO;
using Sytazo.Windows.Storage;
using System.Windows.Controls;
using Sytazo.Windows.Controls;
namespace Sytazo.Paint
{
    /// <summary>
    /// 包含一个白板的画布
    /// </summary>
    public class OutOfTreeBoard : DispatcherObject, ISavable
    {
        public OutOfTreeBoard()
        {
            _slide = new Slide { Background = Brushes.Transparent };
            // The board gets the slide as its only page, and _slide keeps a direct reference for
            // the Slide property and for loading.
            _board = new Board(new[] { _slide });
        }

        private Board _board;
        private readonly Slide _slide;

        public Slide Slide
        {
            get
            {
                return _slide;
            }
        }

        SaveInfo ISavable.GetObjectData()
        {
            throw new NotSupportedException();
        }

        [Obsolete("尚未实现")]
        public void SetObjectData(SaveInfo info)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 从 SaveInfo 对象填充
        /// </summary>
        /// <param name="info"></param>
        public void SetObjectData(IEnumerable<SaveInfo> info)
        {
            // Both the visual children and the element collection are cleared first, so loading
            // replaces the contents instead of appending to them.
            _slide.Canvas.Children.Clear();
            _slide.Canvas.ElementCollection.Clear();
            foreach (var v in info.Select(x => x.ToElement()))
            {
                _slide.Add(v);
            }
        }
    }
}
