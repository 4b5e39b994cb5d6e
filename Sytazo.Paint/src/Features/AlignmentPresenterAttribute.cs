/*
 * Marks an AlignmentData class with the presenter type that draws it, as AlignmentLine and
 * AlignmentSpacing do. Only null is rejected. The type is stored as given and read back through
 * the internal PresenterType.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using System;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 指定对齐辅助线的呈现器。
    /// </summary>
    /// <seealso cref="Attribute" />
    [AttributeUsage( AttributeTargets.Class )]
    public sealed class AlignmentPresenterAttribute : Attribute
    {
        private readonly Type _type;

        internal Type PresenterType => _type;

        /// <param name="type">一个继承于<see cref="AlignmentPresenter"/>的对齐辅助线呈现器。</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="type"/> 为空。</exception>
        public AlignmentPresenterAttribute( [NotNull] Type type )
        {
            if ( type is null )
            {
                throw new ArgumentNullException( nameof( type ) );
            }

            _type = type;
        }
    }
}
