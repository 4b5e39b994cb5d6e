/*
 * Logs info, warnings and errors, optionally with an exception, from static members.
 */
using System;

namespace Sytazo.Storage.Log;
/// <summary>
/// 静态成员的log接口
/// </summary>
public interface IStorageStaticLogger
{
    void Info(string message);
    void Warning(string message);
    void Warning(string message, Exception ex);
    void Error(string message);
    void Error(string message, Exception ex);
    
}
