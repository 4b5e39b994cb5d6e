/*
 * Carries the saved state of a container together with its child element save infos, with each
 * property mapped to a serialized member through its attribute. Enumerating it yields the
 * children, or nothing when the list is null, and cloning replaces each child with its clone.
 */
using System.Collections;
using System.Collections.Generic;
using Sytazo.Paint.Framework;
using Sytazo.Storage;

namespace Sytazo.Paint.UI;

[SaveInfoContract("View", Description = "用户界面")]
public class UIContainerSaveInfo : ElementSaveInfo, IEnumerable<ElementSaveInfo>, IInteractionScope
{
    private string localId;

    /// <summary>
    /// 获取或设置元素本地 Id。
    /// </summary>
    [SaveInfoMember("LocalId", Description = "元素内部引用 Id，创建后不会变化，可能为空。")]
    public string? LocalId
    { 
        get => localId;
        set => localId = value;
    }

    private LayoutType layoutType;

    /// <summary>
    /// 获取或设置布局类型。
    /// </summary>
    [SaveInfoMember("LayoutType", DefaultValue = LayoutType.Default,Description = "布局类型")]
    public LayoutType LayoutType 
    { 
        get => layoutType;
        set => layoutType = value;
     }

    /// <summary>
    /// Nullable, so an unset value can be told apart from any explicit set of transforms.
    /// </summary>
    private PermittedTransforms? permittedTransform;

    /// <summary>
    /// 获取或设置允许的变换方式。
    /// </summary>
    [SaveInfoMember("PermittedTransforms", Description = "指定元素允许执行的变换类型")]
    public PermittedTransforms? PermittedTransform 
    { 
        get => permittedTransform;
        set => permittedTransform = value;
    }

    private bool isHidden = false;

    /// <summary>
    /// 获取或者设置一个值，此值指示此次提交的容器是否隐藏。
    /// </summary>
    /// <value>如果容器为隐藏则为 <c>True</c>，否则为 <c>False</c>。</value>
    [SaveInfoMember("IsHidden", DefaultValue = false,Description = "元素是否隐藏")]
    public bool IsHidden 
    { 
        get => isHidden; 
        set => isHidden = value; 
    }
    /// <summary>
    /// Marked required for storage but can still be null in memory; cloning and enumeration both
    /// check for null.
    /// </summary>
    private IList<ElementSaveInfo> elements;

    /// <summary>
    /// 获取或设置组合的元素。
    /// </summary>
    [SaveInfoMember("Elements", Description = "组合的元素",IsRequired = true)]
    public IList<ElementSaveInfo> Elements 
    { 
        get => elements;
        set => elements = value;
     }

    protected override ElementSaveInfo CloneElement()
    {
        // Each entry is overwritten in place with the result of its Clone, and this same instance
        // is returned; a null list is left as it is.
        if (Elements is not null)
        {
            for (int i = 0, n = Elements.Count; i < n; i++)
            {
                Elements[i] = Elements[i].Clone();
            }
        }

        return this;
    }

    #region IEnumerable

    IEnumerator<ElementSaveInfo> IEnumerable<ElementSaveInfo>.GetEnumerator()
    {
        // A null list gives an empty enumerator instead of throwing.
        return Elements?.GetEnumerator() ?? new List<ElementSaveInfo>().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return Elements?.GetEnumerator() ?? new ElementSaveInfo[] { }.GetEnumerator();
    }

    #endregion
}
