/*
 * Holds fixed message ids, such as the one TargetedMessage declares in its MessageAttribute.
 */
namespace Sytazo.Pipe.Protocol
{
    internal class SpecificMessageIds
    {
        public const int TargetedMessage = 9902;
    }
}
