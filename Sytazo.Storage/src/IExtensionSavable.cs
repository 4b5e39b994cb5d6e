/*
 * Fills an existing SaveInfo passed by reference instead of returning a new one, and restores
 * state from a SaveInfo.
 */
namespace Sytazo.Storage;

/// <summary>
/// 拓展储存接口，支持ISavable。
/// <para>对ExtensionSavable的拓展，ExtensionSavable与Extension中，向SaveInfo赋值均为引用传递，不需要SetSaveInfo以及GetSaveInfo</para>
/// </summary>
/// <typeparam name="T"></typeparam>
public interface IExtensionSavable<T> : ISavable where T : SaveInfo
{
    void GetSaveInfo(ref T saveInfo);

    void SetSaveInfo(T saveInfo);
}
