using Sytazo.Documents;
using Sytazo.Paint.Framework.Extensions;

namespace Sytazo.Paint.Framework.Operations;


/// <summary>
/// Marker base that makes an operation pass the normalization filter as application-level.
/// </summary>
public class ApplicationOperationBase : NotifyOperation, IApplicationOperationBase
{
}
