/*
 * Holds the activation flags and remaining trial time as bindable properties. Each setter ignores
 * a value equal to the current one and otherwise raises PropertyChanged, delivered on the
 * application's UI thread even when the value is set from a background task. AuthorizationService
 * keeps one shared instance and also creates temporary ones to compute fresh results.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Sytazo.Windows;
using Sytazo.Windows.Annotations;

namespace Sytazo.Platform
{
	public class ActivationState : INotifyPropertyChanged
	{
		/// <summary>
		/// Runs handlers inline when already on the application dispatcher's thread; otherwise it
		/// queues them with BeginInvoke, so a background caller returns before handlers run, and
		/// they read whatever the property holds at that later time.
		/// </summary>
		[NotifyPropertyChangedInvocator]
		private void RaisePropertyChanged<T>([NotNull][Sytazo.Windows.Annotations.InstantHandle] System.Linq.Expressions.Expression<Func<T>> propertyExpression)
		{
			var handler = PropertyChanged;
			if(handler != null)
			{
				var dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
				var appDispatcher = System.Windows.Application.Current.Dispatcher;
				var args = new PropertyChangedEventArgs(ExpressionExtensions.GetPropertyName(propertyExpression));

				if(dispatcher == appDispatcher)
				{
					handler.Invoke(this, args);
				}
				else
				{
					appDispatcher.BeginInvoke(handler, this, args);
				}
			}
		}


		/// <summary>
		/// 是否为原厂
		/// </summary>
		public bool IsOemActivated
		{
			get { return _isOemActivated; }
			// Internal setter: only code in this assembly, chiefly AuthorizationService, changes
			// these flags.
			internal set
			{
				if(_isOemActivated == value)
				{
					return;
				}

				_isOemActivated = value;
				RaisePropertyChanged(() => IsOemActivated);
			}
		}

        /// <summary>
        /// 是否为永久授权
        /// </summary>
        public bool IsPermanent
        {
            get { return _isPermanent; }
            internal set
            {
                if (_isPermanent == value)
                {
                    return;
                }
                _isPermanent = value;
                RaisePropertyChanged(()=>IsPermanent);
            }
        }

		/// <summary>
		/// 是否为试用
		/// </summary>
		public bool IsTrial
		{
			get { return _isTrial; }
			internal set
			{
				if(_isTrial == value)
				{
					return;
				}

				_isTrial = value;
				RaisePropertyChanged(() => IsTrial);
			}
		}

		/// <summary>
		/// 是否已经激活
		/// </summary>
		public bool IsActivated
		{
			get { return _isActivated; }
			internal set
			{
				if(_isActivated == value)
				{
					return;
				}

				_isActivated = value;
				RaisePropertyChanged(() => IsActivated);
			}
		}

		/// <summary>
		/// 剩余时间
		/// </summary>
		[SuppressMessage("ReSharper", "ValueParameterNotUsed")]
		public TimeSpan TimeLeft
		{
			get { return _timeLeft; }
			// Unlike the flags, TimeLeft has a public setter, so code outside the assembly can
			// change it too.
			set
			{
				if(_timeLeft == value)
				{
					return;
				}

				_timeLeft = value;
				RaisePropertyChanged(() => TimeLeft);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private bool _isOemActivated;

	    private bool _isPermanent;

		private bool _isTrial;

		private bool _isActivated;

		private TimeSpan _timeLeft;
	}
}
