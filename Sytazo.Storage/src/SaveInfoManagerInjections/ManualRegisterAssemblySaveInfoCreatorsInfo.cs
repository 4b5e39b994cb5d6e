/*
 * Two immutable value types that carry registration data. One pairs an assembly with the save-info
 * creators it provides. The other pairs a save-info type with its contract attribute and a factory
 * delegate that builds new instances. Neither constructor checks its arguments for null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Sytazo.Storage.SaveInfoManagerInjections
{
    public readonly struct ManualRegisterAssemblySaveInfoCreatorsInfo
    {
        #region Public Constructors

        public ManualRegisterAssemblySaveInfoCreatorsInfo(Assembly registerAssembly, IEnumerable<SaveInfoCreatorInfo> saveInfoCreatorInfoList)
        {
            RegisterAssembly = registerAssembly;
            SaveInfoCreatorInfoList = saveInfoCreatorInfoList;
        }

        #endregion Public Constructors

        #region Public Properties

        public Assembly RegisterAssembly { get; }

        /// <summary>
        /// The sequence is stored by reference as given, so a lazy sequence is enumerated again
        /// each time it is read.
        /// </summary>
        public IEnumerable<SaveInfoCreatorInfo> SaveInfoCreatorInfoList { get; }

        #endregion Public Properties
    }

    public readonly struct SaveInfoCreatorInfo
    {
        #region Public Constructors

        public SaveInfoCreatorInfo(Type saveInfoType, SaveInfoContractAttribute saveInfoContractAttribute, Func<SaveInfo> creator)
        {
            SaveInfoType = saveInfoType;
            SaveInfoContractAttribute = saveInfoContractAttribute;
            Creator = creator;
        }

        #endregion Public Constructors

        #region Public Properties

        public Type SaveInfoType { get; }

        public SaveInfoContractAttribute SaveInfoContractAttribute { get; }

        /// <summary>
        /// Delegate that builds a new SaveInfo of SaveInfoType when called.
        /// </summary>
        public Func<SaveInfo> Creator { get; }

        #endregion Public Properties
    }
}
