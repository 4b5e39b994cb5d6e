/*
 * Collects events into one batch task. Its payload is a single Body holding every collected event,
 * sent with the shared launch and header. BriviroAnalytics builds it from a copy of its buffered
 * events.
 */
using System.Collections.Generic;
using Briviro.Utils;

namespace Briviro
{
    public class BatchEventTaskItem : TaskItem, IEventGroup
    {
        private readonly IList<BodyEvent> _bodyEvents;

        public int Count
        {
            get { return _bodyEvents.Count; }
        }

        public BatchEventTaskItem()
            : this(null)
        {
        }

        /// <summary>
        /// A null list falls back to a new empty list, so Count, Add and Clear never meet null.
        /// </summary>
        public BatchEventTaskItem(IList<BodyEvent> bodyEvents)
        {
            _bodyEvents = bodyEvents ?? new List<BodyEvent>();
        }
        

        public void Add(BodyEvent bodyEvent)
        {
            _bodyEvents.Add(bodyEvent);
        }
        
        protected override byte[] GetData()
        {
            var dataItem = new Body<BodyEvent>(_bodyEvents);
            return JsonUtil.ToJson(new Data<Body<BodyEvent>>(Launch, Header, dataItem));
        }

        public void Clear()
        {
            _bodyEvents.Clear();
        }
    }
}
