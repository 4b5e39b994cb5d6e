/*
 * Defines the save-info contracts for the metadata file. MetadataFileSaveInfo is the root parsed
 * from SaveInfoMetadataFile.xml and holds a list of MetadataSaveInfo entries. Each entry describes
 * one contract by name, friendly name, type and fallback type. Contract and member names come from
 * MetadataContext constants, so the stored element names follow those constants.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;


namespace Sytazo.Storage
{
    /// <summary>
    /// 存储元数据的文件名
    /// </summary>
    [SaveInfoContract(MetadataContext.MetadataFileName, Description = "存储元数据的描述")]
    public class MetadataFileSaveInfo : SaveInfo
    {
        /// <summary>
        /// 元数据信息集
        /// </summary>
        [SaveInfoMember(MetadataContext.MetadataContract)]
        public IList<MetadataSaveInfo> Metadata { get; set; }
    }

    /// <summary>
    /// 存储元数据的合约
    /// </summary>
    [SaveInfoContract(MetadataContext.MetadataContract)]
    public class MetadataSaveInfo : SaveInfo
    {
        /// <summary>
        /// SaveInfo 合约名称
        /// </summary>
        [SaveInfoMember(MetadataContext.SaveInfoName)]
        public string Name { get; set; }

        /// <summary>
        /// SaveInfo 友好名称
        /// </summary>
        [SaveInfoMember(MetadataContext.SaveInfoFriendlyName)]
        public string FriendlyName { get; set; }

        /// <summary>
        /// SaveInfo 类型
        /// </summary>
        [SaveInfoMember(MetadataContext.SaveInfoType)]
        public SaveInfoType Type { get; set; }

        /// <summary>
        /// Fallback时回到的SaveInfo
        /// </summary>
        [SaveInfoMember(MetadataContext.FallbackSaveInfo)]
        public string FallbackType { get; set; }
        
        /// <summary>
        /// Declaring the name constructor removes the implicit parameterless one, so this declares
        /// it explicitly for creation without arguments.
        /// </summary>
        public MetadataSaveInfo()
        {
            
        }
        
        /// <summary>
        /// Sets only Name, which is the key used by MetadataComparer and SaveInfoMetadataManager.
        /// </summary>
        public MetadataSaveInfo(string name)
        {
            Name = name;
        }
    }
}
