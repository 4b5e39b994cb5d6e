/*
 * Init takes an app id, name and version; Commit sends user feedback with its lists and returns a
 * bool.
 */
namespace Sytazo.Net.WebServices.Feedback;

public interface IFeedbackWebService
{
    void Init(string appId, string appName, string appVersion);

    Task<bool> Commit(UserInfo user, string title, string content, IList<string> pictures, IList<string> attachments, IList<CustomInfo> softwareInfos);
}
