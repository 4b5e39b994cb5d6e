/*
 * Internal board operation spanning several slides, listed by id in read-only form.
 */
using System.Collections.Generic;

namespace Sytazo.Paint.Framework.Operations
{
    interface ISlidesOperationBase : IBoardOperationBase
    {
        IReadOnlyList<string> SlideIdList { get; }
    }
}
