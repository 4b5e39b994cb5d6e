/*
 * Declares the account operations the program uses: registration, several login paths, token
 * handling, stage and subject settings, validation codes and phone binding. It also declares
 * events for login and logout. It exposes the account cache and read-only details of the current
 * user. Of these, only the stage and subject names can be set.
 */
using System;
using System.Collections.Generic;
using Sytazo.WebService.Utils;

namespace Sytazo.WebService.Account
{
    public interface IAccountService
    {
        IAccountCache Cache { get; }
        string CurrentUserResourceId { get; }
        string CurrentUserId { get; }
        string CurrentUserName { get; }
        string CurrentUserToken { get; }
        string CurrentPhone { get; }
        string CurrentStage { get; }
        string CurrentSubject { get; }
        string CurrentStageName { get; set; }
        string CurrentSubjectName { get; set; }

        /// <summary>
        /// 账户系统初始化
        /// </summary>
        /// <param name="appName">应用名<remarks></remarks></param>
        void Init(string appName);
        void Register(string userId, string password, string name);
        void Login(string userId, string password);
        void LoginWithVelsatecToken(string velsatecToken);
        bool LoginWithCache();
        bool ApplyForToken();

        IList<Stage> GetStages();
        UserSettingInfo GetUserSetting();
        bool UpdateUserSetting(string userName, UserSettingInfo userSettingInfo);
        bool ResetPassowrd(string userId, string dynamic, string password);
        void Logout();
        bool ExistUser(string userId);
        bool SendValidateCode(string target, string action);
        bool CheckValidateCode(string target, string code);
        string GenerateVelsatecToken();
        /// <summary>
        /// This overload takes credentials directly and hands back the user name through an out
        /// parameter.
        /// </summary>
        string GenerateVelsatecToken(string userId, string password, out string userName);
        /// <summary>
        /// Returns a bool and hands back the user id and name through out parameters.
        /// </summary>
        bool CheckVelsatecToken(string velsatecToken, out string userId, out string userName);
        bool BindPhone(string phone, string validateCode);
        event EventHandler UserLogined;
        event EventHandler UserLogout;
    }
}
