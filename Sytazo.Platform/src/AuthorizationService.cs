/*
 * Drives licensing through the current client's auth object: it computes activation status,
 * registers and withdraws serials, and mirrors results into one shared State object. Activation
 * and deactivation call the client's hooks first, then stop, hand off to a background task started
 * from the hook, or run synchronously. Each attempt that runs reports to the client callback and
 * then recomputes State. CurrentClient must be set before any member other than State is used.
 */
using System;
using SWCoreSharp.SWAuthorization.SWAuthClients;
using Sytazo.IO;
using Sytazo.Windows.Annotations;

namespace Sytazo.Platform
{
	public static class AuthorizationService
	{
		/// <summary>
		/// 当前使用的授权客户端
		/// </summary>
		[CanBeNull]
		private static AuthorizationClient _currentClientInfo;

	    [NotNull]
	    public static AuthorizationClient CurrentClient
	    {
	        get
	        {
	            if (_currentClientInfo == null)
	            {
	                throw new InvalidOperationException("在使用注册服务之前，请先设置 CurrentClient 的值以提供必要的服务参数。");
	            }
	            return _currentClientInfo;
	        }
	        // Reading ClientInfo here creates the client info object if needed and hooks the
	        // hardware-binding callback; a null value throws NullReferenceException at this point.
	        set
	        {
	            _currentClientInfo = value;
	            _currentClientInfo.ClientInfo.OnHardwareBindingSucceed = OnHardwareBindingSucceed;
	        }
	    }
	    /// <summary>
	    /// Cached on the first AuthClient read and never reset, so replacing CurrentClient later
	    /// does not change the object AuthClient returns.
	    /// </summary>
	    private static SWAuthClientBase _currentSWAuthClient;

		[NotNull]
		private static SWAuthClientBase AuthClient
		{
			get { return _currentSWAuthClient ?? (_currentSWAuthClient = CurrentClient.ClientInfo); }
		}


		/// <summary>
		/// 提供对 <see cref="ActivationState"/> 的访问。
		/// </summary>
		public static ActivationState State
		{
			get { return _state ?? (_state = new ActivationState()); }
		}

		private static ActivationState _state;

		/// <summary>
		/// Called by the auth object when hardware binding succeeds; sets State as OEM and
		/// permanent, then notifies the client.
		/// </summary>
		private static void OnHardwareBindingSucceed()
		{
			State.IsActivated = true;
			State.IsOemActivated = true;
			State.IsPermanent = true;
			State.IsTrial = false;

			CurrentClient.RaiseActivationStateChanged(new ActivationStateChangedArgs(true, true));
		}

		/// <summary>
		/// 校验当前注册状态
		/// </summary>
		/// <param name="client"></param>
		/// <returns>代表注册状态的 <see cref="ActivationState"/> 类的一个新实例</returns>
		public static ActivationState GetActivationState(AuthorizationClient client = null)
		{
			// Works on a new ActivationState and leaves the shared State untouched;
			// UpdateActivationState copies the result across.
			client = client ?? CurrentClient;

			var clientInfo = client.ClientInfo;
			var state = new ActivationState();

			// 判断OEM是够需要验证
			if(client.IsOemVerifyRequired)
			{
				try
				{
					// A hardware-binding exception is logged, and the method falls through to the
					// offline license check.
					state.IsOemActivated = clientInfo.VerifyHardwareBinding();

					if(state.IsOemActivated)
					{
						state.IsActivated = true;
						state.IsPermanent = true;
						state.IsTrial = false;

						// 如果 OEM2 验证激活，则更新 ActivationState 状态
						client.RaiseActivationStateChanged(new ActivationStateChangedArgs(true, true));
						// This early return leaves TimeLeft at zero.
						return state;
					}
				}
				catch(SWAuthException ex)
				{
					LogService.WriteError("HardwareBinding Error", ex);
				}
				catch(Exception ex)
				{
					LogService.WriteError("HardwareBinding Error", ex);
				}
			}

			// 验证登录注册信息
			try
			{
				clientInfo.VerifyRegisterOffline();
				// Example: a trial license with LicenseParam 5 gives IsPermanent false, IsTrial
				// true, IsActivated true and TimeLeft of five days; with LicenseParam 0 it is not
				// activated.
				state.IsPermanent = clientInfo.LicenseType == SWAuthLicenseType.Rigster;
				state.IsTrial = clientInfo.IsTrial;

				if(state.IsPermanent)
				{
					// 永久激活
					state.IsActivated = true;
				}
				else if(state.IsTrial)
				{
					// 试用激活
					state.IsActivated = clientInfo.LicenseParam > 0;
				}
				else
				{
					// 未激活
					state.IsActivated = false;
				}
			}
			catch(Exception)
			{
				// Any failure of the offline check clears all three flags, but TimeLeft below is
				// still taken from LicenseParam.
				state.IsPermanent = false;
				state.IsTrial = false;
				state.IsActivated = false;
			}

			// 试用时长
			var licenseParamDay = client.ClientInfo.LicenseParam;

			state.TimeLeft = TimeSpan.FromDays(licenseParamDay);

		    return state;
		}

