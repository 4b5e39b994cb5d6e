/*
 * A lazily created singleton that runs two kinds of initializers. IPaintInitializer instances come
 * from a collector type with a fixed name, found by walking the assemblies on the call stack and
 * created by reflection. They are collected once, on first use, and receive both the global
 * Initialize() and the per-board Initialize(board). IPaintBoardInitializer instances are
 * registered statically and receive only the per-board call, after the collected ones and in
 * registration order. In debug builds, registering after any initialization has run throws.
 */
using System.Reflection;

namespace Sytazo.Paint.Framework;

/// <summary>
/// 画板初始化管理器，收集并管理所有
/// <see cref="IPaintInitializer"/> 与注册的 <see cref="IPaintBoardInitializer"/>。
/// 初始化器的发现依赖调用栈中各程序集内的初始化器收集类。功能扩展分为两类：
/// <list type="bullet">
///   <item>
///     <term>全局配置（全局公用）</term>
///     <description>
///     通过 <see cref="IPaintInitializer"/> 的 Initialize() 方法初始化，
///     在 Initialzie(Board) 中调用所有初始化器的 Initialize(Board) 方法。
///     </description>
///   </item>
///   <item>
///     <term>局部配置（独立配置）</term>
///     <description>
///     通过 RegisterPaintBoardInitializer 注册的 <see cref="IPaintBoardInitializer"/>，
///     在每个 Board 初始化时调用其 Initialize(Board) 方法。
///     </description>
///   </item>
/// </list>
/// </summary>
public class PaintInitializationManager : IPaintInitializerCollectionContext
{
    private PaintInitializationManager() {
        // 定义延迟查询，定义但不执行，因为可能没有执行 Initialize 前的组件注册
        _initializers = new Lazy<List<IPaintInitializer>>(() => CollectInitializers().ToList());
    }

    /// <summary>
    /// Lazy&lt;T&gt; in its default mode is thread-safe, so concurrent first accesses still create
    /// a single manager.
    /// </summary>
    internal static PaintInitializationManager Instance => lzy_instance.Value;
    private static readonly Lazy<PaintInitializationManager> lzy_instance = new(() => new PaintInitializationManager());

    /// <summary>
    /// 注册一个 Board 初始化器
    /// </summary>
    /// <param name="boardInitializer"></param>
    /// <exception cref="InvalidOperationException"></exception>
    public static void RegisterPaintBoardInitializer(IPaintBoardInitializer boardInitializer) {
        // 调试下判断，查到有独立配置初始化发生后再注入
        if (Sytazo.ComponentModel.DebuggingProperties.IsDebug && Instance._hadInitialized)
            throw new InvalidOperationException("在注入 Board 初始化之前，已有 Board 创建完毕，请检查是否有时机问题。"
                + "这个机制是给全量的 Board 提供初始化，不提供只给某些 Board 作初始化，因此请确定注入时机足够早。"
                + "此异常仅调试下抛出，请找小明");
        // Outside debug builds a late registration is accepted and affects only boards initialized
        // afterwards.
        Instance.PaintBoardInitializerList.Add(boardInitializer);
    }
    public static void RegisterPaintBoardInitializer(params IPaintBoardInitializer[] boardInitializerList) {
        // 调试下判断，查到有独立配置初始化发生后再注入
        if (Sytazo.ComponentModel.DebuggingProperties.IsDebug && Instance._hadInitialized)
            throw new InvalidOperationException("在注入 Board 初始化之前，已有 Board 创建完毕，请检查是否有时机问题。"
                + "这个机制是给全量的 Board 提供初始化，不提供只给某些 Board 作初始化，因此请确定注入时机足够早。"
                + "此异常仅调试下抛出，请找小明");
        // List.AddRange throws ArgumentNullException for a null array.
        Instance.PaintBoardInitializerList.AddRange(boardInitializerList);
    }
    public static void RegisterPaintBoardInitializer<T>()
        where T : IPaintBoardInitializer, new() {
        RegisterPaintBoardInitializer(new T());
    }

