namespace Sytazo.WebService.Account
{
    /// <summary>
    /// Values 1 to 3 are local transport failures, while 200 and the 4xx and 7xx values are codes
    /// returned by the server.
    /// </summary>
    public enum AccountResponseCode
    {
        /// <summary>
        ///     未知
        /// </summary>
        Unknow = -1,

        /// <summary>
        ///     REST网络错误
        /// </summary>
        WebError = 1,

        /// <summary>
        ///     非法的URL
        /// </summary>
        InvalidUri = 2,

        /// <summary>
        ///     请求超时
        /// </summary>
        TimeOut = 3,

        /// <summary>
        ///     用户名或密码不正确
        /// </summary>
        UserNameOrPasswordIncorrect = 401,

        /// <summary>
        ///     用户不存在
        /// </summary>
        UserNameNotExist = 402,

        /// <summary>
        ///     密码不正确
        /// </summary>
        PasswordIncorrect = 403,

        /// <summary>
        /// Has the same meaning as UserNameNotExist but a separate value, so checks for a missing
        /// user need to test both.
        /// </summary>
        UserNameNotExist2 = 404,

        /// <summary>
        ///     成功
        /// </summary>
        OK = 200,

        /// <summary>
        ///     注册用户名已存在
        /// </summary>
        UserIdAlreadyExists = 703,
    }
}
