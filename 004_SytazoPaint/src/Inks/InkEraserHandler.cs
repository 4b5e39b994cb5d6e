/*
 * Point-erases ink strokes on one slide with a rectangular eraser. It previews the fragments while
 * erasing and, on completion, commits the adds and removes as one operation. The constructor
 * snapshots the slide's Ink elements into a stroke-to-Ink map and a separate working
 * StrokeCollection. Expected call order: OnErasingStarted, then for each section
 * OnErasingSectionStarted, EraseCore and OnErasingSectionCompleted, then OnErasingCompleted or
 * OnErasingCanceled. Hit original inks are only hidden until completion, and surviving fragments
 * live in a TempInkContainer utility on the slide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using Sytazo.Documents;
using Sytazo.Paint;
using Sytazo.Paint.Drawing.Metadata;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Operations;
using Sytazo.Paint.Utils;
using Sytazo.Storage;
using Sytazo.Windows.Media.Draw;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 当Ink对象被整体框选后,使用单个橡皮对Ink进行横竖杠操作的擦除处理类
    /// </summary>
    public class InkEraserHandler : EraserHandler
    {
        private readonly Slide _currentSlide;
        private IncrementalStrokeHitTester _hitTester;
        private readonly StrokeCollection _strokes;
        private readonly Dictionary<Stroke, Ink> _inks;
        private TempInkContainer _tempInkContainer;
        public override string SlideId
        {
            get
            {
                return _currentSlide?.Id;
            }
        }

        private readonly List<Ink> _allRemovedInks = new List<Ink>();
        public List<Ink> NewInks { get; } = new List<Ink>();
        public List<Ink> DeleteInks { get { return _allRemovedInks; } }


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="currentSlide"></param>
        public InkEraserHandler(Slide currentSlide)
        {
            _currentSlide = currentSlide;
            var d = new Dictionary<Stroke, Ink>();
            // When two Ink elements share a stroke, the first one keeps the map entry.
            foreach (var inkElement in _currentSlide.Elements.OfType<Ink>())
            {
                if (!d.ContainsKey(inkElement.InnerStroke))
                    d[inkElement.InnerStroke] = inkElement;
            }
            _inks = d;
            // This working set changes as strokes are hit, so later sections test against
            // fragments left by earlier ones and not against the slide.
            _strokes = new StrokeCollection(_inks.Keys);
        }

        /// <summary>
        /// 当开始擦除时，添加据对象，用于绘制快速擦除时 ink 生成的预览 Ink
        /// </summary>
        public override void OnErasingStarted()
        {
            // A container still on the slide is reused, which keeps earlier preview fragments.
            if (_tempInkContainer != null && _currentSlide.ContainsUtilities(_tempInkContainer))
                return;

            _tempInkContainer = new TempInkContainer();
            _currentSlide.AddUtilities(_tempInkContainer);
        }

        /// <summary>
        /// 整个操作结束时，添加新增加的 Ink 对象，删除被擦除的 Ink，生成操作对象
        /// </summary>
        /// <returns></returns>
        public override IOperation OnErasingCompleted()
        {
            // The preview container is removed before its fragments are added to the slide as real
            // Ink elements.
            OnPreviewErasingCompleted();
            Ink[] newInks;
            if (_tempInkContainer != null && _tempInkContainer.Strokes.Any())
            {
                // Distinct keeps a stroke that was added twice from becoming two Ink elements;
                // each fragment gets its own new Ink.
                newInks = _tempInkContainer.Strokes.Distinct().Select(x => new Ink(x)).ToArray();
                _currentSlide.Add(newInks);
                NewInks.AddRange(newInks);
            }
            else
            {
                newInks = new Ink[0];
            }

            foreach (var ink in _allRemovedInks)
            {
                if (_currentSlide.Contains(ink))
                    _currentSlide.Remove(ink);
                // Restores the visibility that OnStrokeHit set to Hidden, so the element is not
                // left hidden once it leaves the slide.
                ink.Visibility = Visibility.Visible;
            }

            if (CanActivateEventHelper)
            {
                EraseEventHelper.OnEraseComplete(this, new EraseCompleteEventArgs
                {
                    CurrentEraser = this,
                    DeleteInks = DeleteInks,
                    NewInks = NewInks,
                    CurrentSlideId = _currentSlide?.Id,
                    AttachedSlide = _currentSlide
                });
            }
            // Returns null when nothing was added or removed, so no empty operation is produced.
            if (_allRemovedInks.Any() || newInks.Any())
            {
                // The add and the remove are combined into one operation.
                return new CombinationOperation(
                    new AddElementsOperation(_currentSlide, newInks),
                    new RemoveElementsOperation(_currentSlide, _allRemovedInks.ToArray()));
            }
            return null;
        }


        public override void OnPreviewErasingCompleted()
        {
            base.OnPreviewErasingCompleted();
            _currentSlide.RemoveUtilities(_tempInkContainer); //移除预览 Ink
        }

        /// <summary>
        /// 可能操作被撤消，需要恢复到没有删除 Ink 前的状态
        /// </summary>
        public override void OnErasingCanceled()
        {
            // Cancel removes the preview, shows the hidden inks again and empties every
            // collection. After this, later sections have no strokes to hit.
            Sytazo.IO.Log.Debug($"[{nameof(InkEraserHandler)}] Cancel erase.");

            _currentSlide.RemoveUtilities(_tempInkContainer);
            foreach (var removedInk in _allRemovedInks)
            {
                removedInk.Visibility = Visibility.Visible;
            }

            _strokes.Clear();
            _inks.Clear();
            NewInks.Clear();
            DeleteInks.Clear();
        }

        public override void OnErasingSectionStarted(Point point)
        {
            // Each section gets a new hit tester built from the current working set, sized by
            // EraserSize.
            _hitTester = _strokes.GetIncrementalStrokeHitTester(new RectangleStylusShape(EraserSize.Width, EraserSize.Height));
            _hitTester.StrokeHit += OnStrokeHit;
            if (CanActivateEventHelper)
            {
                // Event coordinates and sizes are multiplied by 1000 and truncated to int. For
                // example, a width of 12.3456 becomes 12345.
                EraseEventHelper.OnEraseStart(this, new EraseStartEventArgs
                {
                    CurrentEraser = this,
                    Width = (int)(EraserSize.Width * 1000),
                    Height = (int)(EraserSize.Height * 1000),
                    AttachedSlide = _currentSlide,
                    X = (int)(point.X * 1000),
                    Y = (int)(point.Y * 1000)
                });
            }
        }

        public override void OnErasingSectionCompleted()
        {
            // The handler is unsubscribed before EndHitTesting.
            _hitTester.StrokeHit -= OnStrokeHit;
            _hitTester.EndHitTesting();
        }

        public override void EraseCore(IList<Point> points)
        {
            // OnErasingSectionStarted must have run first, or _hitTester is null.
            _hitTester.AddPoints(points);
            if (CanActivateEventHelper && points.Any())
            {
                var lastPoint = points.Last();
                EraseEventHelper.OnEraseRunning(this, new EraseRunningEventArgs
                {
                    CurrentEraser = this,
                    X = (int)(lastPoint.X * 1000),
                    Y = (int)(lastPoint.Y * 1000),
                    Width = (int)(EraserSize.Width * 1000),
                    Height = (int)(EraserSize.Height * 1000),
                    AttachedSlide = _currentSlide
                });
            }
        }

        /// <summary>
        /// 当击中笔画集合中的任意一个笔画后，针对该种类型的笔画做伪剔除操作，擦笔画上的Ink对象应为其自身
        /// 对需要被添加到Slide中的Ink对象,添加其内部笔画，表达新的 Ink 对象的存在
        /// </summary>
        private void OnStrokeHit(object sender, StrokeHitEventArgs e)
        {
            // ink is null when the hit stroke is a fragment from an earlier hit rather than an
            // original stroke.
            _inks.TryGetValue(e.HitStroke, out Ink ink);
            // The pieces left after erasing; the collection may be empty when the whole stroke was
            // erased.
            StrokeCollection strokesAfterRemove = e.GetPointEraseResults();

            // Swapping the hit stroke for its pieces means an original stroke can be hit only
            // once, so each original Ink is recorded at most once.
            _strokes.Add(strokesAfterRemove);
            _strokes.Remove(e.HitStroke);

            // Originals are hidden and queued for removal, while fragments are replaced in the
            // preview. Both branches need the container that OnErasingStarted creates.
            if (ink != null)
            {
                ink.Visibility = Visibility.Hidden;
                _allRemovedInks.Add(ink);
            }
            else
            {
                _tempInkContainer.Strokes.Remove(e.HitStroke);
            }
            _tempInkContainer.Strokes.Add(strokesAfterRemove);
        }
    }
}
