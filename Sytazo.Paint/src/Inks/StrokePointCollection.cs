/*
 * Input-detail list that outside code sees as read-only but that can still grow through Add, which
 * writes to the protected Items list. Adding a StylusPoint records it together with the current
 * tick count.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Sytazo.Paint.Inks
{
    public class StrokePointCollection : ReadOnlyCollection<StrokePointDetails>
    {
        public StrokePointCollection() : base(new List<StrokePointDetails>())
        {
        }

        /// <summary>
        /// 将一个点添加到末尾
        /// </summary>
        public void Add(StylusPoint point)
        {
            // The details are created now, so their tick count marks the moment this point is
            // added.
            Items.Add(new StrokePointDetails(point));
        }

        /// <summary>
        /// 将一个点添加到末尾
        /// </summary>
        internal void Add(StrokePointDetails point)
        {
            Items.Add(point);
        }
    }
}
