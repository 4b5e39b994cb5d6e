namespace Sytazo.Storage
{
    /// <summary>
    /// 针对 SaveInfo 而言储存的接口 
    /// </summary>
    /// <remarks>
    /// 储存数据有多种不同策略，如文本、图片、音视频等。 
    /// 当前设计思路是提供一个可储存（串行化）对象接口， 分发储存策略为各个可储存对象服务。 
    /// 因此可储存对象的数据储存规范应当在该接口下统一实现。 
    /// </remarks>
    public interface IStorableType
    {
        /// <summary>
        /// Deparse and Parse should be inverses so a value survives a round trip.
        /// </summary>
        StorableNode Deparse();
        void Parse(StorableNode node);
    }
}
