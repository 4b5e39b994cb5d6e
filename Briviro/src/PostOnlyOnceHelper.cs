/*
 * Tracks which channel reports were already posted, using one INI file per system code under
 * AppPath.ChannelFolder, e.g. ABC.ini for system code ABC. The Channel section's AlreadyPost key
 * holds an AlreadyPostInfo serialized as JSON. A report counts as posted when a stored item
 * matches its app version, action type and channel name; device id and user id are ignored.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Briviro.Utils;

namespace Briviro
{
    static class PostOnlyOnceHelper
    {
        private static readonly string Key = "AlreadyPost";
        private static readonly string Section = "Channel";
        public static bool CheckIsAlreadyPosted(ChannelEntry channelEntry)
        {
            string alreadyPostPath = Path.Combine(AppPath.ChannelFolder, channelEntry.SystemCode + ".ini");
            // No file means nothing has been recorded for this system code yet.
            if (!File.Exists(alreadyPostPath))
                return false;
            string alereadyPost = IniUtility.ReadValue(Section, Key, alreadyPostPath);
            AlreadyPostInfo alreadyPostInfo=JsonUtil.ToObject<AlreadyPostInfo>(alereadyPost);
                // Values are compared as the entry holds them, that is, after GetSign URL-encoded
                // its string properties, which matches what Record stores.
                return alreadyPostInfo.AlreadyPostItems.Any(alreadyPostItem => alreadyPostItem.AppVersion == channelEntry.AppVersion
                                                                    && alreadyPostItem.ActionType == channelEntry.ActionType
                                                                    &&alreadyPostItem.ChannelName == channelEntry.ChannelName);
        }

        public static void Record(ChannelEntry channelEntry)
        {
            string alreadyPostPath = Path.Combine(AppPath.ChannelFolder, channelEntry.SystemCode + ".ini");
            if (File.Exists(alreadyPostPath))
            {
               AlreadyPostInfo alreadyPostInfo=JsonUtil.ToObject<AlreadyPostInfo>(IniUtility.ReadValue(Section,Key,alreadyPostPath));
               AlreadyPostItem alreadyPostItem = new AlreadyPostItem
               {
                   AppVersion = channelEntry.AppVersion,
                   ActionType = channelEntry.ActionType,
                   ChannelName = channelEntry.ChannelName
               };
               // Appends without looking for an equal item, so calling Record twice stores a
               // duplicate; ChannelTaskItem calls it only after its own check.
               alreadyPostInfo.AlreadyPostItems.Add(alreadyPostItem);
               // JsonUtil.ToJson returns bytes, so they are decoded as UTF-8 to get the text
               // written to the INI value.
               string recordItem = System.Text.Encoding.UTF8.GetString(JsonUtil.ToJson(alreadyPostInfo));
               IniUtility.Write(Section,Key,recordItem,alreadyPostPath);
             
            }
            else
            {
                AlreadyPostItem alreadyPostItem = new AlreadyPostItem
                {
                    AppVersion = channelEntry.AppVersion,
                    ActionType = channelEntry.ActionType,
                    ChannelName = channelEntry.ChannelName
                };
                AlreadyPostInfo alreadyPostInfo = new AlreadyPostInfo
                {
                    AlreadyPostItems = new List<AlreadyPostItem> {alreadyPostItem}
                };
                string recordItem = System.Text.Encoding.UTF8.GetString(JsonUtil.ToJson(alreadyPostInfo));
                IniUtility.Write(Section,Key,recordItem,alreadyPostPath);
            }


        }
    }
}
