namespace Sytazo.Storage.AdvancedSaveInfos
{
    /// <summary>
    /// 高级存储信息元数据
    /// </summary>
    [SaveInfoContract(AdvancedSaveInfo.ContractName)]
    public class AdvancedSaveInfoMetadata : SaveInfo
    {
        /// <summary>
        /// 是否支持未知节点回退
        /// </summary>
        [SaveInfoMember(nameof(SupportsFallback))]
        public bool SupportsFallback { get; set; }

        /// <summary>
        /// 节点重要级别
        /// </summary>
        [SaveInfoMember(nameof(ImportanceLevel))]
        public NodeImportanceLevel? ImportanceLevel { get; set; }

        /// <summary>
        /// 节点名称，优先级比元素名称高，用于处理跨程序对象使用同一节点，例如程序A和程序B都需要处理节点类型NodeElement，
        /// 但程序B和程序A处理后具备了不同的行为（程序B会将A无法处理的节点放到另一个NodeElement中），并最终导致该节点无法被程序A正确处理，
        /// 此时程序A可利用该属性将无法处理的节点额外放置到一个自定义NodeElement std:A-Unknown中，使得节点可以留给程序B处理
        /// </summary>
        [SaveInfoMember(nameof(NodeName))]
        public string? NodeName { get; set; }
    }
}
