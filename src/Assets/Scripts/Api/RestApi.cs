/*
 * Builds the absolute address strings for the game server's endpoints; it only assembles text and
 * sends nothing. getAPIURL joins the configured game API root, the current locale code, the fixed
 * game segment and the configured domain, ending in a slash, and each endpoint method starts from
 * it. Each endpoint then appends its own path and a query string carrying api=unity, version set
 * to Application.version and api_platform from getPlatform. Because the base is rebuilt on each
 * call, a change of locale or configuration shows up in the next address built.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Api
{
    class RestApi
    {
        /**
     *    BASE URL PATH
     */
        public static string getAPIURL()
        {
            string API_URL;
            string locale = Utils.GetLocaleCode();

            // With a locale code of en the result has the shape <game API root>/en/game/<domain>/,
            // so the paths appended after it do not begin with a slash.
            API_URL = Config.GetConfigGameApiURL() + "/" + locale + "/game/" + Config.GetConfigDomainApiURL() + "/";
            return API_URL;
        }

        public static string getPlatform()
        {
            // Fixed to android; it is used both as the api_platform query value and, in the bank
            // and purchase-analytics addresses, as a path segment.
            return "android";
        }


        public static string getAPI_BigConfiguration()
        {
            // The platform is sent twice, as api_platform and as platform, both taken from
            // getPlatform.
            return getAPIURL() + "configuration?version=" + Application.version + "&api=unity&api_platform=" + getPlatform() + "&platform=" + getPlatform();
        }


        public static string getAPI_LoginGuest()
        {
            // Identifies the guest by the advertising ID, Unity's device unique identifier, the
            // separate device ID and the social manager's user ID, all placed in the query ahead
            // of the shared api, version and platform values.
            return getAPIURL() + "auth/guest?adId=" + AdvertisingID.getAdvertisingID() + "&udid=" + SystemInfo.deviceUniqueIdentifier + "&device_id=" + AdvertisingID.getDeviceID() + "&gameCenterId=" + SocialManager.SharedInstance.GetUserID() + "&api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }


        public static string getAPI_FbRegisterUser()
        {
            return getAPIURL() + "users/facebook/guest?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }


        public static string getAPI_FbLoginUser()
        {
            return getAPIURL() + "auth/facebook?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }


        public static string getAPI_welsanoUserLogin()
        {
            return getAPIURL() + "auth/basic?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }

        public static string getAPI_recoverPassword()
        {
            return getAPIURL() + "auth/basic/password?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }


        public static string getAPI_GetChapterAssets()
        {
            return getAPIURL() + "chapters/current/assets?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }


        public static string getAPI_ChapterStart(int chapter)
        {
            // The chapter number goes into the path, so chapter 5 gives chapters/5/start;
            // getAPI_ChapterRestart differs only in its last segment.
            return getAPIURL() + "chapters/" + chapter + "/start?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }



        public static string getAPI_ChapterRestart(int chapter)
        {
            return getAPIURL() + "chapters/" + chapter + "/restart?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }



        public static string getAPI_ChapterAnswer(int answerNo, bool hasNpcAnimated)
        {
            // The answer number is the first query value, e.g. answerNo 2 gives value=2.
            string ans = getAPIURL() + "chapters/current/answer?value=" + answerNo + "&api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
            //Check if animation was shown
            if (hasNpcAnimated)
            {
                // The animated key is added only when true; without animation the query has no
                // animated key at all rather than animated=false.
                ans = ans + "&animated=true";
            }
            return ans;
        }


        public static string getAPI_GetChaptersList()
        {
            return getAPIURL() + "avatars/current/chapters?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }

        public static string getAPI_GetChaptersGroupList()
        {
            // Same avatars/current/chapters path as getAPI_GetChaptersList with all/grouped
            // appended.
            return getAPIURL() + "avatars/current/chapters/all/grouped?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }


        public static string getAPI_GetFaqList()
        {
            return getAPIURL() + "contact/all/faq?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }


        public static string postAPI_PostContactDetails()
        {
            return getAPIURL() + "contact?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }


        public static string postAPI_PostReportDetails()
        {
            return getAPIURL() + "reports/translations?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }


        public static string postAPI_PostUpdateUserName(int avatarId, string name)
        {
            // Builds the same address as getAPI_GetUserName for the same avatar id.
            return getAPIURL() + "avatars/" + avatarId + "/username?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }


        public static string getAPI_GetUserName(int avatarId)
        {
            return getAPIURL() + "avatars/" + avatarId + "/username?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }


        public static string getAPI_GetBankList()
        {
            // The locale code appears twice: once inside the base from getAPIURL and again after
            // bank/; this address uses the native segment, while the purchase addresses below use
            // unity.
            return getAPIURL() + "bank/" + Utils.GetLocaleCode() + "/native/" + getPlatform() + "?" 
                + "api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }

        public static string getAPI_PurchaseIAP()
        {
            // Differs from getAPI_GetBankList only in the unity segment after the locale.
            return getAPIURL() + "bank/" + Utils.GetLocaleCode() + "/unity/" + getPlatform() + "?" 
                + "api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }


        public static string getAPI_PostIAP()
        {
            // Returns exactly the same address as getAPI_PurchaseIAP.
            return getAPIURL() + "bank/" + Utils.GetLocaleCode() + "/unity/" + getPlatform() + "?" 
                + "api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }


        public static string getAPI_GetOurGameList()
        {
            return getAPIURL() + "promote/current/games/all?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }


        public static string getAPI_GetPictureList()
        {
            return getAPIURL() + "collections?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }

        public static string getAPI_GetPromoteDetails()
        {
            return getAPIURL() + "promote/current/games?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }

        //DAILY REWARD
        public static string getAPI_checkDailyReward()
        {
            return getAPIURL() + "rewards/current/daily?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }
        public static string getAPI_openDailyReward(int avatarId, bool isVideoWatched)
        {
            // Concatenating a C# bool writes True or False, so a watched video gives a query
            // ending in &rewardVideo=True.
            return getAPIURL() + "avatars/" + avatarId + "/connectRewards?api=unity&version=" + Application.version + "&api_platform=" + getPlatform() + "&rewardVideo=" + isVideoWatched;
        }
        //Send that a user watched the ad
        public static string getAPI_openDailyRewardVideoWatched()
        {
            return getAPIURL() + "avatars/current/video/static/rewards?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }

        //RANDOM CHEST
        public static string getAPI_checkRandomChest()
        {
            return getAPIURL() + "rewards?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }
        public static string getAPI_openRandomChest()
        {
            return getAPIURL() + "rewards/open/box?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }
        //Send that a user watched the ad
        public static string getAPI_openRandomChestVideoWatched()
        {
            return getAPIURL() + "avatars/current/videoRewards/multiple?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }

        //DELETE ACCOUNT
        public static string getAPI_deleteAccountThisGame()
        {
            return getAPIURL() + "avatars/current/games/current?api=unity&version=" + Application.version + "&api_platform=" + getPlatform(); ;
        }
        public static string getAPI_deleteAccountAllGames()
        {
            return getAPIURL() + "avatars/current/games/all?api=unity&version=" + Application.version + "&api_platform=" + getPlatform(); ;
        }

        //Like or dislike chapter
        public static string getAPI_likeOrDislikeChapterEnd(int value)
        {
            // The value becomes the last path segment, e.g. 1 gives chapters/current/like/1 before
            // the query.
            return getAPIURL() + "chapters/current/like/" + value + "?api=unity&version=" + Application.version + "&api_platform=" + getPlatform(); ;
        }

        public static string getAPI_downloadLocalization()
        {
            // Application.version is sent twice, once as v and once as version.
            return getAPIURL() + "localizations/" + Utils.GetLocaleCode() + "/file/app.json?v=" + Application.version + "&api=unity&version=" + Application.version + "&api_platform=" + getPlatform(); ;
        }

        public static string getAPI_deleteAvatarsCurrentCache()
        {
            return getAPIURL() + "avatars/current/cache?api=unity&version=" + Application.version + "&api_platform=" + getPlatform(); ;
        }

        public static string getAPI_deleteAuth_Logout()
        {
            // Uses the same auth/basic address as getAPI_welsanoUserLogin; the two calls share
            // one endpoint.
            return getAPIURL() + "auth/basic?api=unity&version=" + Application.version + "&api_platform=" + getPlatform(); ;
        }

        public static string getAPI_chapterSMSList(int npc_id)
        {
            // The npc_id becomes the path segment after sms/.
            return getAPIURL() + "chapters/current/sms/" + npc_id + "?api=unity&version=" + Application.version + "&api_platform=" + getPlatform(); ;
        }

        public static string getAPI_DressUp_ItemsAllShop()
        {
            return getAPIURL() + "items/all/shop?api=unity&version=" + Application.version + "&api_platform=" + getPlatform(); ;

        }
        public static string getAPI_DressUp_CategoriesAllShop()
        {
            return getAPIURL() + "items/all/categories?api=unity&version=" + Application.version + "&api_platform=" + getPlatform(); ;
        }
        public static string getAPI_DressUp_ItemsAlreadyBuy()
        {
            return getAPIURL() + "items/all/dressing?api=unity&version=" + Application.version + "&api_platform=" + getPlatform(); ;
        }
        public static string getAPI_DressUp_GetItemAvatar()
        {
            return getAPIURL() + "items/current/avatars?api=unity&version=" + Application.version + "&api_platform=" + getPlatform(); ;
        }

        public static string getAPI_DressUp_SaveDressup()
        {
            return getAPIURL() + "items/all/dressup?api=unity&version=" + Application.version + "&api_platform=" + getPlatform(); ;
        }
        public static string getAPI_DressUp_BuyingItems(int item_id)
        {
            // Same items/all/dressing address as getAPI_DressUp_ItemsAlreadyBuy, with the item id
            // added last as &item=.
            return getAPIURL() + "items/all/dressing?api=unity&version=" + Application.version + "&api_platform=" + getPlatform() + "&item=" + item_id; ;
        }

        //SDK ANALYTICS
        //ReportError
        public static string getAPI_ReportError()
        {
            return getAPIURL() + "analytics/error/report?api=unity&version=" + Application.version + "&api_platform=" + getPlatform(); ;
        }
        //ReportAnalytics
        public static string getAPI_ReportAnalytics()
        {
            return getAPIURL() + "analytics/report/ads?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }
        //iOS & Android PurchaseIAP analytics
        //state types: apple/start/confirm/cancel/completed/error, android/completed
        public static string PostAPI_ReportIAP(string state)
        {
            // The state is a path segment after the platform, so completed gives
            // analytics/android/purchase/completed followed by the shared query.
            return getAPIURL() + "analytics/" + getPlatform() + "/purchase/" + state + "?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }

        //Calendar
        public static string GetAPI_GetCalendarData()
        {
            return getAPIURL() + "rewards/1/calendar?api=unity&version=" + Application.version + "&api_platform=" + getPlatform();
        }
    }
}
