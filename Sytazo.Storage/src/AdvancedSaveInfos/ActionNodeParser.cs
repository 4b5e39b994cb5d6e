/*
 * Converts ActionType values to and from storage nodes. Parsing decodes a type name from the
 * node's string value, builds that type through TypeFactory and lets the instance read the node.
 * Deparsing writes the value's encoded form as the Value of one new child node.
 */
using System;
using System.Reflection;
using Sytazo.Storage.Standard;

namespace Sytazo.Storage.AdvancedSaveInfos
{
    public class ActionNodeParser : StorableNodeParserBase<ActionType>
    {
        protected override ActionType DoParse(StorableNode node, Type type, PropertyInfo property)
        {
            // A decoded name that TypeFactory cannot build raises UnknownStorageNodeException
            // instead of returning null.
            if (!TypeFactory.TryCreate(ActionType.DecodeName(node.StringValue), out ActionType action))
            {
                throw new UnknownStorageNodeException(type, node);
            }

            action.Parse(node);
            return action;
        }

        protected override void DoDeparse(string name, ActionType value, StorableNode node, PropertyInfo property)
        {
            var methodName = value.Encode();
            node.AddChild(new StorableNode(name)
            {
                Value = methodName, IsDeltaSupported = property == null || property.GetMemberIsDeltaSupported(),
                IsStorableType = true,
            });
        }
    }
}
