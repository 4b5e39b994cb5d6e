/*
 * Groups several animations under one owner and duration: setting Owner or Duration on the group
 * copies the new value into every current child, and Begin and Stop are forwarded to each child in
 * list order, so the children run side by side. Children added after a change keep their own
 * values until the next change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Effect.Animations
{	
	/// <summary>
	/// 组合动画
	/// </summary>
	public class ComposedAnimation : Animation
	{
		internal ComposedAnimation()
		{
			Children = new List<Animation>();
			PropertyChanged += OnPropertyChanged;
		}

		public ComposedAnimation(UIElement owner) : base(owner)
		{
			Children = new List<Animation>();
			PropertyChanged += OnPropertyChanged;
		}

		public List<Animation> Children { get; set; }

		protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			var properyName = args.PropertyName;
			switch (properyName)
			{
				case "Owner":
					{
						foreach (var child in Children)
						{
							child.Owner = Owner;
						}
					}
					break;
				case "Duration":
					{
						foreach (var child in Children)
						{
							child.Duration = Duration;
						}
					}
					break;
			}
		}

		public override SaveInfo GetObjectData()
		{
			var info = base.GetObjectData();
			for (int i = 0; i < Children.Count; i++)
			{
				// Each child is stored as a nested package keyed by its position in the list.
				info.AddPackage(String.Format("Children[{0}]", i), Children[i].GetObjectData());
			}
			return info;
		}

		public override void SetObjectData(SaveInfo info)
		{
			base.SetObjectData(info);
			// Loaded children are appended to the existing list, and packages that do not convert
			// to an Animation are skipped.
			foreach (var item in info.PackageCollection)
			{
				var child = item.ToObject() as Animation;
				if (child != null)
				{
					Children.Add(child);
				}
			}
		}

		public override void Begin()
		{
			foreach (var child in Children)
			{
				child.Begin();
			}
		}

		public override void Stop()
		{
			foreach (var child in Children)
			{
				child.Stop();
			}
		}
	}
}
