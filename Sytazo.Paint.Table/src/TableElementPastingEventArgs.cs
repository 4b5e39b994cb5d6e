using System.Windows.Forms;

using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Table;

/// <summary>
/// 表格元素粘贴事件的的相关参数。
/// </summary>
public readonly record struct TableElementPastingArgs(IDataObject DataObject, TableSaveInfo TableSaveInfo, TextSaveInfo TextSaveInfo);

/// <summary>
/// 表格元素粘贴事件处理过滤后，又交给下一个处理器过滤的时候各种值的记录。
/// </summary>
/// <param name="CanPaste">是否可以粘贴此表格。</param>
/// <param name="CanContinueFilter">
/// 是否可以继续执行其它粘贴处理器。
/// 该字段为 <see langword="true"/> 时，
/// 意味着该表格可以被粘贴，且可以将该表格交由其它处理器执行，进一步增加其它的处理内容；
/// 如果为 <see langword="true"/>，且其它处理器并未抛出相关异常，
/// 那么 <paramref name="TableSaveInfo"/> 将覆盖原先的 <see cref="TableSaveInfo"/>（如果不为空的话）；
/// 当该值为 <see langword="false"/> 的时候，
/// 若 <paramref name="CanPaste"/> 仍然为 <see langword="true"/>，
/// <paramref name="TableSaveInfo"/> 将对原来的粘贴动作造成影响；
/// 若 <paramref name="CanPaste"/> 为 <see langword="false"/>，
/// 则 <paramref name="TableSaveInfo"/> 将不会产生任何影响。
/// </param>
/// <param name="TableSaveInfo">需要粘贴的表格信息。</param>
public readonly record struct TableElementPastingFilterResult(bool CanPaste, bool CanContinueFilter, TableSaveInfo TableSaveInfo);
