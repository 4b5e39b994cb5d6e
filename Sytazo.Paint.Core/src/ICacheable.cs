/*
 * Declares two parameterless members, Cache and LoadCache, for implementing types.
 */
namespace Sytazo.Paint
{
    public interface ICacheable
    {
        void LoadCache();
        void Cache();
    }
}
