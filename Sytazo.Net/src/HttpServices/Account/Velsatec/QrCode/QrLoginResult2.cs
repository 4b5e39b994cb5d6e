/*
 * Outcome of one login poll: a fixed state, user details that QrLogin2 fills only for LoggedIn,
 * and the server's raw code, message and result.
 */
using Sytazo.Net.HttpServices.Account.UserCenter;

namespace Sytazo.Net.HttpServices.Account.Velsatec.QrCode;

public class QrLoginResult2
{
    public QrCodeState State { get; }
    
    public QrLoginUserInfo2? UserInfo { get; }

    public Origin OriginInfo { get; set; }

    public QrLoginResult2(QrCodeState state, QrLoginUserInfo2? userInfo = null)
    {
        State    = state;
        UserInfo = userInfo;
    }
    
    /// <summary>
    /// 原始返回数据
    /// </summary>
    public class Origin
    {
        public int Code { get; set; }

        public string Message { get; set; }

        public string Result { get; set; }
    }
}
