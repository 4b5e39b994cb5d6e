/*
 * Registers factories for IGroupElement and ISelectionBoxGenerator with InterfaceCreator in the
 * parameterless overload. The Board overload gives that board a performance collector that reports
 * to the debug console, plus its own part-adapter manager holding a text-line adapter.
 */
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Features.Partial;
using Sytazo.Paint.Features.Performance;
using Sytazo.Paint.Features.SelectionBoxs;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Elements;
using Sytazo.Paint.Framework.Partial;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Paint.Performance;

namespace Sytazo.Paint.Features;

/// <summary>
/// 在应用程序启动时初始化Features中功能的类。
/// </summary>
/// <remarks>
/// <para>
/// 在landscape-project启动时根据Assembly扫描获得的IPaintInitializer的类型顺序，
/// 得到IPaintInitializer的实例，
/// 并优先调用所有IPaintInitializer的Initialize不接受参数的重载（也称全局初始化重载），
/// 然后再调用所有IPaintInitializer的Initialize接受Board参数的重载（也称Board实例初始化重载）。
/// </para>
/// </remarks>
public class Initializer : IPaintInitializer
{
    void IPaintInitializer.Initialize()
    {
        // The factory takes an object argument: null yields an empty GroupElement, and anything
        // else is cast to IEnumerable<Element> and passed in as the group's contents, so a
        // non-null argument of another type throws InvalidCastException.
        InterfaceCreator.RegisterInterfaceInstance<IGroupElement>(
            obj => obj == null ? new GroupElement() : new GroupElement((IEnumerable<Element>)obj), false);
        InterfaceCreator.RegisterInterfaceInstance<ISelectionBoxGenerator>(
            () => new SelectionBoxGenerator(), false);
    }

    void IPaintInitializer.Initialize(Board board)
    {
        // 性能统计
        UIPerformance.SetPerformanceCollector(board, new PerformanceCollector(new DebugConsolePerformanceReporter()));

        // Each call builds a new manager, so boards never share adapter lists.
        var adapterManager = new ElementPartAdapterManager();
        adapterManager.Add(new TextElementLineAdapter());
        ElementPartAdapterManager.SetElementPartAdapterManager(board, adapterManager);
    }
}