    // 这些初始化器作用于全部 Board，不提供只给某 Board 初始化的能力
    private List<IPaintBoardInitializer> PaintBoardInitializerList { get; } = new();

    /// <summary>
    /// The global pass runs at most once. Because the flag is set in finally, an initializer that
    /// throws stops the loop, and the remaining ones are not run on a later call either.
    /// </summary>
    internal void Initialzie() {
        if (_hadInitialized)
            return;
        try {
            foreach (IPaintInitializer initializer in Initializers)
                initializer.Initialize();
        }
        finally { _hadInitialized = true; }
    }
    /// <summary>
    /// This overload has no early return and runs for every board. It also sets _hadInitialized, so
    /// a board initialized without a prior Initialzie() call still blocks later global
    /// initialization and, in debug builds, late registration.
    /// </summary>
    internal void Initialzie(Board board) {
        try {
            foreach (IPaintInitializer initializer in Initializers)
                initializer.Initialize(board);
        }
        finally { _hadInitialized = true; }

        // Shrinks the list's backing array to its current element count before it is enumerated.
        PaintBoardInitializerList.Capacity = PaintBoardInitializerList.Count;
        foreach (IPaintBoardInitializer initializer in PaintBoardInitializerList) {
            initializer.Initialize(board);
        }
    }
    /// <summary>
    /// Shared by both Initialzie overloads and the registration guard; once true, it never goes
    /// back to false.
    /// </summary>
    bool _hadInitialized = false;

    /// <summary>
    /// With no collector found this yields nothing, so no IPaintInitializer ever runs.
    /// </summary>
    internal IEnumerable<IPaintInitializer> CollectInitializers() {
        var collector = FindInitializerCollector();
        if (collector == null)
            return Enumerable.Empty<IPaintInitializer>();
        return CollectInitializers(collector);
    }
    private IEnumerable<IPaintInitializer> CollectInitializers(
        IPaintInitializerCollector collector) {
        // The collector returns factories. Select invokes them lazily, but the ToList in the Lazy
        // constructor runs each factory once per manager.
        return collector.Collect(this)
            .Select(x => x());
    }
    /// <summary>
    /// Assemblies are checked in stack order from the innermost frame, and the first one defining
    /// the named type supplies the collector. The stack examined is the one active when
    /// Initializers is first read.
    /// </summary>
    private static IPaintInitializerCollector? FindInitializerCollector() {
        foreach (Assembly assbembly in EnumerateStackAssemblies()) {
            Type t = assbembly.GetType(InitializerCollectorName, false);
            if (t != null) {
                // Activator.CreateInstance needs a public parameterless constructor, and the cast
                // throws InvalidCastException if the type does not implement the collector
                // interface.
                return (IPaintInitializerCollector)Activator.CreateInstance(t);
            }
        }
        return null;
    }
    private const string InitializerCollectorName = "Sytazo.Paint.__PaintInitializerCollector__";

    /// <summary>
    /// The HashSet yields each assembly once, in order of first appearance. Frames whose method has
    /// no declaring type, such as dynamic methods, are skipped.
    /// </summary>
    private static IEnumerable<Assembly> EnumerateStackAssemblies() {
        HashSet<Assembly> checkedAssemblies = new HashSet<Assembly>();
        var trace = new System.Diagnostics.StackTrace(1);
        for (int i = 0; i < trace.FrameCount; i++) {
            Assembly? assembly = trace.GetFrame(i).GetMethod().DeclaringType?.Assembly;
            if (assembly != null && checkedAssemblies.Contains(assembly) is false) {
                checkedAssemblies.Add(assembly);
                yield return assembly;
            }
        }
    }

    /// <summary>
    /// The first read triggers the stack walk and the collection; later reads return the same list.
    /// </summary>
    private List<IPaintInitializer> Initializers => _initializers.Value;
    private readonly Lazy<List<IPaintInitializer>> _initializers;
}
