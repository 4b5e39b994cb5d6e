/*
 * Notifying operation tagged with IApplicationOperationBase, which the normalizing insert filter
 * accepts.
 */
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations;


public class ApplicationOperationBase : NotifyOperation, IApplicationOperationBase
{
}
