/*
 * Names a service's lifecycle states, ordered from None to Faulted.
 */
namespace Sytazo.IPC.Framework
{
    public enum ServiceState
    {
        /// <summary>
        /// None is zero, so unassigned fields default to it.
        /// </summary>
        None,
        Created,
        Opening,
        Opened,
        Closing,
        Closed,
        Faulted
    }
}
