/*
 * Runs a QR-code login in two phases. GetLoginQrAsync downloads the code image into CachePath and
 * takes the qrkey from the response's Set-Cookie headers. The caller shows the image and passes
 * that key to WaitUntilUserLoggedInAsync, which polls the check endpoint, switches to the
 * confirm-status endpoint once the state is Scanned, and stops on any state other than Ok or
 * Scanned. A LoggedIn answer from either endpoint leads to a token check that supplies the user
 * details. The constructor installs a request filter that appends the app name and brand cookies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.Net.Http;
using Sytazo.Net.HttpServices.Account.UserCenter;
using Sytazo.Net.HttpServices.Filters;
using Sytazo.Net.HttpServices.Utils;
using Sytazo.Net.Logging;

namespace Sytazo.Net.HttpServices.Account.Velsatec.QrCode;

public class QrLogin2 : IQRLogin2
{
    /// <summary>
    /// Sent as the x-auth-app cookie and as the oriSys query value of the download URL.
    /// </summary>
    private readonly string _appName;
    /// <summary>
    /// Always sent as the x-auth-brand cookie, empty or not, but left out of the download URL when
    /// blank.
    /// </summary>
    private readonly string _appBrand;
    
    private const string AppCookieName      = "x-auth-app";
    private const string AppBrandCookieName = "x-auth-brand";
    private const string QrCookieKey        = "qrkey";

    // Filters created by this class, so that a shared configuration does not collect them.
    private static readonly ConditionalWeakTable<IHttpRequestMessageFilter, object> AppCookieFilters = new();

    private DirectoryInfo? _cachePath;

    public DirectoryInfo CachePath
    {
        // Falls back to the system temp folder on first read and caches that DirectoryInfo.
        get => _cachePath ?? (_cachePath = new DirectoryInfo(Path.GetTempPath()));
        // Null is rejected rather than silently falling back to the temp folder.
        init => _cachePath = value ?? throw new ArgumentNullException(nameof(value), $"{nameof(CachePath)} should not be null.");
    }
    
    private HttpService HttpService { get; }
    
    /// <summary>
    /// 两次扫码检查的间隔时间
    /// </summary>
    public TimeSpan Interval { get; init; } = TimeSpan.FromSeconds(1);
    
    /// <summary>
    /// 日志
    /// </summary>
    public INetLogger Logger { get; init; }

    /// <summary>
    /// Mutates the passed configuration: it may fill Host and always replaces its filter list, so a
    /// shared configuration ends up holding this instance's cookie filter.
    /// </summary>
    public QrLogin2(string appName, string appBrand = "", HttpServiceConfiguration? configuration = null)
    {
        if (string.IsNullOrWhiteSpace(appName))
        {
            // Thrown alike for null, empty and whitespace-only names.
            throw new ArgumentNullException(nameof(appName));
        }

        _appName  = appName;
        _appBrand = appBrand;

        var config = configuration ?? new HttpServiceConfiguration();

        // A caller's host is kept; the URL builder puts scan/qrcode straight after
        // HttpService.Host, so the host is expected to end with a slash.
        config.Host ??= "https://id.login.example/";

        // Logger is init-only, so an object initializer runs after this line and can replace the
        // silent default.
        Logger = EmptyLogger.Instance;  // 设置日志为静音，防止抛出日志影响性能
        
        // 设置默认的 Cookie
        var requestMessageFilters = new List<IHttpRequestMessageFilter>();

        // Existing filters are copied into a new list rather than appended to the caller's list.
        if (config.HttpRequestMessageFilterList != null)
        {
            foreach (var filter in config.HttpRequestMessageFilterList)
            {
                // Filters that any QrLogin2 instance registered are dropped, so reusing a
                // configuration for a second instance leaves one app cookie filter, not two; nulls
                // are tested first because ConditionalWeakTable rejects null keys.
                if (filter == null || !AppCookieFilters.TryGetValue(filter, out _))
                {
                    requestMessageFilters.Add(filter!);
                }
            }
        }

        var appCookieFilter = new DelegateHttpRequestMessageFilter(requestMessage =>
        {
            requestMessage.AppendCookies(new[]
            {
                new Cookie { Name = AppCookieName, Value = appName },
                new Cookie { Name = AppBrandCookieName, Value = appBrand },
            });
        });
        // Only membership matters; the weak table does not keep the filter alive.
        AppCookieFilters.Add(appCookieFilter, AppCookieName);
        requestMessageFilters.Add(appCookieFilter);
        
        config.HttpRequestMessageFilterList = requestMessageFilters;

        HttpService = new HttpService(config);
    }

    /// <summary>
    /// 构建获取登录二维码的请求链接
    /// </summary>
    /// <returns></returns>
    private string BuildQrLoginRequestUrl()
    {
        // Millisecond timestamp sent as t so each download URL differs from the previous one.
        var unixMilliseconds = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        // A whitespace-only brand counts as absent.
        if (!string.IsNullOrWhiteSpace(_appBrand))
        {
            return $"{HttpService.Host}scan/qrcode?oriSys={_appName}&brand={_appBrand}&t={unixMilliseconds}";
        }

        return $"{HttpService.Host}scan/qrcode?oriSys={_appName}&t={unixMilliseconds}";
    }

    /// <summary>
    /// 获取登录二维码
    /// </summary>
    /// <returns>二维码文件信息</returns>
    public async Task<QrCodeImageObject2?> GetLoginQrAsync()
    {
        // Does nothing if the folder exists, so a custom CachePath need not exist beforehand.
        CachePath.Create();
        // A random name per call keeps downloaded codes from overwriting each other; the file
        // stays on disk for the caller.
        var filePath    = Path.Join(CachePath.FullName, Path.GetRandomFileName() + ".png");
        var downloadUrl = BuildQrLoginRequestUrl();
        Logger.LogDebug($"[QrLogin] GetLoginQrAsync DownloadUrl={downloadUrl} FilePath={filePath}");
        
        var barCode = "";
        try
        {
            // ResponseHeadersRead returns once headers arrive, so cookies are read before the
            // image body is streamed to disk.
            using var httpResponseMessage =
                await HttpService.AsHttpClient().GetAsync(downloadUrl, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
            Logger.LogInformation(
                $"[QrLogin] GetLoginQrAsync DownloadUrl={downloadUrl} StatusCode={httpResponseMessage.StatusCode}");

            // 检查 Cookies
            foreach (Cookie cookie in httpResponseMessage.GetCookie())
            {
                if (cookie == null) continue;

                
                // Names match case-insensitively; the first qrkey with a non-blank value wins, and
                // blank ones are skipped.
                if (string.Equals(cookie.Name, QrCookieKey, StringComparison.OrdinalIgnoreCase))
                {
                    if (!string.IsNullOrWhiteSpace(cookie.Value))
                    {
                        barCode = cookie.Value;
                        break;
                    }
                }
            }

            await using var stream = await httpResponseMessage.Content.ReadAsStreamAsync();
            await using var fileStream = File.Create(filePath);

            await stream.CopyToAsync(fileStream).ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            // Any failure here, such as a bad Set-Cookie header or a file write error, is logged
            // at information level and returned as null.
            Logger.LogInformation($"[QrLogin] GetLoginQrAsync Fail DownloadUrl={downloadUrl} Exception={exception}");

            return null;
        }

        // Reached only after the image was saved, so a missing key returns null with the file left
        // on disk.
        if (string.IsNullOrWhiteSpace(barCode))
        {
            Logger.LogWarning(
                "[QrLogin] GetLoginQrAsync Not Found qrkey form Cookie. 获取二维码失败，没有从 Cookie 找到 qrkey 信息，可能是后台没返回、被过滤、日期时间不对。");

            return null;
        }

        return new QrCodeImageObject2
        {
            FilePath = filePath,
            BarCode  = barCode
        };
    }

    /// <summary>
    /// 等待用户登录，状态变更后会触发回调
    /// </summary>
    /// <param name="barCode">二维码编码值。<see cref="QrCodeImageObject2"/>.<see cref="QrCodeImageObject2.BarCode"/></param>
    /// <param name="qrStateChangedCallback">状态变更后触发的回调</param>
    /// <param name="cancellationToken">cancellationToken</param>
    public async Task<QrLoginResult2> WaitUntilUserLoggedInAsync(
        string                    barCode,
        Action<QrCodeState>       qrStateChangedCallback,
        CancellationToken         cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(barCode))
        {
            throw new ArgumentNullException(nameof(barCode), "请先调用 GetLoginQrAsync 以获取二维码编码值。");
        }
        

        // Stays null if cancellation was requested before the first poll, and that null is
        // returned.
        QrLoginResult2? finalResult  = null;
        // Starting from Unknow makes the first poll use the check endpoint.
        QrCodeState     currentState = QrCodeState.Unknow;

        while (!cancellationToken.IsCancellationRequested)
        {
            QrLoginResult2 result;
            try
            {
                // After a Scanned reply the confirm-status endpoint is polled instead; that call
                // gets no cancellation token.
                result = currentState == QrCodeState.Scanned
                    ? await CheckConfirmStatusAsync(barCode).ConfigureAwait(false)
                    : await CheckAsync(barCode, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Cancellation during a poll ends the loop and returns the previous poll's result.
                break;
            }
            
            try
            {
                // Runs after every poll, so a caller can see the same state repeatedly, for
                // example Scanned once per interval while awaiting confirmation.
                qrStateChangedCallback.Invoke(result.State);
            }
            catch (OperationCanceledException)
            {
                // A callback can stop the wait by throwing OperationCanceledException; any other
                // exception is logged and polling goes on.
                break;
            }
            catch (Exception exception)
            {
                Logger.LogError(exception.ToString());
            }

            currentState    = result.State;
            finalResult     = result;

            // Only Ok and Scanned keep polling; any other state ends the wait, so one failed
            // request returns NetworkError at once.
            if (result.State is not QrCodeState.Ok and not QrCodeState.Scanned)
            {
                break;
            }
            
            // Cancellation during this delay throws out of the method rather than breaking the
            // loop, since the delay sits outside the try blocks.
            await Task.Delay(Interval, cancellationToken).ConfigureAwait(false);
        }

        return finalResult;
    }
    
    private async Task<QrLoginResult2> CheckAsync(string barCode, CancellationToken cancellationToken)
    {
        var checkResponse = await HttpService.SendAsync(new QrcodeCheckRequest(barCode),
                                                        HttpCompletionOption.ResponseContentRead,
                                                        cancellationToken);
        if (!checkResponse.Success)
        {
            // Any unsuccessful send becomes NetworkError, whatever the cause.
            return new QrLoginResult2(QrCodeState.NetworkError);
        }

        // The five plain codes are cast to QrCodeState by number, so those enum members must keep
        // matching values; LoggedIn goes on to the token check, and an unlisted code becomes
        // Unknow with no origin info.
        return checkResponse.ResponseCode switch
        {
            // 不需要再额外追加信息的
            QrcodeCheckResponseCodes.Ok
            or QrcodeCheckResponseCodes.Scanned
            or QrcodeCheckResponseCodes.Disabled
            or QrcodeCheckResponseCodes.ServiceError
            or QrcodeCheckResponseCodes.AccountCanceled
                => new QrLoginResult2((QrCodeState)checkResponse.ResponseCode)
                {
                    OriginInfo = checkResponse.ToOriginInfo()
                },

            // 用户点击确认登录，要再次发起请求获取 token 对应的用户数据
            QrcodeCheckResponseCodes.LoggedIn => await UpdateQrLoginResultByToken(checkResponse.Token, barCode, checkResponse.ToOriginInfo()),

            _ => new QrLoginResult2(QrCodeState.Unknow)
        };
    }

    /// <summary>
    /// Its codes are mapped case by case, and mapping Expired to Disabled is what ends the wait
    /// loop for a timed-out code.
    /// </summary>
    private async Task<QrLoginResult2> CheckConfirmStatusAsync(string barCode)
    {
        var response = await HttpService
                             .SendAsync(new QrCodeConfirmStatusRequest(barCode),
                                         HttpCompletionOption.ResponseContentRead)
                             .ConfigureAwait(false);

        if (!response.Success)
        {
            return new QrLoginResult2(QrCodeState.NetworkError);
        }

        return response.ResponseCode switch
        {
            QrCodeConfirmStatusResponseCodes.Ok      => await UpdateQrLoginResultByToken(response.Token, barCode, response.ToOriginInfo()),
            QrCodeConfirmStatusResponseCodes.Scanned => new QrLoginResult2(QrCodeState.Scanned)
            {
                OriginInfo = response.ToOriginInfo()
            },
            QrCodeConfirmStatusResponseCodes.Expired => new QrLoginResult2(QrCodeState.Disabled) //时间过期则设为失效状态
            {
                OriginInfo = response.ToOriginInfo()
            },
            _ => new QrLoginResult2(QrCodeState.Unknow)
            {
                OriginInfo = response.ToOriginInfo()
            }
        };
    }
    
    /// <summary>
    /// 更新二维码登录的结果
    /// </summary>
    private async Task<QrLoginResult2> UpdateQrLoginResultByToken(string token, string barCode, QrLoginResult2.Origin originInfo)
    {
        var response = await HttpService.SendAsync(new CheckTokenRequest2(token) { QrKey = barCode })
                                        .ConfigureAwait(false);
        
        // The Unknow state ends the wait loop, and the origin info still describes the earlier
        // check or confirm-status reply, not this call.
        if (!response.Success)
        {
            return new QrLoginResult2(QrCodeState.Unknow)
            {
                OriginInfo = originInfo
            };
        }

        // Success alone decides LoggedIn, and UserInfo is passed on as the server returned it.
        return new QrLoginResult2(QrCodeState.LoggedIn, response.UserInfo)
        {
            OriginInfo = originInfo
        };
    }
}
