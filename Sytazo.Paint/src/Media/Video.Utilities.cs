/*
 * Implements IPermittedTransform explicitly, reporting free render transforms as the permitted
 * transform for the video.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Features.Storage;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Media
{
	public sealed partial class Video
	{
		#region IPermittedTransform

		PermittedTransforms IPermittedTransform.PermittedTransform => PermittedTransforms.FreeRenderTransform;

		#endregion IPermittedTransform
	}
}