        /// <summary>
        /// 更新 State 类中的项
        /// </summary>
		public static void UpdateActivationState()
		{
			// Each State setter raises PropertyChanged only for values that change; the client
			// event is raised every time.
			var activationState = GetActivationState(CurrentClient);
			State.IsActivated = activationState.IsActivated;
			State.IsOemActivated = activationState.IsOemActivated;
			State.IsPermanent = activationState.IsPermanent;
			State.IsTrial = activationState.IsTrial;
			State.TimeLeft = activationState.TimeLeft;

			CurrentClient.RaiseActivationStateChanged(new ActivationStateChangedArgs(State.IsActivated, State.IsPermanent));
		}


		/// <summary>
		/// 激活应用程序
		/// </summary>
        /// <param name="activateIfActivated">已激活时是否依然执行激活</param>
		public static void Activate(bool activateIfActivated = false)
		{
			// 不为永久授权，或者强制执行的情况下才执行激活操作
            if(activateIfActivated || !State.IsPermanent)
            {
				ActivateInner();
            }

			// 修改状态
			if(State.IsPermanent || (State.IsTrial && AuthClient.LicenseParam > 0))
			{
				// 只要是最终状态为注册状态，就强行的将其表示为已经激活
				// 因为注册时自动激活的原因
				State.IsActivated = true;
			}

			// When activation went to a background task, ActivateInner has already returned, so
			// this check and event use the state from before registration; the task raises the
			// event again through UpdateActivationState when it finishes.
			CurrentClient.RaiseActivationStateChanged(new ActivationStateChangedArgs(State.IsActivated, State.IsPermanent));
		}

		/// <summary>
		/// UI层激活信息
		/// </summary>
		private static void ActivateInner()
		{
			// 激活前的核心操作
			var activatingArgs = new ActivatingArgs(args => ActivateAsync(args.SerialCode, args.ActivateAsyncCallback));

			// 调用激活前的操作函数
			CurrentClient.OnActivating(activatingArgs);

			// 如果调用了 Cancel，则不执行激活操作
			if(activatingArgs.IsCanceled)
			{
				return;
			}

			// 如果调用 ActivateAsync() 方法，则异步激活过程代表该过程已经完成
			if(activatingArgs.IsAsync)
			{
				return;
			}

			// 如果激活码为 null，则不执行激活
			if(activatingArgs.SerialCode == null)
			{
				// With no serial the method ends without calling OnActivated or changing State.
				return;
			}

			ActivateSync(activatingArgs.SerialCode, args => CurrentClient.OnActivated(args));
		}

		private static void ActivateSync(string serialCode, Action<ActivatedArgs> callback)
		{
			var activatedArgs = new ActivatedArgs();

			try
			{
				// On the async path this runs on a thread-pool thread; the State setters marshal
				// their notifications to the UI thread.
				AuthClient.Register(serialCode);
				State.IsPermanent = SWAuthLicenseType.Rigster == AuthClient.LicenseType;
				State.IsTrial = AuthClient.IsTrial;
				State.IsActivated = true;
				activatedArgs.Result = ActivationResult.Succeeded;
			}
			catch(SWAuthException ex)
			{
				State.IsActivated = false;
				activatedArgs.Result = ActivationResult.FailedByClient;
				activatedArgs.Exception = ex;
				activatedArgs.ErrorCode = ex.ErrorCode;
			}
			catch(SWAuthResponseException ex)
			{
				State.IsActivated = false;
				activatedArgs.Result = ActivationResult.FailedByServer;
				activatedArgs.Exception = ex;
				activatedArgs.ErrorCode = ex.ErrorCode;
			}
			catch(Exception ex)
			{
				State.IsActivated = false;
				activatedArgs.Result = ActivationResult.FailedByOtherReason;
				activatedArgs.Exception = ex;
			}
			finally
			{
				// The callback runs even after a failure, before UpdateActivationState re-reads
				// the license; on the async path the client's default callback only queues
				// OnActivated on a dispatcher.
				callback(activatedArgs);
				UpdateActivationState();
			}
		}

