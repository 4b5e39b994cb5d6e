/*
 * Enumerates application kinds; Unknow, the first member, is the default value zero.
 */
namespace Sytazo.EasiNote.Pipe
{
    public enum AppFlag
    {
        Unknow,
        VelsatecLink,
        EasiNote
    }
}
