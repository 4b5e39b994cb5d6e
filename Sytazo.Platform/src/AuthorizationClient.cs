using System;
using System.Windows.Threading;
using SWCoreSharp.SWAuthorization.SWAuthClients;

namespace Sytazo.Platform
{
	/// <summary>
	/// Subclasses supply the auth client and override the hooks that the service calls around
	/// activation, deactivation and verification.
	/// </summary>
	public abstract class AuthorizationClient
	{
		private SWAuthClientBase _clientInfo;

		internal SWAuthClientBase ClientInfo
		{
			// The client is created on first access and kept for the life of this object.
			get { return _clientInfo ?? (_clientInfo = CreateClientInfo()); }
		}

		protected internal abstract SWAuthClientBase CreateClientInfo();

		public virtual bool IsActivatedInDebug
		{
			get { return false; }
		}

		public virtual bool IsOemVerifyRequired
		{
			get { return true; }
		}

		/// <summary>
		/// 当执行 <see cref="AuthorizationService.Activate"/> 即将执行后触发
		/// </summary>
		/// <param name="e"></param>
		protected internal virtual void OnActivating(ActivatingArgs e)
		{
			// 很多事件会在后台线程触发，但是下列操作会改 UI，所以为了方便，调用 Dispatcher 方法
			var dispatcher = Dispatcher.CurrentDispatcher;

			// This captures the dispatcher of the thread running OnActivating. OnActivated is then
			// queued back to it at Background priority, even though activation finishes on a
			// worker task.
			e.ActivateAsyncCallback = args => dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => OnActivated(args)));

			// 默认支持异步激活
			e.ActivateAsync();
		}


		/// <summary>
		/// 当激活结束时触发，如果需要的话可以重试
		/// </summary>
		/// <param name="e"></param>
		protected internal virtual void OnActivated(ActivatedArgs e)
		{
		}

		/// <summary>
		/// 当反激活即将执行前触发
		/// </summary>
		/// <param name="e"></param>
		protected internal virtual void OnDeactivating(DeactivatingArgs e)
		{
		}

		/// <summary>
		/// 当反激活执行后触发
		/// </summary>
		/// <param name="e"></param>
		protected internal virtual void OnDeactivated(DeactivatedArgs e)
		{
		}

		/// <summary>
		/// 当需要验证时触发
		/// </summary>
		/// <param name="e"></param>
		protected internal virtual void OnFunctionVerified(ActivationVerifyArgs e)
		{
		}

		/// <summary>
		/// 当 IsActivated 值变化时触发
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnActivationStateChanged(ActivationStateChangedArgs e)
		{
		}

		/// <summary>
		/// 当 IsActivated 值变化时触发
		/// </summary>
		/// <param name="e"></param>
		internal void RaiseActivationStateChanged(ActivationStateChangedArgs e)
		{
            // 保证 OnActivationStateChanged 在 UI 线程执行
			DispatcherCall(() => OnActivationStateChanged(e));
		}

		/// <summary>
		/// When already on the application's dispatcher thread, the action runs inline; otherwise
		/// it is queued and runs after the caller returns. Application.Current must be set.
		/// </summary>
		private static void DispatcherCall(Action action)
		{
			if(Dispatcher.CurrentDispatcher == System.Windows.Application.Current.Dispatcher)
			{
				//当前线程和应用程序线程相同，直接执行
				action.Invoke();
			}
			else
			{
				//当前线程和应用程序线程不同，切换回应用程序线程执行
				System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, action);
			}
		}
	}
}
