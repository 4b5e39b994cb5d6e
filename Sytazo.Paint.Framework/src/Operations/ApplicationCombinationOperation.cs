/*
 * Application-level combination operation that starts with no child operations; its interface
 * marks it as application scope.
 */
using System;
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations;

public class ApplicationCombinationOperation : CombinationOperation, IApplicationOperationBase
{
    public ApplicationCombinationOperation() : base(Array.Empty<IOperation>())
    {
    }
}