		private static void ActivateAsync(string serialCode, Action<ActivatedArgs> callback)
		{
			var task = new System.Threading.Tasks.Task(() => ActivateSync(serialCode, callback));
			task.Start();
		}


		/// <summary>
		/// 取消激活
		/// </summary>
		public static void Deactivate()
		{
			DeactivateInner();
		}

		/// <summary>
		/// 一个用于内部取消激活的方法
		/// </summary>
		public static void DeactivateInner()
		{
			// The support flag reaches OnDeactivating before the support check below, so the hook
			// runs even when withdrawal is not supported, and a DeactivateAsync call made inside
			// it starts the task regardless.
			var deactivatingArgs = new DeactivatingArgs(args => DeactiveAsync(args.DeactivateAsyncCallback))
			{
				IsDeactivationSupported = AuthClient.IsSupportAntiRegister
			};

			CurrentClient.OnDeactivating(deactivatingArgs);

            //未提供反注册函数,方法结束
		    if (!AuthClient.IsSupportAntiRegister)
            {
                return;
            }

			if(deactivatingArgs.IsCanceled)
			{
				return;
			}

			if(deactivatingArgs.IsAsync)
			{
				return;
			}

			DeactiveSync(args => CurrentClient.OnDeactivated(args));
		}

		/// <summary>
		/// 同步反激活过程
		/// </summary>
		/// <param name="callback">反激活过程执行后触发的回调</param>
		private static void DeactiveSync(Action<DeactivatedArgs> callback)
		{
			var deactivatedArgs = new DeactivatedArgs();

			try
			{
				string deactiveSerial;
				// AutiRegister reports the withdrawn serial through its out parameter; success
				// leaves State to UpdateActivationState.
				AuthClient.AutiRegister(out deactiveSerial);

				deactivatedArgs.SerialCode = deactiveSerial;
				deactivatedArgs.Result = ActivationResult.Succeeded;
			}
			catch(SWAuthException ex)
			{
				State.IsActivated = false;
				deactivatedArgs.Result = ActivationResult.FailedByClient;
				deactivatedArgs.Exception = ex;
				deactivatedArgs.ErrorCode = ex.ErrorCode;
			}
			catch(SWAuthResponseException ex)
			{
				State.IsActivated = false;
				deactivatedArgs.Result = ActivationResult.FailedByServer;
				deactivatedArgs.Exception = ex;
				deactivatedArgs.ErrorCode = ex.ErrorCode;
			}
			finally
			{
				// Other exception types escape after this block, so in that case the callback sees
				// Result still NotDoneYet.
				callback(deactivatedArgs);
				UpdateActivationState();
			}
		}

		/// <summary>
		/// 异步反激活
		/// </summary>
		/// <param name="callback">反激活过程执行后触发的回调</param>
		private static void DeactiveAsync(Action<DeactivatedArgs> callback)
		{
			var task = new System.Threading.Tasks.Task(() => DeactiveSync(callback));
			task.Start();
		}

		/// <summary>
		/// 校验当前的授权，若检验失败，则执行激活操作
		/// </summary>
		/// <param name="autoActivate">在校验失败后自动执行激活操作</param>
		/// <returns>校验成功返回true，校验失败返回false</returns>
		public static bool VerifyAuthorization(bool autoActivate = true)
		{
			// Returns at once from the cached State without re-checking the license.
			if(State.IsActivated)
			{
				return true;
			}

			if(autoActivate)
			{
				var activationVerifyArgs = new ActivationVerifyArgs();
				CurrentClient.OnFunctionVerified(activationVerifyArgs);

				if(activationVerifyArgs.IsActivationRequired)
				{
					// The return reflects State after Activate, which can still be false while
					// registration runs in a background task.
					Activate(false);
				}

				return State.IsActivated;
			}

			return false;
		}

		public static DateTime GetTrialExpirationTime()
		{
			var licenseParamDay = AuthClient.LicenseParam;
			// Example: at 15:30 with LicenseParam 3 this returns midnight at the start of the day
			// three days ahead.
			var exceptiondTime = DateTime.Now.AddDays(licenseParamDay);

			return exceptiondTime.Date;
		}

		public static TimeSpan GetTrialTimeLeft()
		{
			// The same value GetActivationState stores in TimeLeft, read here from the cached
			// AuthClient.
			return TimeSpan.FromDays(AuthClient.LicenseParam);
		}
	}
}
