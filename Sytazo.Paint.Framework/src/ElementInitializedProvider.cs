/*
 * Defers per-slide initialization callbacks until a slide has both finished loading its data and
 * been placed on a Board, then runs them with a context naming both. Callbacks wait in a static
 * dictionary keyed by slide Id. They are released either by the slide's DataLoaded event or by
 * OnInsertSlide when an already-loaded slide is inserted. Do runs every queued callback for an Id,
 * drops the entry and reports any failures together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint.Framework
{
    static class ElementInitializeProvider
    {
        /// <summary>
        /// 等待Slide加载完成
        /// </summary>
        /// <param name="slide"></param>
        /// <param name="action"></param>
        public static void WaitingForLoaded(Slide slide, Action<ElementInitializingContext> action)
        {
            //已经加载完成
            if (slide.IsDataLoaded)
            {
                // A loaded slide without a Board parent falls through and is queued, because the
                // context must name a board.
                if (slide.Parent is Board board)
                {
                    action(new ElementInitializingContext
                    {
                        Slide = slide,
                        Board = board
                    });
                    return;
                }
            }

            string id = slide.Id;

            // Later callbacks for the same Id share the context created by the first call,
            // including the Slide it recorded.
            if (!actions.ContainsKey(id))
            {
                actions.Add(id, (new List<Action<ElementInitializingContext>>(), new ElementInitializingContext
                {
                    Slide = slide
                }));
            }
            actions[id].actions.Add(action);

            //不判断Contains，是为了保证只出现过一次
            slide.DataLoaded -= Slide_DataLoaded;
            slide.DataLoaded += Slide_DataLoaded;
        }

        public static void OnInsertSlide(Board board, Slide slide)
        {
            //认为slide可能在Init时就会加载完成。
            if (slide.IsDataLoaded)
            {
                if (actions.ContainsKey(slide.Id))
                {
                    actions[slide.Id].context.Board = board;
                    Do(slide.Id);
                }
            }
        }

        /// <summary>
        /// context.Board <= 存在则执行，否则监听
        /// </summary>
        static readonly Dictionary<string, (IList<Action<ElementInitializingContext>> actions, ElementInitializingContext context)>
            actions = new Dictionary<string, (IList<Action<ElementInitializingContext>> actions, ElementInitializingContext context)>();

        private static void Slide_DataLoaded(object sender, EventArgs e)
        {
            Slide slide = (Slide)sender;
            // Without a Board parent the handler stays subscribed and the queue is kept, so a
            // later DataLoaded can still run it.
            if (slide.Parent is Board board)
            {
                //存在Board时才做处理，这样确保方法必然会执行
                slide.DataLoaded -= Slide_DataLoaded;
                if (actions.TryGetValue(slide.Id, out var del))
                {
                    del.context.Board = board;
                    Do(slide.Id);
                }
            }
        }

        private static void Do(string id)
        {
            var exceptions = new List<Exception>();

            var (step, call) = actions[id];

            foreach (var action in step)
            {
                try
                {
                    // Every callback receives the same context object, so a change one callback
                    // makes to it is seen by the next.
                    action(call);
                }
                catch (Exception exception)
                {
                    exceptions.Add(exception);
                }
            }

            // The entry is removed before throwing, so failed callbacks are not retried and a
            // later wait on the same Id starts a fresh queue.
            actions.Remove(id);

            if (exceptions.Any())
            {
                // Every callback has already run even if earlier ones threw; all caught exceptions
                // go together to whoever called Do, either the DataLoaded raiser or OnInsertSlide.
                throw new AggregateException("slide加载完成事件出现异常", exceptions);
            }
        }
    }

    /// <summary>
    /// Slide加载完成
    /// 当Slide已经加载完成之后，监听已经添加完了
    /// 此时Board就存在了
    /// </summary>
    public class ElementInitializingContext
    {
        /// <summary>
        /// 检查完成的slide
        /// </summary>
        public Slide Slide { get; set; }

        /// <summary>
        /// 检查是处于的Board对象
        /// </summary>
        public Board Board { get; set; }
    }
}
