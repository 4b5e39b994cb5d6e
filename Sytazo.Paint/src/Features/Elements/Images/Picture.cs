/*
 * Shows a local image file as a canvas element and saves and restores its state. The pixels come
 * from an adapter that the shared factory builds for the file; the adapter's presenter sits in a
 * Border. Frame styles go into a Grid that is created lazily on top of it. Setting Source checks
 * the file and either reuses the adapter or terminates and replaces it, and most other members
 * need that adapter to exist. Clip geometry on the image host, together with the frame host's
 * children, decides the outline used for shadows, reflections and hit geometry. Effects are
 * refreshed on bounds, rotation and load changes, except while a transform session is running.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.IO;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Images;
using Sytazo.Storage;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Mathematics;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Sytazo.Windows.Media;
using Sytazo.Windows.Media.Imaging;

namespace Sytazo.Paint.Features.Elements.Images
{
	/// <summary>
	/// 图片。
	/// </summary>
	[Transform(PermittedTransforms.FreeTransform | PermittedTransforms.FlippingFlag | PermittedTransforms.Rotate | PermittedTransforms.FixedRatioByDefaultFlag)]
	public sealed class Picture : MultimediaElement, ITransformSensitive, ISavable<PictureSaveInfo>, IMask, IElementInitialize, IPermittedTransform, IElementSaveInfo
	{
		/// <summary>
		/// Shared by every instance: it creates and compares adapters, and the static
		/// HandleInvalidSource uses it to check file extensions.
		/// </summary>
		private static PictureFactory pictureFactory = new PictureFactory();

		/// <summary>
		/// Stays null until SetPlaceHolderImage is called. Only SetSaveInfo reads it, as a fallback
		/// when loading a saved picture fails.
		/// </summary>
		private static string placeHolderImagePath = null;

		/// <summary>
		/// 返回图片工厂。
		/// </summary>
		[NotNull]
		public static PictureFactory Factory
		{
			get { return pictureFactory; }
			// Rejects null, so the static helpers below can always dereference pictureFactory.
			set { pictureFactory = value ?? throw new ArgumentNullException(nameof(Factory)); }
		}

		/// <summary>
		/// Stores the path without checking it. Whether the file exists is checked only when
		/// SetSaveInfo falls back to it.
		/// </summary>
		public static void SetPlaceHolderImage(string absolutePath)
		{
			placeHolderImagePath = absolutePath;
		}

		/// <summary>
		/// 图片文件信息。
		/// </summary>
		[CanBeNull]
		private FileInfo fileInfo;

		/// <summary>
		/// 图片适配器。
		/// </summary>
		[CanBeNull]
		private PictureAdapter adapter;

		/// <summary>
		/// 指示是否正在执行变换。
		/// </summary>
		private bool isMidSession;

		/// <summary>
		/// Clipping shape
		/// </summary>
		private ClippingShape clippingShape;

		/// <summary>
		/// Geometry for inner clip
		/// </summary>
		private Geometry innerClipGeometry;

		/// <summary>
		/// host which save image
		/// </summary>
		readonly Border imageHost;

		/// <summary>
		/// the host contains the visual style text
		/// </summary>
		Grid styleFramHost;

		/// <summary>
		/// Null when the picture is not cropped to a shape. Setting it through
		/// PictureCropToShapeInfo also writes it onto the image host as an attached value.
		/// </summary>
		private PictureCropToShapeInfo _pictureCropToShapeInfo;

		private PicturePresetStyleType _picturePresetStyle = PicturePresetStyleType.None;

		/// <summary>
		/// Defaults to an Empty image frame with width index 0, so PictureRahmenInfo is non-null
		/// unless a caller assigns null.
		/// </summary>
		private PictureRahmenInfo _pictureRahmenInfo = new ImageRahmenInfo(PictureRahmenType.Empty, 0);

		/// <summary>
		/// 私有构造。
		/// </summary>
		Picture()
		{
			// The image host is added before any style frame host, which GetStyleFrameHost appends
			// later and so draws above the image.
			imageHost = new Border();
			Children.Add(imageHost);

			// Each bounds change re-renders effects and recomputes fill adaptation. Adaptation is
			// switched on only for the CroppingWithShape preset and removed for every other
			// preset.
			BoundsChanged += (s, e) =>
			{
				RefreshEffect();
				UpdatePictureFillAdaptation(this.PicturePresetStyle == PicturePresetStyleType.CroppingWithShape);
			};
			Rotated += (s, e) =>
			{
				RefreshEffect();
			};
			this.Loaded += (s, e) =>
			{
				RefreshEffect();
			};

			// The save-info provider is fetched once here and returned as-is by
			// ElementSaveInfoProvider.
			_elementSaveInfoProvider = this.GetElementSaveInfoProvider();
		}

		/// <summary>
		/// 从指定文件创建一个<see cref="Picture"/>实例。
		/// </summary>
		/// <param name="fileName">文件名。</param>
		public Picture([NotNull] string fileName) : this()
		{
			if (fileName == null)
			{
				throw new ArgumentNullException(nameof(fileName));
			}

			// Path.GetFullPath resolves a relative name against the current directory. The Source
			// setter then checks that the file exists.
			Source = new Uri(Path.GetFullPath(fileName), UriKind.Absolute);
		}

		/// <summary>
		/// 返回图片是否由多帧组成。
		/// </summary>
		public bool IsMultiFrame => adapter is IMultiFrameImage;

		/// <summary>
		/// 指示此图片首帧是否是一个位图。
		/// </summary>
		public bool IsSingleFrameBitmap => adapter.IsSingleFrameBitmap;

		#region ISource

		/// <summary>
		/// 图像源。
		/// </summary>
		[NotNull]
		public override Uri Source
		{
			// fileInfo is assigned only by the setter below, so this getter needs Source to have
			// been set successfully first.
			get => new Uri(fileInfo.FullName, UriKind.Absolute);
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(nameof(Source));
				}

				// Only file URIs are accepted; any other scheme is rejected before the file system
				// is touched.
				if (!value.IsFile)
				{
					throw new ArgumentException("只允许本地文件作为图片的源。");
				}

				var newInfo = new FileInfo(value.LocalPath);
				if (!newInfo.Exists)
				{
					throw new FileNotFoundException("指定的图片源文件不存在。", value.LocalPath);
				}

				// On the first assignment the old name is null, so sameAdapter stays false and a
				// new adapter is always created.
				var oldFileFullName = fileInfo?.FullName;
				var newFileFullName = newInfo.FullName;

				var sameAdapter = false;
				if (oldFileFullName != null)
				{
					// Reuse needs an existing adapter that has a presenter, plus the factory's
					// judgement that the new file fits that adapter's type.
					if (adapter?.Presenter != null && pictureFactory.AreSameAdapterType(adapter, newFileFullName))
					{
						sameAdapter = true;
					}
				}

				if (sameAdapter)
				{
					// 适配器是兼容的，直接复用。
					this.fileInfo = newInfo;
					// The presenter stays in the image host; only the adapter's file is swapped.
					adapter.FileInfo = newInfo;
				}
				else
				{
					// 把当前显示的图像从容器撤掉。
					this.imageHost.Child = null;

					// 适配器已经不兼容，释放。
					this.adapter?.Terminate();

					// 根据需要创建一个新的适配器。
					this.fileInfo = newInfo;
					// By this point the old presenter is detached and the old adapter terminated.
					// fileInfo already points at the new file even if creation returns null and
					// the exception below is thrown.
					this.adapter = pictureFactory.CreateAdapter(newInfo.FullName);
					if (this.adapter != null)
					{
						this.adapter.Initialize(newInfo);
						this.imageHost.Child = this.adapter.Presenter;
					}
					else
					{
						throw new InvalidOperationException($"使用{newInfo.FullName}创建PictureAdapter时，返回NULL");
					}
				}

				// Runs on both paths. For example, C:\pics\photo.jpg gives FileName "photo".
				FileName = Path.GetFileNameWithoutExtension(this.fileInfo.Name);
			}
		}

		/// <summary>
		/// 指定图片的原始尺寸。
		/// </summary>
		public Size OriginalSize => GetAdapterWithVerifying().OriginalSize;

		/// <summary>
		/// 视窗。此区域内的像素会被显示出来。
		/// </summary>
		public Rect Viewbox
		{
			get
			{
				// GetAdapterWithVerifying throws if Source was never set, and passes "Viewbox" as
				// the name in its message.
				var adapter = GetAdapterWithVerifying();
				var viewbox = adapter.Viewbox;
				var originalSize = adapter.OriginalSize;

				// The adapter stores the viewbox as fractions of the original size; this scales it
				// to pixels. For example, (0.25, 0, 0.5, 1) on an 800x600 image gives (200, 0,
				// 400, 600).
				return Round(new Rect(viewbox.X * originalSize.Width, viewbox.Y * originalSize.Height, viewbox.Width * originalSize.Width, viewbox.Height * originalSize.Height));
			}

			set
			{
				var adapter = GetAdapterWithVerifying();
				var originalSize = adapter.OriginalSize;
				// Normalizes pixels back to fractions. For example, a width of 400 on an 800-pixel
				// image is stored as 0.5.
				adapter.Viewbox = new Rect(value.X / originalSize.Width, value.Y / originalSize.Height, value.Width / originalSize.Width, value.Height / originalSize.Height);
			}
		}

		/// <summary>
		/// True once an adapter exists, which means Source has been set successfully.
		/// </summary>
		public bool IsViewboxEnabled => adapter != null;


		#endregion


		#region Style


		/// <summary>
		/// 不透明度。
		/// </summary>
		[Obsolete("图片的不透明度属性由 Alpha 控制，Opacity 属性作为 Element 的通用不透明度控制（如动画）。")]
		public double Opacity
		{
			get { return this.Alpha; }
			set { this.Alpha = value; }
		}

		/// <summary>
		/// 图片内容的不透明度。
		/// </summary>
		public double Alpha
		{
			get
			{
				// Reads the opacity of the first UIElement child, or 1.0 when there are no
				// children. The setter writes every current child, so a style frame host created
				// later keeps its own opacity until Alpha is set again.
				return Children.OfType<UIElement>().FirstOrDefault()?.Opacity ?? 1.0;
			}
			set
			{
				foreach (UIElement child in Children)
				{
					child.Opacity = value;
				}
			}
		}

		public ClippingShape ClippingShape
		{
			get
			{
				return this.clippingShape;
			}
			set
			{
				this.clippingShape = value;

				if (value == ClippingShape.Ellipse)
				{
					// 椭圆以长宽最小值作为直径，外切于矩形
					var ellipseGeometry = new EllipseGeometry();
					GeometryClipper.Clip(this.imageHost, ellipseGeometry, Size);
				}
				else
				{
					// 矩形正常处理
					GeometryClipper.Clear(this.imageHost);

					// 还原图片内剪裁样式
					if (this.innerClipGeometry != null)
					{
						// A non-ellipse shape clears the host clip and then reapplies any stored
						// inner clip, so switching back from an ellipse restores an earlier inner
						// crop.
						this.InnerClip(this.innerClipGeometry);
					}
				}

				// Line frames are reapplied after every clip change, with clearPresetStyle set to
				// true.
				if (PictureRahmenInfo != null && PictureRahmenInfo.IsLineRahmen)
				{
					this.SetPictureRahmenInfo(PictureRahmenInfo, true);
				}
			}
		}

		public PicturePresetStyleType PicturePresetStyle
		{
			get
			{
				return _picturePresetStyle;
			}
			set
			{
				// The field is updated before SetPicturePresetStyle runs, so the property already
				// returns the new value during that call.
				_picturePresetStyle = value;
				this.SetPicturePresetStyle(value);
			}
		}

		public PictureRahmenInfo PictureRahmenInfo
		{
			get
			{
				return _pictureRahmenInfo;
			}
			set
			{
				// Because the field is assigned first, the equality check inside
				// SetPictureRahmenInfo finds the values equal and skips its own assignment.
				_pictureRahmenInfo = value;
				SetPictureRahmenInfo(value, true);
			}
		}

		internal void SetPictureRahmenInfo(PictureRahmenInfo rahmenInfo, bool clearPresetStyle)
		{
			// Equals is called on the stored value, so a null argument does not throw here. A null
			// stored value is simply replaced.
			if (_pictureRahmenInfo == null || !_pictureRahmenInfo.Equals(rahmenInfo))
			{
				_pictureRahmenInfo = rahmenInfo;
			}

			//如果是裁剪图形，则需要将边框信息转换、使用剪裁边框
			if (PictureCroppingShapeAdapter.IsNeedUseCropToShape(this, this.PictureRahmenInfo))
			{

				// When crop-to-shape applies, the line frame's settings are copied into the crop
				// info and the shape crop is reapplied instead of drawing a frame style.
				this.PictureCropToShapeInfo.UpdateByLineRahmenInfo(this.PictureRahmenInfo as LineRahmenInfo);
				this.SetPictureCroppingWithShape(this.PictureCropToShapeInfo);
			}
			else
			{
				// Otherwise the frame style is drawn, and clearPresetStyle decides whether the
				// preset style is cleared.
				this.SetPictureRahmenStyle(_pictureRahmenInfo, clearPresetStyle);
			}
		}

		internal PictureCropToShapeInfo PictureCropToShapeInfo
		{
			get
			{
				return this._pictureCropToShapeInfo;
			}
			set
			{
				this._pictureCropToShapeInfo = value;
				// Assigning null clears the stored info but does not undo a crop that was already
				// applied to the host.
				this.imageHost.SetValue(GeometryClipper.PictureCropToShapeInfoProperty, value);

				if (value != null)
				{
					this.SetPictureCroppingWithShape(_pictureCropToShapeInfo);
				}
			}
		}
		#endregion

		/// <summary>
		/// 获取当前WPF图像。
		/// </summary>
		/// <returns></returns>
		public ImageSource GetCurrentImage()
		{
			// Only a FlexibleImage presenter yields an image; any other presenter returns null.
			// Unlike OriginalSize, this does not check for a missing adapter.
			if (adapter.Presenter is FlexibleImage flexImage)
			{
				return flexImage.CurrentImage;
			}

			return null;
		}

		/// <summary>
		/// 异步方式保存图片到指定文件。
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public async Task SaveToFileAsync(string fileName)
		{
			// Only bitmap adapters get cropping, alpha and ellipse clipping. Any other adapter
			// copies the source file unchanged, overwriting the target.
			if (this.GetAdapterWithVerifying() is BitmapAdapter)
			{
				var source = this.Source;
				// CroppedBitmap needs whole pixels, so the viewbox is rounded to an Int32Rect.
				var viewbox = ConvertToInt32(Viewbox);

				if (ClippingShape == ClippingShape.Ellipse)
				{
					await ExportToEllipseImageFileAsync(fileName, source, viewbox, this.Alpha);
				}
				else if (Nearly.Equals(this.OriginalSize, Viewbox.Size, 0.1) && this.Alpha == 1)
				{
					// The ellipse case is tested first, so an ellipse is always re-rendered.
					// Otherwise, a viewbox matching the original size within 0.1 at alpha exactly
					// 1 is saved as a plain file copy.
					await Task.Run(() => File.Copy(Source.LocalPath, fileName, true));
				}
				else
				{
					await ExportToRectangleImageFileAsync(fileName, source, viewbox, this.Alpha);
				}
			}
			else
			{
				await Task.Run(() => File.Copy(Source.LocalPath, fileName, true));
			}
		}

		/// <summary>
		/// 转换为多帧图片。
		/// </summary>
		/// <returns>多帧图片对象；当前对象不是多帧图片时返回 null。</returns>
		public IMultiFrameImage AsMultiFrameImage()
		{
			return adapter as IMultiFrameImage;
		}

		/// <summary>
		/// Each component is rounded on its own with Math.Round's default to-even rule. For
		/// example, (2.5, 3.5, 10.5, 4.4) gives (2, 4, 10, 4).
		/// </summary>
		private static System.Windows.Rect Round(System.Windows.Rect rect)
		{
			return new System.Windows.Rect(
				(int)System.Math.Round(rect.Left),
				(int)System.Math.Round(rect.Top),
				(int)System.Math.Round(rect.Width),
				(int)System.Math.Round(rect.Height));
		}

		/// <summary>
		/// Uses the same rounding, but returns an Int32Rect for CroppedBitmap. For example, (10.6,
		/// 3.4, 99.5, 50.6) gives (10, 3, 100, 51).
		/// </summary>
		private static Int32Rect ConvertToInt32(Rect rect)
		{
			return new Int32Rect((int)System.Math.Round(rect.Left),
								 (int)System.Math.Round(rect.Top),
								 (int)System.Math.Round(rect.Width),
								 (int)System.Math.Round(rect.Height));
		}

		/// <summary>
		/// Decoding and cropping run on the thread pool, and Freeze lets the bitmap be used on the
		/// calling thread. Composing into a Rectangle happens on the calling thread, and encoding
		/// goes back to the pool.
		/// </summary>
		private static async Task ExportToEllipseImageFileAsync(string exportFileName, Uri source, Int32Rect viewbox, double opacity)
		{
			BitmapSource bitmap = await Task.Run(() =>
				{
					var image = new CroppedBitmap(new BitmapImage(source), viewbox);
					image.Freeze();
					return image;
				});

			// 构造椭圆形图片
			var size = new System.Windows.Size(viewbox.Width, viewbox.Height);
			// Center and radii are half the viewbox, so the ellipse fills it. A 200x100 viewbox
			// gives center (100, 50) with radii 100 and 50.
			var xc = viewbox.Width / 2.0;
			var yc = viewbox.Height / 2.0;

			var rectangle = new System.Windows.Shapes.Rectangle { Fill = new ImageBrush(bitmap) { Opacity = opacity }, Clip = new EllipseGeometry { Center = new System.Windows.Point(xc, yc), RadiusX = xc, RadiusY = yc } };
			rectangle.Measure(size);
			rectangle.Arrange(new System.Windows.Rect(size));
			// Measure and Arrange give the Rectangle a laid-out size before it is rendered into a
			// bitmap.
			bitmap = rectangle.ToImageSource();

			// 顺便把位图生成到对应的文件上
			await Task.Run(() => bitmap.SaveToFile(exportFileName, true));
		}

		private static async Task ExportToRectangleImageFileAsync(string exportFileName, Uri source, Int32Rect viewbox, double opacity)
		{
			// At full opacity, the crop is encoded directly on the calling thread, with no
			// rendering step.
			if (opacity.Equals(1.0))
			{
				new CroppedBitmap(new BitmapImage(source), viewbox).SaveToFile(exportFileName, true);
				return;
			}

			BitmapSource bitmap = await Task.Run(() =>
				{
					var image = new CroppedBitmap(new BitmapImage(source), viewbox);
					image.Freeze();
					return image;
				});

			// 构造矩形形图片
			var size = new System.Windows.Size(viewbox.Width, viewbox.Height);
			var rectangle = new System.Windows.Shapes.Rectangle { Fill = new ImageBrush(bitmap) { Opacity = opacity } };
			rectangle.Measure(size);
			rectangle.Arrange(new System.Windows.Rect(size));
			bitmap = rectangle.ToImageSource();

			// 顺便把位图生成到对应的文件上
			await Task.Run(() => bitmap.SaveToFile(exportFileName, true));
		}

		#region Overrides

		/// <summary>
		/// Both the legacy property and DefineOutline return GetRigidBoundsGeometry; the outline
		/// context is ignored.
		/// </summary>
		[Obsolete("已经改名成 DefineOutline。")]
		public override Geometry RigidGeometryDefinition => GetRigidBoundsGeometry();

		public override Geometry DefineOutline(IOutlineDefinetionContext context)
		{
			return GetRigidBoundsGeometry();
		}

		public override void SetReflection(ReflectionInfo reflectionInfo)
		{
			// The reflection target is the rotated bounds. The source is the visual rect, grown on
			// every side by the drop shadow's blur radius plus depth. For example, blur 5 and
			// depth 3 on (0, 0, 100, 80) give (-8, -8, 116, 96).
			Rect target = this.ElementEffect.GetRotatedBoundGeometry().GetRenderBounds(new Pen());
			Rect originalSource = GetVisualRect();

			if (styleFramHost != null && styleFramHost.Effect is DropShadowEffect dropShadowEffect)
			{
				double size = dropShadowEffect.BlurRadius + dropShadowEffect.ShadowDepth;

				originalSource = new Rect(
				new Point(originalSource.X - size, originalSource.Y - size),
				new Size(originalSource.Width + 2 * size, originalSource.Height + 2 * size));
			}

			this.ElementEffect.SetReflection(reflectionInfo, target, originalSource);
		}

		public override void SetShadow(ShadowInfo shadowInfo)
		{
			Rect originalSource = this.GetVisualRect();

			// This applies only when a real frame is set and a preset style is active. A
			// zero-thickness line frame, or an image frame with width index 0, then falls back to
			// the rigid geometry.
			if (this.PictureRahmenInfo.PictureRahmenType != PictureRahmenType.Empty &&
				this.PictureRahmenInfo.PictureRahmenType != PictureRahmenType.None &&
				this.PicturePresetStyle != PicturePresetStyleType.None)
			{
				// 如果是没有边框，直接使用Geometry
				if (PictureRahmenInfo is LineRahmenInfo lineRahmenInfo && Nearly.Equals(lineRahmenInfo.LineRahmenThickness, 0.0, 1e-05))
				{
					this.ElementEffect.SetShadow(RigidGeometryDefinition, shadowInfo, Rotation, 0, Alpha);
					return;
				}

				// 如果是没有边框，直接使用Geometry
				if (PictureRahmenInfo is ImageRahmenInfo imageRahmenInfo && imageRahmenInfo.ImageRahmenWidthIndex == 0)
				{
					this.ElementEffect.SetShadow(RigidGeometryDefinition, shadowInfo, Rotation, 0, Alpha);
					return;
				}
			}

			// 阴影包括所有样式图的阴影
			if (PictureStyleGenerator.RahmanShadowOffset.ContainsKey(PictureRahmenInfo.PictureRahmenType))
			{
				// Frame types with a registered shadow offset cast their shadow from the adjusted
				// visual rect; all other types use the rigid geometry.
				originalSource = PictureStyleGenerator.RahmanShadowOffset[PictureRahmenInfo.PictureRahmenType].Adjust(originalSource, PictureRahmenInfo);

				this.ElementEffect.SetShadow(new RectangleGeometry(originalSource), shadowInfo, Rotation, 0, Alpha);
			}
			else
			{
				this.ElementEffect.SetShadow(RigidGeometryDefinition, shadowInfo, Rotation, 0, Alpha);
			}

		}
		#endregion

		/// <summary>
		/// 获取内部样式边框容器。
		/// </summary>
		/// <param name="isCreate"></param>
		/// <returns></returns>
		internal Panel GetStyleFrameHost(bool isCreate = true)
		{
			// Created lazily and appended after the image host. Passing false only queries, and
			// returns null when no host exists.
			if (isCreate && styleFramHost == null)
			{
				styleFramHost = new Grid();
				Children.Add(styleFramHost);
			}

			return styleFramHost;
		}

		internal void RemoveStyleFrameHost()
		{
			// Removing the host, unlike clearing it, sets the field to null, so GetVisualRect and
			// GetRigidBoundsGeometry fall back to their paths for plain bounds.
			if (styleFramHost != null)
			{
				styleFramHost.Children.Clear();
				styleFramHost.Effect = null;
				Children.Remove(styleFramHost);
				styleFramHost = null;
			}

			// Effects refresh whether or not a host existed. ClearStyleFrameHost refreshes only
			// when one is present.
			RefreshEffect();
		}

		internal void ClearStyleFrameHost()
		{
			if (styleFramHost != null)
			{
				styleFramHost.Children.Clear();
				styleFramHost.Effect = null;
				RefreshEffect();
			}
		}

		/// <summary>
		/// 获取当前显示的图片控件。
		/// </summary>
		/// <returns></returns>
		internal FrameworkElement GetCurrentImagePresenter()
		{
			// Needs Source to have been set; unlike GetAdapterWithVerifying, there is no check
			// here.
			return this.adapter.Presenter;
		}

		internal void InnerClip(Geometry geometry)
		{
			// Clips at the element's Size and records the geometry, so ClippingShape can restore
			// it later.
			GeometryClip(geometry, Size);
		}


		internal void InnerCroppingWithShape(Geometry geometry)
		{
			if (geometry == null)
			{
				return;
			}

			// Uses the image host's rendered size once layout has run. Before the first layout
			// that size is zero, so the element's Size is used and fill adaptation is applied
			// after the clip rather than before.
			Size geometryRenderSize = this.imageHost.RenderSize;

			if (geometryRenderSize.Width > 0 && geometryRenderSize.Height > 0)
			{
				this.UpdatePictureFillAdaptation(true);
				GeometryClip(geometry, geometryRenderSize);
			}
			else
			{
				GeometryClip(geometry, Size);

				this.UpdatePictureFillAdaptation(true);
			}
		}

		internal void ClearInnerClip()
		{
			// Removes fill adaptation, forgets the stored inner clip, and then puts the ellipse
			// clip back if that shape is selected.
			this.UpdatePictureFillAdaptation(false);


			this.innerClipGeometry = null;
			GeometryClipper.Clear(this.imageHost);

			if (this.ClippingShape == ClippingShape.Ellipse)
			{
				var ellipseGeometry = new EllipseGeometry();
				GeometryClipper.Clip(this.imageHost, ellipseGeometry, Size);
			}
		}

		#region Overrides

		/// <summary>
		/// 此实现防止<see cref="ClipToBounds"/>为<c>true</c>。
		/// </summary>
		/// <param name="layoutSlotSize"></param>
		/// <returns></returns>
		protected override Geometry GetLayoutClip(Size layoutSlotSize)
		{
			return null;
		}

		/// <summary>
		/// Each call clears the previous host clip before applying the new one, and remembers the
		/// geometry as the inner clip.
		/// </summary>
		private void GeometryClip(Geometry geometry, Size size)
		{
			GeometryClipper.Clear(this.imageHost);
			GeometryClipper.Clip(this.imageHost, geometry, size);
			innerClipGeometry = geometry;
		}

		#endregion

		#region ITransformSensitive

		void ITransformSensitive.TransformStarted(TransformRoutedEventArgs args)
		{
			// While this flag is set, RefreshEffect does nothing. Rotation, scaling, Manipulate
			// and Manual transforms also remove effects now and restore them in
			// TransformCompleted; other behaviors leave effects in place.
			isMidSession = true;

			if (args.PrimaryBehavior.IsRotation() || args.PrimaryBehavior.IsScaling() || args.PrimaryBehavior == TransformBehavior.Manipulate || args.PrimaryBehavior == TransformBehavior.Manual)
			{
				ElementEffect?.RemoveEffect();
			}

		}

		void ITransformSensitive.TransformCompleted(TransformRoutedEventArgs args)
		{
			isMidSession = false;

			if (args.PrimaryBehavior.IsRotation() || args.PrimaryBehavior.IsScaling() || args.PrimaryBehavior == TransformBehavior.Manipulate || args.PrimaryBehavior == TransformBehavior.Manual)
			{
				ElementEffect?.SetEffect();
			}

		}

		#endregion

		#region IElementInitialize

		void IElementInitialize.OnInitialized(ElementInitializingContext elementInitializeContent)
		{
			RefreshEffect();
		}

		#endregion

		#region IPermittedTransform

		/// <summary>
		/// Uses the same flags as the class's Transform attribute.
		/// </summary>
		PermittedTransforms IPermittedTransform.PermittedTransform => PermittedTransforms.FreeTransform | PermittedTransforms.FlippingFlag | PermittedTransforms.Rotate | PermittedTransforms.FixedRatioByDefaultFlag;

		#endregion

		#region Utilities

		[NotNull]
		private PictureAdapter GetAdapterWithVerifying([CallerMemberName] string propertyName = null)
		{
			// CallerMemberName supplies the caller's name, so a call from OriginalSize reports
			// "OriginalSize" in the message.
			if (adapter == null)
			{
				throw new InvalidOperationException($"在设置 {nameof(Source)} 之前，{propertyName} 属性或方法无效。");
			}

			return adapter;
		}

		private void RefreshEffect()
		{
			// Skipped during a transform session. UpdateLayout runs first so frame children have
			// current ActualWidth and ActualHeight before the effect measures them.
			if (!isMidSession)
			{
				styleFramHost?.UpdateLayout();
				ElementEffect?.SetEffect();
			}
		}

		/// <summary>
		/// Without a frame host, the rect is just the bounds size at the origin.
		/// </summary>
		private Rect GetVisualRect()
		{
			if (styleFramHost == null)
			{
				return new Rect(Bounds.Size);
			}

			// Starting from (0, 0) and the element's Size, the offset takes the most negative
			// child margin and the size takes the largest child dimension. For example, a child
			// with margin (-10, -10) and size 120x120 on a 100x100 picture gives (-10, -10, 120,
			// 120).
			Point offset = new Point();
			Size size = Size;

			List<FrameworkElement> elements = FindAllChild(styleFramHost.Children);
			foreach (var element in elements)
			{
				if (element.Margin.Left < offset.X)
				{
					offset.X = element.Margin.Left;
				}

				if (element.Margin.Top < offset.Y)
				{
					offset.Y = element.Margin.Top;
				}

				if (element.ActualWidth > size.Width)
				{
					size.Width = element.ActualWidth;
				}
				if (element.ActualHeight > size.Height)
				{
					size.Height = element.ActualHeight;
				}
			}
			if (PictureRahmenInfo != null && PictureRahmenInfo.PictureRahmenType == PictureRahmenType.RectOverlapFrame)
			{
				var rect = new Rect(offset, size);
				// RectOverlapFrame边框旋转了354度，需要根据边框旋转后的图像来获取VisualRect
				var sourceRectGeometry = new RectangleGeometry(rect)
				{
					Transform = new RotateTransform(354, rect.Width / 2, rect.Height / 2)
				};
				// Rotation enlarges the bounds, so the rect is shifted back by half the growth on
				// each axis to stay centred on the original.
				double widthIncrease = sourceRectGeometry.Bounds.Width - size.Width;
				double heightIncrease = sourceRectGeometry.Bounds.Height - size.Height;
				return new Rect(new System.Windows.Point(offset.X - widthIncrease / 2, offset.Y - heightIncrease / 2), sourceRectGeometry.Bounds.Size);
			}

			return new Rect(offset, size);
		}

		[Pure]
		private static List<FrameworkElement> FindAllChild(UIElementCollection collection)
		{
			// Depth-first: each Panel is added itself and then its descendants, so nested frame
			// parts are also measured.
			List<FrameworkElement> elements = new List<FrameworkElement>();

			foreach (var c in collection)
			{
				if (c is FrameworkElement element)
				{

					elements.Add(element);
				}

				if (c is Panel panel)
				{
					elements.AddRange(FindAllChild(panel.Children));
				}
			}

			return elements;
		}

		[CanBeNull]
		private Geometry GetOutlinePathGeometry()
		{
			// Crop-to-shape takes precedence and is stroked at Width and Height. Otherwise the
			// last OutlinePathPanel found in traversal order supplies the outline.
			if (this.PictureCropToShapeInfo != null)
			{
				return this.PictureCropToShapeInfo.GetStrokeGeometry(new Size(this.Width, this.Height));
			}

			if (styleFramHost == null)
			{
				return null;
			}

			if(styleFramHost.Children.Count == 0)
			{
				return null;
			}

			Geometry geometry = null;
			List<FrameworkElement> elements = FindAllChild(styleFramHost.Children);
			foreach (var element in elements)
			{
				if (element is OutlinePathPanel outlinePath)
				{
					geometry = outlinePath.OutlinePath.Data;
				}
			}

			return geometry;
		}

		private Geometry GetRigidBoundsGeometry()
		{
			// Checks in order: no clip and no frame gives the plain Size rect or ellipse, and a
			// clip without a frame returns the clip itself.
			if (imageHost.Clip == null && styleFramHost == null)
			{
				if (this.ClippingShape != ClippingShape.Ellipse)
				{
					return new RectangleGeometry(new Rect(Size));
				}
				else
				{
					return new EllipseGeometry(new Rect(Size));
				}
			}

			if (imageHost.Clip != null && styleFramHost == null)
			{
				return imageHost.Clip;
			}

			Rect source = GetVisualRect();
			Geometry outline = GetOutlinePathGeometry();

			if (outline == null)
			{
				// An image frame with no outline path uses the per-type geometry registered for
				// its frame type, when there is one.
				if (this.PictureRahmenInfo is ImageRahmenInfo imageRahmenInfo)
				{
					if (PictureStyleGenerator.RigidBoundsOffset.ContainsKey(this.PictureRahmenInfo.PictureRahmenType))
					{
						return PictureStyleGenerator.RigidBoundsOffset[PictureRahmenInfo.PictureRahmenType].GetRigidBoundsGeometry(imageRahmenInfo, this.Bounds);
					}
				}
			}

			if (outline != null && imageHost.Clip != null)
			{
				if (this.PictureRahmenInfo is ImageRahmenInfo imageRahmen)
				{
					var itemside = outline.Clone();
					// The outline grows by 10 pixels per width index in each dimension, then
					// shifts up and left by the same amount, before it is unioned with the clip.
					// For example, 200x100 at index 2 gives scales of 1.1 and 1.2 and a shift of
					// -20.
					var scaleTransform = new ScaleTransform((Size.Width + imageRahmen.ImageRahmenWidthIndex * 10) / Size.Width,
															(Size.Height + imageRahmen.ImageRahmenWidthIndex * 10) / Size.Height);
					var traslateTransfrom = new TranslateTransform(0 - imageRahmen.ImageRahmenWidthIndex * 10,
																   0 - imageRahmen.ImageRahmenWidthIndex * 10);
					var transform = new TransformGroup();
					transform.Children.Add(scaleTransform);
					transform.Children.Add(traslateTransfrom);
					itemside.Transform = transform;

					return Geometry.Combine(imageHost.Clip, itemside, GeometryCombineMode.Union, null);

				}

				if (this.PictureRahmenInfo is LineRahmenInfo lineRahmen)
				{
					var itemside = outline.Clone();
					// The same construction as for image frames, but it grows by the line
					// thickness instead of 10 pixels per width index.
					var scaleTransform = new ScaleTransform((Size.Width + lineRahmen.LineRahmenThickness) / Size.Width,
															(Size.Height + lineRahmen.LineRahmenThickness) / Size.Height);
					var traslateTransfrom = new TranslateTransform(0 - lineRahmen.LineRahmenThickness, 0 - lineRahmen.LineRahmenThickness);
					var transform = new TransformGroup();
					transform.Children.Add(scaleTransform);
					transform.Children.Add(traslateTransfrom);
					itemside.Transform = transform;

					return Geometry.Combine(imageHost.Clip, itemside, GeometryCombineMode.Union, null);
				}
			}

			if (outline == null || imageHost.Clip == null)
			{
				// Without both an outline and a clip, the visual rect is used. The final union is
				// reached only for frame info of neither known type.
				return new RectangleGeometry(source);
			}

			return Geometry.Combine(imageHost.Clip, outline, GeometryCombineMode.Union, null);
		}

		internal void UpdatePictureFillAdaptation(bool isEnabled)
		{
			if (isEnabled)
			{
				// Uses Width and Height rather than Size, together with the current crop info.
				PictureCroppingShapeAdapter.SetPictureFillAdaptation(this.imageHost, new Size(this.Width, this.Height), this.PictureCropToShapeInfo);
			}
			else
			{

				PictureCroppingShapeAdapter.RemovePictureFillAdaptation(this.imageHost);
			}
		}
		#endregion

		#region IElementSaveInfoProvider

		public IElementSaveInfoProvider ElementSaveInfoProvider => _elementSaveInfoProvider;

		private readonly IElementSaveInfoProvider _elementSaveInfoProvider;

		public PictureSaveInfo GetSaveInfo()
		{
			// Source is mapped back through the URI adapter factory, and the viewbox is saved as a
			// region tagged with the clipping shape. The preset style is written in both the old
			// and the string form.
			var info = new PictureSaveInfo
			{
				Source = (Sytazo.Storage.Standard.Uri)PictureUriAdapterFactory.ReverseAdaptUri(this.Source),
				PictureName = this.FileName,
				Alpha = this.Alpha,
				ViewBoxRect = PictureClipSupporter.ToRegion(Viewbox, this.ClippingShape),
				Style = new PictureStyleSaveInfo
				{
					OldPicturePresetStyle = PictrueStyleTypeHelper.Convert(this.PicturePresetStyle),
					PicturePresetStyle = this.PicturePresetStyle.ToString()
				}
			};

			if (info.Source == null)
			{
				// A null mapped source is only logged; the save info is still returned.
				Log.Error($"[Picture] [GetSaveInfo] Error, Source is null!! {Source} {Source?.LocalPath} {this.fileInfo?.FullName}");
			}

			info.MetaData = GetPictureMetaData();

			// Frame details are saved only when the frame is not Empty and a preset style is
			// active.
			if (this.PictureRahmenInfo.PictureRahmenType != PictureRahmenType.Empty &&
				this.PicturePresetStyle != PicturePresetStyleType.None)
			{
				if (this.PictureRahmenInfo is ImageRahmenInfo imageRahmen)
				{
					info.Style.PictureRahmenStyle = new PictureRahmenStyleSaveInfo
					{
						RahmenStyle = imageRahmen.PictureRahmenType.ToString(),
						ImageRahmenWidthIndex = imageRahmen.ImageRahmenWidthIndex
					};
				}
				else if (this.PictureRahmenInfo is LineRahmenInfo lineRahmen)
				{
					info.Style.PictureRahmenStyle = new PictureRahmenStyleSaveInfo
					{
						RahmenStyle = lineRahmen.PictureRahmenType.ToString(),
						LineRahmenBrush = (Sytazo.Storage.Standard.Brush)(Brush)lineRahmen.LineRahmenBrush,
						LineRahmenThickness = lineRahmen.LineRahmenThickness
					};
				}
			}

			// The effects list is created on first use and filled in the order reflection, shadow,
			// glow.
			if (ElementEffect.ContainReflection)
			{
				if (info.Style.Effects == null)
				{
					info.Style.Effects = new List<EffectSaveInfo>();
				}
				info.Style.Effects.Add(ElementEffect.ReflectionInfo.GetSaveInfo());
			}

			if (ElementEffect.ContainShadow)
			{
				if (info.Style.Effects == null)
				{
					info.Style.Effects = new List<EffectSaveInfo>();
				}
				info.Style.Effects.Add(ElementEffect.ShadowInfo.GetSaveInfo());
			}

			if (ElementEffect.ContainGlowInfo)
			{
				if (info.Style.Effects == null)
				{
					info.Style.Effects = new List<EffectSaveInfo>();
				}
				info.Style.Effects.Add(ElementEffect.GlowInfo.GetSaveInfo());
			}

			if (this.PictureCropToShapeInfo != null && this.PicturePresetStyle == PicturePresetStyleType.None)
			{
				// Crop-to-shape is saved as an extension only when no preset style is active.
				info.Style.Extensions.Add(this.PictureCropToShapeInfo.ToPictureCroppingWithShapeSaveInfo(this.Size));
			}

			// The adapter appends its own data last. It is dereferenced without a check, so Source
			// must have been set.
			adapter.AppendSaveInfo(info);

			return info;
		}

		public void SetSaveInfo(PictureSaveInfo info)
		{
			try
			{
				// Source is set first, inside the try, because everything below needs an adapter.
				// Any failure (a relative URI, an unsupported extension, a missing file) switches
				// to the placeholder when it exists, and then skips the viewbox, styles, effects
				// and alpha.
				var newUri = PictureUriAdapterFactory.AdaptUri((Uri)info.Source);
				if (newUri != null && !newUri.IsAbsoluteUri)
				{
					throw new InvalidOperationException("Picture Not Support Relative Uri. " + newUri.OriginalString);
				}
				// HandleInvalidSource may point Source at a converted copy of the file rather than
				// the saved one.
				this.Source = HandleInvalidSource(newUri?.LocalPath);
				// Replaces the FileName that the Source setter derived from the file with the
				// saved name.
				this.FileName = info.PictureName;

				CheckSource();
				CheckFileName();
			}
			catch (Exception exception)
			{
				Log.Error("[Picture] SetSaveInfo Failed", exception);
				if (!string.IsNullOrEmpty(placeHolderImagePath) && File.Exists(placeHolderImagePath))
				{
					this.Source = new Uri(placeHolderImagePath);
					return;
				}
				throw;
			}

			// Must come after Source, because converting the viewbox needs the adapter's original
			// size.
			PictureClipSupporter.SetViewBoxRectByRegion(this, info.ViewBoxRect);

			if (info.Style != null)
			{
				// Prefers the string form of the preset style and falls back to the old form when
				// it is blank.
				if (string.IsNullOrWhiteSpace(info.Style.PicturePresetStyle))
				{
					this.PicturePresetStyle = PictrueStyleTypeHelper.Convert(info.Style.OldPicturePresetStyle);
				}
				else
				{
					this.PicturePresetStyle = PictrueStyleTypeHelper.Convert(info.Style.PicturePresetStyle);
				}
			}

			// Frames are restored only for the Empty preset, and crop-to-shape only for None.
			if (info.Style?.PictureRahmenStyle != null && this.PicturePresetStyle == PicturePresetStyleType.Empty)
			{
				PictureRahmenInfo pictureRahmenInfo = PictureRahmenInfo.CreatePictureRahmenInfo(info.Style.PictureRahmenStyle.RahmenStyle);

				if (pictureRahmenInfo is ImageRahmenInfo imageRahmenInfo)
				{
					if (info.Style.PictureRahmenStyle.ImageRahmenWidthIndex.HasValue)
					{
						imageRahmenInfo.ImageRahmenWidthIndex = info.Style.PictureRahmenStyle.ImageRahmenWidthIndex.Value;
					}

					this.PictureRahmenInfo = imageRahmenInfo;
				}
				else if (pictureRahmenInfo is LineRahmenInfo lineRahmenInfo)
				{
					Brush tempBrush = (Brush)info.Style.PictureRahmenStyle.LineRahmenBrush;
					// Only solid-colour brushes are kept; any other brush, or null, becomes white
					// and a warning is logged.
					if (tempBrush is SolidColorBrush brush)
					{
						lineRahmenInfo.LineRahmenBrush = brush;
					}
					else
					{
						lineRahmenInfo.LineRahmenBrush = System.Windows.Media.Brushes.White;
						Log.Warn("LineRahmenBrush is Not SolidColorBrush, Not Supported, Value is " + (tempBrush?.ToString() ?? "NULL"));
					}

					if (info.Style.PictureRahmenStyle.LineRahmenThickness.HasValue)
					{
						lineRahmenInfo.LineRahmenThickness = info.Style.PictureRahmenStyle.LineRahmenThickness.Value;
					}

					this.PictureRahmenInfo = lineRahmenInfo;
				}
			}
			else if(this.PicturePresetStyle == PicturePresetStyleType.None)
			{
				PictureCropToShapeInfo cropToShapeInfo;
				if (PictureCropToShapeInfo.CreateSettingInstance(info, out cropToShapeInfo))
				{
					this.PictureCropToShapeInfo = cropToShapeInfo;
					// The crop info is also turned into line frame info. Assigning it runs
					// SetPictureRahmenInfo, which can reapply the shape crop.
					this.PictureRahmenInfo = cropToShapeInfo.ToLineRahmenInfo();
				}
			}

			if (info.Style?.Effects != null)
			{
				// Existing effects are removed before the saved ones are applied. With no effect
				// list, shadow and reflection types are reset to None, while glow is left as it
				// is.
				ElementEffect.RemoveEffect();
				foreach (var saveInfo in info.Style.Effects)
				{
					if (saveInfo is ReflectionSaveInfo reflectionSaveInfo)
					{
						ElementEffect.ReflectionInfo = ReflectionInfo.ConvertFromSaveInfo(reflectionSaveInfo);
					}
					else if (saveInfo is ShadowSaveInfo shadowInfo)
					{
						ElementEffect.ShadowInfo = ShadowInfo.GetShadowInfoFromSaveInfo(shadowInfo);
					}
					else if (saveInfo is GlowSaveInfo glowInfo)
					{
						ElementEffect.GlowInfo = GlowInfo.GetGlowInfoFromSaveInfo(glowInfo);
					}
				}
			}
			else
			{
				this.ElementEffect.ShadowType = ShadowType.None;
				this.ElementEffect.ReflectionType = ReflectionType.None;
			}

			// Applied after the styles, so it also reaches any style frame host created while they
			// were being set.
			this.Alpha = info.Alpha;

			// The adapter restores its own data last, mirroring AppendSaveInfo.
			adapter.ApplySaveInfo(info);

		}

		private PictureMetaData GetPictureMetaData()
		{
			// Returns empty metadata when there is no adapter, instead of throwing.
			if (this.adapter == null)
			{
				return new PictureMetaData();
			}
			else
			{
				return new PictureMetaData
				{
					PictureSize = (Sytazo.Storage.Standard.Size)this.adapter.OriginalSize,
					FileSize = this.adapter.FileInfo.Length
				};
			}
		}
		#endregion

		#region HW

		/// <summary>
		/// A null or empty path returns null. Extensions registered with the factory pass through
		/// unchanged. For example, "a.WMF" is lowercased to ".wmf" and then fixed as a metafile.
		/// </summary>
		public static Uri HandleInvalidSource(string file)
		{
			String tempFile = file;

			if (!string.IsNullOrEmpty(file))
			{
				var fileExt = Path.GetExtension(file).ToLowerInvariant();
				if (IsFileExtensionNeedFix(fileExt))
				{
					if (fileExt == ".wmf" || fileExt == ".emf")
					{
						tempFile = EnhancedGraphicsMetafile.FixEnhancedGraphicsMetafile(file);
					}
					else if (string.IsNullOrWhiteSpace(fileExt) || pictureFactory.MaySupport(fileExt))
					{
						tempFile = FixMaySupportFile(file);
					}
					else
					{
						throw new NotSupportedException("Unsupported image file found when loading " + file + ".");
					}
				}
			}

			if (string.IsNullOrEmpty(tempFile))
			{
				return null;
			}
			// An absolute Uri needs a rooted path, so a relative path fails here.
			return new Uri(tempFile, UriKind.Absolute);
		}

		private static string FixMaySupportFile(string file)
		{
			var newName = GetNewName(file, ".png");

			if (File.Exists(file))
			{
				// The bytes are copied unchanged under the new name. File.Copy without overwrite
				// throws if that name already exists.
				File.Copy(file, newName);
			}
			else
			{
				throw new FileNotFoundException("File not found when setting picture save info.", file);
			}

			return newName;
		}

		private static bool IsFileExtensionNeedFix(string ext)
		{
			// An empty extension always counts as needing a fix, as does any extension the factory
			// has not registered.
			return string.IsNullOrEmpty(ext) || !pictureFactory.IsRegistered(ext);
		}

		private static string GetNewName(string file, string ext)
		{
			return EnhancedGraphicsMetafile.GetNewName(file, ext);
		}

		#endregion
	}
}
