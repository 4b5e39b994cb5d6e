/*
 * Maps message ids to one template instance for each class carrying MessageAttribute in an
 * assembly. Load throws on a duplicate id or on a class that can't be instantiated, while TryLoad
 * skips such classes; both return the number of entries added. BasicMessageParser uses the stored
 * template only for its type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Sytazo.Pipe.Protocol
{
    public class MessageLoader : IMessageLoader
    {
        private readonly IDictionary<int, IMessage> _messageDicts = new Dictionary<int, IMessage>();

        public int TryLoad(Assembly assembly)
        {
            return Load(assembly, true);
        }

        public int Load(Assembly assembly)
        {
            return Load(assembly, false);
        }

        private int Load(Assembly assembly, bool ignoreError)
        {
            var messageCount = 0;

            foreach (var item in assembly.GetTypes().Where(type => AttributeUtility<MessageAttribute>.IsDefined(type, false))
                .Select(type => new { type, attr = AttributeUtility<MessageAttribute>.GetFirstCustomAttribute(type, false) })
                .Select(e => new { e.type, e.attr }))
            {
                try
                {
                    // Needs a parameterless constructor; the instance is created before the
                    // duplicate check.
                    var message = (IMessage)Activator.CreateInstance(item.type);
                    if (!_messageDicts.ContainsKey(item.attr.Id))
                    {
                        _messageDicts.Add(item.attr.Id, message);
                        messageCount++;
                    }
                    else
                    {
                        if (ignoreError) continue;
                        // This ArgumentException is caught by the catch below, so callers of Load
                        // see the generic load error message instead.
                        throw new ArgumentException(string.Format("The message of the id for {0} already exists", item.attr.Id));
                    }
                }
                catch (Exception)
                {
                    if (ignoreError) continue;
                    throw new Exception(string.Format("The message of the id for {0} cann't load", item.attr.Id));
                }
            }
            return messageCount;
        }

        public IMessage GetMessage(int id)
        {
            if (!_messageDicts.ContainsKey(id)) return null;
            return _messageDicts[id];
        }

        public bool TryGetMessage(int id, out IMessage message)
        {
            if (_messageDicts.ContainsKey(id))
            {
                message = _messageDicts[id];
                return true;
            }
            message = null;
            return false;
        }
    }
}
