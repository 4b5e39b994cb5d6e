/*
 * Returns factories rather than instances, so each initializer is built only when its factory is
 * invoked.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 表示白板初始化器的收集器。
    /// </summary>
    public interface IPaintInitializerCollector
    {
        IEnumerable<Func<IPaintInitializer>> Collect(IPaintInitializerCollectionContext context);
    }
}
