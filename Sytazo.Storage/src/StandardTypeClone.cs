/*
 * Deep-copies storable objects by serializing them to a storable node and parsing the node back.
 * DeepClone wraps the object in a CloneItemSaveInfo and turns it into a node. It then reads the
 * node back with a type hint and unwraps the copy. The parser is built once in the static
 * constructor from a SaveInfoManager loaded with the assembly that defines StorableNode. The
 * nested parser subclass only exposes the base parser's node methods.
 */
using Sytazo.Storage.Standard;
using System;

namespace Sytazo.Storage
{
    public static class StandardTypeClone
    {
        #region Public Methods

        /// <summary>
        /// 深拷贝
        /// </summary>
        public static T DeepClone<T>(this T obj) where T : IStorableType
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            var cloneItemSaveInfo = new CloneItemSaveInfo()
            {
                Item = obj
            };
            var node = Parser.DeparseStorableNode(cloneItemSaveInfo);

            // The type hint is widened to the base type for subclasses of Brush, Geometry and
            // Region; any other T is passed as it is. Example: a subclass of Brush is parsed with
            // typeof(Brush) as the hint.
            var nodeType = typeof(T);
            //关键点：这里修复了多态的问题
            if (nodeType.IsSubclassOf(typeof(Brush)))
            {
                nodeType = typeof(Brush);
            }
            else if (nodeType.IsSubclassOf(typeof(Geometry)))
            {
                nodeType = typeof(Geometry);
            }
            else if (nodeType.IsSubclassOf(typeof(Region)))
            {
                nodeType = typeof(Region);
            }
            var saveInfo = Parser.ParseStorableNode(node, nodeType);
            if (saveInfo == null)
            {
                throw new NotSupportedException($"Can not parse {typeof(T)}({node.Name});");
            }

            // The cast assumes the parser returned a CloneItemSaveInfo whose Item is a T;
            // otherwise an InvalidCastException is thrown.
            return (T)((CloneItemSaveInfo)saveInfo).Item;
        }

        #endregion Public Methods

        #region Private Fields

        /// <summary>
        /// One parser shared by every call, created once by the static constructor.
        /// </summary>
        private static readonly CloneXmlCompoundDocumentSaveInfoParser Parser;

        #endregion Private Fields

        #region Constructors

        static StandardTypeClone()
        {
            var saveInfoManager = new SaveInfoManager();
            saveInfoManager.Load(new[] { typeof(StorableNode).Assembly });

            Parser = new CloneXmlCompoundDocumentSaveInfoParser(saveInfoManager, new CompoundDocumentReferenceManager());
        }

        #endregion Constructors

        #region Public Classes

        /// <summary>
        /// Wrapper that gives the round trip a root node, with the cloned object held in its Item
        /// member.
        /// </summary>
        [SaveInfoContract("TypeCloneItem")]
        public class CloneItemSaveInfo : SaveInfo
        {
            #region Public Properties

            [SaveInfoMember("Item")]
            public object Item { get; set; }

            #endregion Public Properties
        }

        #endregion Public Classes

        #region Private Classes

        private class CloneXmlCompoundDocumentSaveInfoParser : XmlCompoundDocumentSaveInfoParser
        {
            #region Public Constructors

            public CloneXmlCompoundDocumentSaveInfoParser(ISaveInfoManager saveInfoManager) : base(saveInfoManager)
            {
            }

            public CloneXmlCompoundDocumentSaveInfoParser(ISaveInfoManager saveInfoManager, IReferenceManager referenceManager) : base(saveInfoManager, referenceManager)
            {
            }

            #endregion Public Constructors

            #region Public Methods

            public SaveInfo ParseStorableNode(StorableNode node)
            {
                return ParseNode(node);
            }

            public SaveInfo ParseStorableNode(StorableNode node, Type givenPropertyType)
            {
                return ParseNode(node, givenPropertyType);
            }

            public StorableNode DeparseStorableNode(SaveInfo saveInfo)
            {
                return DeparseNode(saveInfo);
            }

            #endregion Public Methods
        }

        #endregion Private Classes
    }
}
