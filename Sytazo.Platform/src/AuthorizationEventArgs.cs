/*
 * Carries data between AuthorizationService and the client hooks: the activating and deactivating
 * arguments record flags the service reads after the hook returns, while result arguments are
 * filled by the service. Constructors with parameters are internal, so only this assembly creates
 * those instances.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using SWCoreSharp.SWAuthorization.SWAuthClients;

namespace Sytazo.Platform
{
	[SuppressMessage("ReSharper", "MemberCanBeProtected.Global")]
	public abstract class AuthorizationArgs
	{
		protected AuthorizationArgs()
		{
		}
	}


	public class ActivatingArgs : AuthorizationArgs
	{
		/// <summary>
		/// 激活码
		/// </summary>
		public string SerialCode { get; set; }

		/// <summary>
		/// 异步方式完成后的通知回调
		/// </summary>
		public Action<ActivatedArgs> ActivateAsyncCallback { get; set; }

		/// <summary>
		/// 取消激活，这不会影响事件传递，后续处理者会接收到已取消的信息
		/// </summary>
		public void Cancel()
		{
			// Only sets a flag; the service checks it after OnActivating returns, so it cannot
			// stop an activation already started with ActivateAsync.
			IsCanceled = true;
		}

		/// <summary>
		/// 异步激活
		/// </summary>
		public void ActivateAsync()
		{
			// The flag is set before the service delegate runs, and that delegate reads SerialCode
			// and ActivateAsyncCallback at this moment, so both must be assigned before calling.
			IsAsync = true;
		    if (_activateAsyncCalled != null)
		    {
		        _activateAsyncCalled.Invoke(this);
		    }
		}


		internal bool IsCanceled { get; private set; }

		internal bool IsAsync { get; private set; }

		internal ActivatingArgs(Action<ActivatingArgs> activateAsyncCalled)
		{
			_activateAsyncCalled = activateAsyncCalled;
		}

		private readonly Action<ActivatingArgs> _activateAsyncCalled;
	}


	/// <summary>
	/// Written only by the service; ErrorCode stays null when the failure is neither of the two
	/// auth exception types.
	/// </summary>
	public class ActivatedArgs : AuthorizationArgs
	{
		/// <summary>
		/// 激活所得出错误信息的错误代码
		/// </summary>
		public string ErrorCode { get; internal set; }

		/// <summary>
		/// 激活所得出的异常
		/// </summary>
		public Exception Exception { get; internal set; }

		/// <summary>
		/// 激活的结果
		/// </summary>
		public ActivationResult Result { get; internal set; }
	}


	public class DeactivatingArgs : AuthorizationArgs
	{
		/// <summary>
		/// 授权客户端是否支持反激活
		/// </summary>
		/// <seealso cref="SWAuthClientBase.IsSupportAntiRegister"/>
		public bool IsDeactivationSupported { get; internal set; }

		/// <summary>
		/// 异步方式完成后的通知回调
		/// </summary>
		public Action<DeactivatedArgs> DeactivateAsyncCallback { get; set; }

		/// <summary>
		/// 取消反激活，这不会影响事件传递，后续处理者会接收到已取消的信息
		/// </summary>
		public void Cancel()
		{
			IsCanceled = true;
		}

		/// <summary>
		/// 异步方式进行反激活
		/// </summary>
		public void DeactivateAsync()
		{
			// Same order as ActivateAsync: the delegate starts deactivation immediately and
			// captures DeactivateAsyncCallback as it is at this point.
			IsAsync = true;
		    if (_deactivateAsyncCalled != null)
		    {
		        _deactivateAsyncCalled.Invoke(this);
		    }
		}


		internal bool IsCanceled { get; private set; }

		internal bool IsAsync { get; private set; }

		internal DeactivatingArgs(Action<DeactivatingArgs> deactivateAsyncCalled)
		{
			_deactivateAsyncCalled = deactivateAsyncCalled;
		}

		private readonly Action<DeactivatingArgs> _deactivateAsyncCalled;
	}


	public class DeactivatedArgs : AuthorizationArgs
	{
		/// <summary>
		/// 反激活所得出错误信息的错误代码
		/// </summary>
		public string ErrorCode { get; internal set; }

		/// <summary>
		/// 反激活所得出的异常
		/// </summary>
		public Exception Exception { get; internal set; }

		/// <summary>
		/// 真实withdraw时候的序列号
		/// </summary>
		public string SerialCode { get; internal set; }

		/// <summary>
		/// 反激活的结果
		/// </summary>
		public ActivationResult Result { get; internal set; }
	}


	public class ActivationVerifyArgs : AuthorizationArgs
	{
		/// <summary>
		/// 激活
		/// </summary>
		public void Activate()
		{
			// The service reads this flag after OnFunctionVerified returns and then runs
			// Activate(false).
			IsActivationRequired = true;
		}



		internal bool IsActivationRequired { get; private set; }
	}


	[SuppressMessage("ReSharper", "MemberCanBeProtected.Global")]
	public class ActivationStateChangedArgs : AuthorizationArgs
	{
		/// <summary>
		/// A snapshot of the two flags taken when the event is raised, so later State changes do
		/// not alter it.
		/// </summary>
		internal ActivationStateChangedArgs(bool isActivated, bool isPermanent)
		{
			IsActivated = isActivated;
			IsPermanent = isPermanent;
		}

		/// <summary>
		/// 是否已经激活
		/// </summary>
		public bool IsActivated { get; private set; }

        /// <summary>
        /// 是否为永久授权
        /// </summary>
        public bool IsPermanent { get; private set; }
	}
}
