/*
 * Identity token for one stacking level; each instance gets a fresh GUID string as its Id and is
 * compared by reference.
 */
using System;

namespace Sytazo.Paint.Framework.Level
{
    /// <summary>
    ///     等级关系
    /// </summary>
    public class LevelInfo
    {
        private readonly string id;

        public LevelInfo()
        {
            id = Guid.NewGuid().ToString();
        }

        public string Id => id;
    }
}
