using System;
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// 感知应用了某个元素的撤销/重做操作提供程序的装饰器
    /// </summary>
    public class ElementUndoRedoProvider : UndoRedoProviderDecorator
    {
        /// <summary>
        /// The decorator only remembers the element; every undo/redo call goes to the wrapped
        /// provider.
        /// </summary>
        private readonly Element _theElement;

        /// <summary>
        /// 应用撤销重做操作的元素
        /// </summary>
        public Element TheElement => _theElement;

        /// <summary>
        /// 初始化 <see cref="ElementUndoRedoProvider"/>
        /// </summary>
        /// <param name="element">使用撤销重做操作的元素</param>
        /// <param name="undoRedoProvider">真正的撤销重做操作提供程序</param>
        public ElementUndoRedoProvider(Element element, IUndoRedoProvider undoRedoProvider) : base(undoRedoProvider)
        {
            _theElement = element;
        }
    }

    /// <summary>
    /// 感知应用了某个元素的撤销/重做操作提供程序的装饰器
    /// </summary>
    /// <typeparam name="T">泛型类型是为了进行编码期间检查，因而此泛型类型的实际用处是编码检查时使用。不会影响实际逻辑。</typeparam>
    public class ElementUndoRedoProvider<T> : UndoRedoProviderDecorator where T : Element
    {
        private readonly T _theElement;

        /// <summary>
        /// 应用撤销重做操作的元素
        /// </summary>
        public T TheElement => _theElement;

        /// <summary>
        /// 初始化 <see cref="ElementUndoRedoProvider"/>
        /// </summary>
        /// <param name="element">使用撤销重做操作的元素</param>
        /// <param name="undoRedoProvider">真正的撤销重做操作提供程序</param>
        public ElementUndoRedoProvider(T element, IUndoRedoProvider undoRedoProvider) : base(undoRedoProvider)
        {
            _theElement = element;
        }
    }

    /// <summary>
    /// 感知应用了某个页面的撤销/重做操作提供程序的装饰器
    /// </summary>
    public class SlideUndoRedoProvider : UndoRedoProviderDecorator
    {
        private readonly Slide _theSlide;

        /// <summary>
        /// 应用撤销重做操作的页面
        /// </summary>
        public Slide TheSlide => _theSlide;

        /// <summary>
        /// 初始化 <see cref="SlideUndoRedoProvider"/>
        /// </summary>
        /// <param name="slide">使用撤销重做操作的页面</param>
        /// <param name="undoRedoProvider">真正的撤销重做操作提供程序</param>
        public SlideUndoRedoProvider(Slide slide, IUndoRedoProvider undoRedoProvider) : base(undoRedoProvider)
        {
            _theSlide = slide;
        }
    }

    /// <summary>
    /// 撤销/重做操作提供程序的装饰器
    /// </summary>
    public abstract class UndoRedoProviderDecorator : IUndoRedoProvider
    {
        #region Events

        /// <summary>
        /// 撤销执行之前触发的事件。
        /// </summary>
        public event EventHandler<OperationEventArgs> UndoExecuting;

        /// <summary>
        /// 重做执行之前触发的事件。
        /// </summary>
        public event EventHandler<OperationEventArgs> RedoExecuting;

        /// <summary>
        /// 撤销执行之后触发的事件。
        /// </summary>
        public event EventHandler<OperationEventArgs> UndoExecuted;

        /// <summary>
        /// 重做执行之后触发的事件。
        /// </summary>
        public event EventHandler<OperationEventArgs> RedoExecuted;

        /// <summary>
        /// 当前 <see cref="CanUndo"/> 或 <see cref="CanRedo"/> 中的 CanExecute 发生变化之后 <see cref="IUndoRedoProvider"/> 将要触发的事件。
        /// </summary>
        public event EventHandler UndoRedoEnableChanged;
        #endregion

        private readonly IUndoRedoProvider _undoRedoProvider;

        private IUndoRedoProvider RealUndoRedoProvider => _undoRedoProvider;

        /// <summary>
        /// 装饰器构造函数
        /// </summary>
        /// <param name="undoRedoProvider">要装饰的 <see cref="IUndoRedoProvider"/></param>
        protected UndoRedoProviderDecorator(IUndoRedoProvider undoRedoProvider)
        {
            // A null provider throws at the subscription line below, since it is dereferenced
            // there.
            _undoRedoProvider = undoRedoProvider;

            // Events are forwarded with the inner provider as sender, not this decorator, so
            // handlers that compare sender see the real provider.
            undoRedoProvider.RedoExecuted += (sender, args) => RedoExecuted?.Invoke(sender, args);
            // These subscriptions are never removed, so the inner provider keeps this decorator
            // alive as long as it lives.
            undoRedoProvider.RedoExecuting += (sender, args) => RedoExecuting?.Invoke(sender, args);
            undoRedoProvider.UndoExecuted += (sender, args) => UndoExecuted?.Invoke(sender, args);
            undoRedoProvider.UndoExecuting += (sender, args) => UndoExecuting?.Invoke(sender, args);
            // Several decorators over one provider each get every event, so a handler attached to
            // two wrappers runs twice.
            undoRedoProvider.UndoRedoEnableChanged += (sender, args) => UndoRedoEnableChanged?.Invoke(sender, args);
        }

        #region IUndoRedoProvider implement

        /// <summary>
        /// 使用 <see cref="IUndoRedoProvider.Undo(int)"/> 代替
        /// </summary>
        /// <param name="levels">撤销重做的操作个数</param>
        public void Undo(int levels = 1) => RealUndoRedoProvider.Undo(levels);

        /// <summary>
        /// 使用 <see cref="IUndoRedoProvider.Redo(int)"/> 代替
        /// </summary>
        /// <param name="levels">撤销重做的操作个数</param>
        public void Redo(int levels = 1) => RealUndoRedoProvider.Redo(levels);

        /// <summary>
        /// 手动添加一个已经执行的 Operation 操作。
        /// <br/>
        /// 请注意：添加的 Operation 会在下次执行 Undo 时撤销，请保证这个操作是一个已经执行过的操作。
        /// <br/>
        /// <br/>
        /// 这是给 Paint 之外使用的方法。
        /// </summary>
        /// <param name="operation"></param>
        public void Insert(IOperation operation) => RealUndoRedoProvider.Insert(operation);

        /// <summary>
        /// 清除所有的撤销/重做操作。
        /// </summary>
        public void ClearAll() => RealUndoRedoProvider.ClearAll();

        /// <summary>
        /// 开启一个撤销/重做的事务，即该提供程序将封装多个 Operation 为一个合并操作，具体请见 <see cref="IUndoRedoTransaction"/> 类型。
        /// </summary>
        /// <returns>事务对象。</returns>
        public IUndoRedoTransaction BeginTransaction() => RealUndoRedoProvider.BeginTransaction();

        /// <summary>
        /// 获取当前的应用程序的状态。
        /// </summary>
        public int CurrentState => RealUndoRedoProvider.CurrentState;

        /// <summary>
        /// 获取一个值，表示当前提供程序是否可以进行撤销操作。
        /// </summary>
        public bool CanUndo => RealUndoRedoProvider.CanUndo;

        /// <summary>
        /// 获取一个值，表示当前提供程序是否可以进行重做操作。
        /// </summary>
        public bool CanRedo => RealUndoRedoProvider.CanRedo;
        #endregion
    }
}
