/*
 * Defers setup work until two milestones: the editor becoming editable and the document becoming
 * non-empty. Registered ILazyInitialize parts and queued actions run once per milestone when
 * NowItIsEditable or NowItIsNotEmpty is called. Actions queued after their milestone run at once
 * instead. After both milestones have fired, the part and action lists are cleared and their
 * storage released.
 */
using System;
using System.Collections.Generic;

namespace Sytazo.Windows.TextEditorPlus.Core
{
    /// <summary>
    /// 对象延迟初始化器
    /// </summary>
    internal sealed class LazyInitialzer
    {
        /// <summary>
        /// Set by NowItIsEditable; decides whether UntilEditable runs its action now or queues it.
        /// </summary>
        private bool _ready;
        /// <summary>
        /// Set by NowItIsNotEmpty; decides whether UntilNotEmpty runs its action now or queues it.
        /// </summary>
        private bool _arranged; // 是否整理好进行过一次验证
        private readonly List<ILazyInitialize> _parts = new List<ILazyInitialize>();

        private readonly List<Action> actionsOfNotEmpty = new List<Action>();
        private readonly List<Action> actionsOfEditable = new List<Action>();

        private bool AllFinish => _ready && _arranged;

        internal void Add(ILazyInitialize part)
        {
            // Every part must be registered before either milestone fires.
            if (_ready || _arranged)
            {
                throw new InvalidOperationException("禁止在初始化过后，加入初始化");
            }

            _parts.Add(part);
        }

        public void UntilEditable(Action initializer)
        {
            if (this._ready)
            {
                initializer.Invoke();
                return;
            }

            this.actionsOfEditable.Add(initializer);
        }

        internal void UntilNotEmpty(Action initializer)
        {
            if (this._arranged)
            {
                initializer.Invoke();
                return;
            }

            this.actionsOfNotEmpty.Add(initializer);
        }

        internal void NowItIsEditable()
        {
            NowItIsReady(
                ref _ready,
                i => i.InitializeUntilEditable(),
                actionsOfEditable
            );
        }

        // 确保文档实际非空是以下操作执行的必须条件
        internal void NowItIsNotEmpty()
        {
            NowItIsReady(
                ref _arranged,
                i => i.InitializeUntilNotEmpty(),
                actionsOfNotEmpty
            );
        }

        private void NowItIsReady(
            ref bool field,
            Action<ILazyInitialize> initializer,
            IEnumerable<Action> actions = null)
        {
            // With no registered parts, the milestone is ignored: the flag stays false and queued
            // actions never run from this call.
            if (field || _parts.Count == 0)
            {
                return;
            }

            try
            {
                foreach (var part in this._parts)
                {
                    initializer.Invoke(part);
                }

                if (actions != null)
                {
                    foreach (var action in actions)
                    {
                        action.Invoke(); // 执行操作
                    }
                }
            }
            finally
            {
                // Set in finally, so a throwing part or action still marks the milestone as
                // reached and it never reruns. Actions after the failing one are skipped.
                field = true;
            }

            // Runs only after both milestones. For example, NowItIsEditable followed by
            // NowItIsNotEmpty clears everything on the second call, and Capacity = 0 drops the
            // backing arrays.
            if (AllFinish)
            {
                this._parts.Clear();
                this._parts.Capacity = 0;
                this.actionsOfNotEmpty.Clear();
                this.actionsOfNotEmpty.Capacity = 0;
                this.actionsOfEditable.Clear();
                this.actionsOfEditable.Capacity = 0;
            }
        }
    }
}
