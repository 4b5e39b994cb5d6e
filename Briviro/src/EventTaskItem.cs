/*
 * A task for a single event: the event is wrapped in a one-element array body and sent with the
 * shared launch and header.
 */
#region

using Briviro.Utils;

#endregion

namespace Briviro
{
    /// <summary>
    ///     普通事件
    /// </summary>
    public class EventTaskItem<T> : TaskItem where T : BodyEvent
    {
        #region Member Variables And Constructor

        /// <summary>
        ///     普通事件
        /// </summary>
        /// <param name="bodyEvent">事件</param>
        public EventTaskItem(T bodyEvent)
        {
            _bodyEvent = bodyEvent;
        }

        private readonly T _bodyEvent;

        #endregion

        protected override byte[] GetData()
        {
            // This is the same list-based Body used for batches, holding one element.
            var dataItem = new Body<T>(new[] { _bodyEvent });
            return JsonUtil.ToJson(new Data<Body<T>>(Launch, Header, dataItem));
        }
    }
}
