/*
 * A transparent icon button inside a parent control that owns at most one RemarkElement, shown on
 * a Slide as a utility element. Clicking it toggles whether the remark is expanded. Add and Remove
 * attach or detach the element from the slide and keep the data, while Delete drops the element
 * and collapses the button. Create and delete paths build ActionOperation pairs that the undo/redo
 * provider records. The slide must be set, through SetSlideAndUndoRedoProvider or
 * CreateOrRestoreRemarkElement, before Add can place anything, and the parent must be set for
 * positioning and re-layout.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Diagnostics.Trace;
using Sytazo.Documents;
using Sytazo.Documents._Operations;
using Sytazo.Paint.Framework;
using Sytazo.Storage;

namespace Sytazo.Paint.Remark
{
    /// <summary>
    /// 父控件中的备注图标：点击展开或收起页面上的备注内容（<see cref="Remark" />）。
    /// </summary>
    public class RemarkControl : Button
    {
        private IRemarkParentControl _parent;
        private Slide _slide;
        private IUndoRedoProvider _undoRedoProvider;
        private ITracer _tracer;

        public RemarkControl()
        {
            Background = Brushes.Transparent;
            BorderThickness = new Thickness(0);
            Padding = new Thickness(6);
            Focusable = false;
            Content = new Path
            {
                Data = Geometry.Parse("M0,0 H16 V11 L11,16 H0 Z M11,16 V11 H16"),
                Stroke = new SolidColorBrush(Color.FromRgb(0xe0, 0xa8, 0x20)),
                Fill = new SolidColorBrush(Color.FromRgb(0xff, 0xe5, 0x8a)),
                StrokeThickness = 1.5,
                Stretch = Stretch.Uniform
            };
            // Clicking does nothing without a remark. Otherwise the remark is first moved to the
            // parent's current show point.
            Click += (_, _) => ToggleShowed();
        }

        /// <summary>
        /// 页面上的备注内容；没有备注时为 null
        /// </summary>
        public RemarkElement Remark { get; private set; }

        /// <summary>
        /// Delete sets Remark to null, which makes every later Add, Remove and toggle a no-op until
        /// a remark is created or restored.
        /// </summary>
        public bool HasRemark => Remark != null;

        public void SetSlideAndUndoRedoProvider(Slide slide, IUndoRedoProvider undoRedoProvider, ITracer tracer)
        {
            _slide = slide;
            _undoRedoProvider = undoRedoProvider;
            _tracer = tracer;
        }

        /// <summary>
        /// 新建备注（已有时沿用），并显示在页面上
        /// </summary>
        public void CreateOrRestoreRemarkElement(IRemarkParentControl parent, Point showPoint, Slide slide, IUndoRedoProvider undoRedoProvider)
        {
            _parent = parent;
            // The tracer already held is passed back in, so this call keeps it.
            SetSlideAndUndoRedoProvider(slide, undoRedoProvider, _tracer);
            // An existing element is reused, so its Id, title and content survive.
            Remark ??= new RemarkElement();
            Remark.MoveTo(showPoint);
            Add();
            _tracer?.Trace("Element_Remark_Insert");
        }

        public void SetTitleText(string title) => Remark.Title = title;

        public void SetContentIsEditable() => Remark.IsContentEditable = true;

        /// <summary>
        /// 新建备注与它引起的其他改变（如列宽）作为一步撤销
        /// </summary>
        public void InsertAttachedOperationOnAddRemark(List<IOperation> operations)
        {
            // The insert operation comes first, and everything is recorded as one combined entry.
            // Nothing is recorded when no provider is set.
            var all = new List<IOperation> { CreateInsertedOperation() };
            all.AddRange(operations);
            _undoRedoProvider?.Insert(new CombinationOperation(all));
        }

        /// <summary>
        /// 新建备注并返回其撤销操作（不记入撤销栈）
        /// </summary>
        public IOperation InsertWithIOperation(IRemarkParentControl parent, Point showPoint, Slide slide, IUndoRedoProvider undoRedoProvider)
        {
            CreateOrRestoreRemarkElement(parent, showPoint, slide, undoRedoProvider);
            return CreateInsertedOperation();
        }

        /// <summary>
        /// 删除备注并记入撤销栈
        /// </summary>
        public void DeleteRemarkElement()
        {
            var operation = DeleteWithIOperation();
            _undoRedoProvider?.Insert(operation);
        }

        /// <summary>
        /// 删除备注并返回其撤销操作（不记入撤销栈）
        /// </summary>
        public IOperation DeleteWithIOperation()
        {
            // The state is captured before Delete clears Remark. The first action restores from
            // this captured state, and the second deletes again.
            var saveInfo = (RemarkSaveInfo) GetElementSaveInfo();
            Delete();
            _tracer?.Trace("Element_Remark_Delete");
            return new ActionOperation(() => Restore(saveInfo), Delete);
        }

        /// <summary>
        /// This reads the live element, so Remark must be non-null when it is called.
        /// </summary>
        public SaveInfo GetElementSaveInfo() => new RemarkSaveInfo
        {
            Id = Remark.Id,
            Title = Remark.Title,
            Content = Remark.Content,
            IsShowed = Remark.IsShowed
        };

        public void SetElementSaveInfo(IRemarkParentControl parent, RemarkSaveInfo saveInfo)
        {
            _parent = parent;
            SetElementSaveInfo(saveInfo);
        }

        public void SetElementSaveInfo(RemarkSaveInfo saveInfo)
        {
            Remark ??= new RemarkElement();
            // A null saved Id keeps the element's current Id, which may be one freshly generated
            // by the constructor.
            Remark.Id = saveInfo.Id ?? Remark.Id;
            Remark.Title = saveInfo.Title;
            Remark.Content = saveInfo.Content;
            Remark.IsShowed = saveInfo.IsShowed;
        }

        /// <summary>
        /// 父控件已排版后，把备注内容放到页面上，按存储的状态展开或收起
        /// </summary>
        public void ShowIsAttachedAndIsShowed()
        {
            // Without a parent, the remark keeps its last position, but Add still runs.
            if (HasRemark && _parent != null)
            {
                Remark.MoveTo(_parent.GetShowPoint());
            }

            Add();
        }

        /// <summary>
        /// 父控件回到页面：备注内容重新放到页面上
        /// </summary>
        public void Add()
        {
            if (!HasRemark)
            {
                return;
            }

            // The containment check stops repeated Add calls from placing the same element on the
            // slide twice.
            if (_slide != null && !_slide.ContainsUtilities(Remark))
            {
                _slide.AddUtilities(Remark);
            }

            // The parent re-lays out only when the button actually turns visible, not on every
            // Add.
            if (Visibility != Visibility.Visible)
            {
                Visibility = Visibility.Visible;
                _parent?.OnRefresh();
            }
        }

        /// <summary>
        /// 父控件离开页面（如所在行列被删除）：备注内容从页面移走，数据保留
        /// </summary>
        public void Remove()
        {
            // This only detaches the element from the slide. Remark and the button's visibility
            // are left as they are, so a later Add restores it.
            if (HasRemark && _slide != null && _slide.ContainsUtilities(Remark))
            {
                _slide.RemoveUtilities(Remark);
            }
        }

        private void Delete()
        {
            Remove();
            // Remove needs Remark to be non-null, so the element is detached before the reference
            // is dropped.
            Remark = null;
            Visibility = Visibility.Collapsed;
            _parent?.OnRefresh();
        }

        private void Restore(RemarkSaveInfo saveInfo)
        {
            SetElementSaveInfo(saveInfo);
            Add();
        }

        /// <summary>
        /// 撤销时删除备注（先记下其内容），重做时恢复
        /// </summary>
        private IOperation CreateInsertedOperation()
        {
            // saveInfo is filled only when the first action runs. The second action restores the
            // state captured at that moment and relies on the first having run.
            RemarkSaveInfo saveInfo = null;
            return new ActionOperation(() =>
            {
                saveInfo = (RemarkSaveInfo) GetElementSaveInfo();
                Delete();
            }, () => Restore(saveInfo));
        }

        private void ToggleShowed()
        {
            if (!HasRemark)
            {
                return;
            }

            // The position is refreshed only when both parent and slide are set. Otherwise the
            // remark toggles where it is.
            if (_parent != null && _slide != null)
            {
                Remark.MoveTo(_parent.GetShowPoint());
            }

            Remark.IsShowed = !Remark.IsShowed;
        }
    }
}
