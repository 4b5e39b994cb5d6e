using System;
using System.ComponentModel.Composition;
using Sytazo.EasiNote.Foundation.Interface;

namespace Sytazo.EasiNote.Foundation.Attributes
{
    /// <summary>
    /// The kind of a utility, which says where the program offers it.
    /// </summary>
    public enum UtilitiesType
    {
        /// <summary>
        /// A utility that puts something on the board.
        /// </summary>
        Painting,
    }

    /// <summary>
    /// The metadata view of a <see cref="UtilitiesExportAttribute"/>.
    /// </summary>
    public interface IUtilitiesMetadata
    {
        Type UtilitiesClass { get; }

        UtilitiesType Type { get; }
    }

    /// <summary>
    /// Exports a <see cref="UtilitiesBase"/> to MEF, with its class and kind as metadata.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class UtilitiesExportAttribute : ExportAttribute, IUtilitiesMetadata
    {
        public UtilitiesExportAttribute(Type utilitiesClass)
            : base(typeof(UtilitiesBase))
        {
            UtilitiesClass = utilitiesClass;
        }

        public Type UtilitiesClass { get; }

        public UtilitiesType Type { get; set; }
    }
}
