/*
 * Holds a data-contract type that serializes a name and a version under the JSON keys name and
 * version.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace Briviro
{
    internal class BriviroAnalyzeData
    {
        #region Nested type: CompetitorsEventKeyValue

        [DataContract]
        public class CompetitorsEventKeyValue
        {
            #region Constructors

            /// <summary>
            /// Both fields are public and set here; Order puts name before version in serialized
            /// output.
            /// </summary>
            public CompetitorsEventKeyValue(string name, string version)
            {
                Name = name;
                Version = version;
            }

            #endregion

            #region Properties

            [DataMember(Order = 0, Name = "name")]
            public string Name;

            /// <summary>
            /// App版本
            /// </summary>
            [DataMember(Order = 1, Name = "version")]
            public string Version;

            #endregion
        }

        #endregion
    }
}
