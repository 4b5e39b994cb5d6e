/*
 * Base for every effect animation: it holds the target element, a play length that defaults to
 * 1500 ms and a start delay, and raises PropertyChanged only when one of these really changes.
 * Subclasses supply Begin and Stop and call OnCompleted when playback ends, which fires Completed.
 * GetObjectData and SetObjectData write and read the extensions and both times under fixed keys,
 * and subclasses extend them by calling the base first and then adding their own keys.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Effect.Animations
{
	/// <summary>
	/// 动画
	/// </summary>
	public abstract class Animation : IAnimation
	{
		protected Animation()
		{
			Duration = DefaultDuration;
			Extensions = new ExtensionCollection<IAnimation>(this);
		}

		protected Animation(UIElement owner)
		{
			Owner = owner;
			Duration = DefaultDuration;
			Extensions = new ExtensionCollection<IAnimation>(this);
		}

		public abstract void Begin();

		public abstract void Stop();

		public ExtensionCollection<IAnimation> Extensions { get; private set; }

		public event PropertyChangedEventHandler PropertyChanged;

		public event EventHandler Completed;

		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		protected virtual void OnCompleted()
		{
			if (Completed != null)
			{
				Completed(this, new EventArgs());
			}
		}

		public UIElement Owner
		{
			get { return _owner; }
			set
			{
				if (!Equals(_owner, value))
				{
					_owner = value;
					OnPropertyChanged("Owner");
				}
			}
		}

		public TimeSpan Duration
		{
			get { return _duration; }
			set
			{
				if (_duration != value)
				{
					_duration = value;
					OnPropertyChanged("Duration");
				}
			}
		}

		public TimeSpan BeginTime
		{
			get { return _beginTime; }
			set
			{
				if (_beginTime != value)
				{
					_beginTime = value;
					OnPropertyChanged("BeginTime");
				}
			}
		}

		public virtual SaveInfo GetObjectData()
		{
			SaveInfo info = SaveInfoFactory.New(this);
			info.SaveExtensions(Extensions);
			info.SetTimeSpan("Duration", Duration);
			info.SetTimeSpan("BeginTime", BeginTime);
			return info;
		}

		public virtual void SetObjectData(SaveInfo info)
		{
			info.LoadExtensions(Extensions);

			// Missing keys fall back to the constructor defaults, so an empty SaveInfo yields a
			// 1500 ms duration and a zero begin time.
			Duration = info.GetTimeSpan("Duration", DefaultDuration);
			BeginTime = info.GetTimeSpan("BeginTime", TimeSpan.FromMilliseconds(0));
		}

		private static readonly TimeSpan DefaultDuration = TimeSpan.FromMilliseconds(1500.0);

		private UIElement _owner;
		private TimeSpan _duration;
		private TimeSpan _beginTime;
	}
}
