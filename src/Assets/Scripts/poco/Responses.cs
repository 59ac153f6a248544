/*
 * The game server's answers and request bodies as plain [Serializable] classes with public fields,
 * shaped as the screens read them. Every answer extends poco.BaseRootObject, which carries the
 * status, the error list, the session (expiry, avatar energy, ads) and the logout fail-back.
 */
using System;
using System.Collections.Generic;

namespace poco
{
    /// <summary>
    /// Shapes that JsonUtility fills from the server's answers or turns into request bodies, as
    /// plain [Serializable] classes whose public field names match the JSON keys. An answer is
    /// parsed from the raw string into a RootObject, and callers pass it to GameManager's logout
    /// and error checks before touching the payload. After a guest login or a purchase,
    /// session.avatar's energy is stored, and after the login session.ads too. Fields missing from
    /// the JSON keep their defaults, and extra keys are ignored.
    /// </summary>
    [Serializable]
    public class BaseRootObject
    {
        public string status;
        public List<string> errors;
        public Session session;
        public Failback failback;
    }

    [Serializable]
    public class Session
    {
        public bool expired;
        /// <summary>
        /// The avatar's two energy totals are what UpdateEnergyInfo receives after a guest login or
        /// a bank purchase, and ads go to UpdateSessionAdsData after the login.
        /// </summary>
        public Avatar avatar;
        public Ads ads;
    }

    [Serializable]
    public class Avatar
    {
        public int id;
        public int chapter_id;
        public int energy_daily;
        public int energy_premium;
    }

    [Serializable]
    public class Ads
    {
        public bool banner;
        public bool interstitial;
    }

    [Serializable]
    public class Failback
    {
        public bool logout;
    }
}

namespace LoginResponse
{
    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        public Payload payload;
    }

    [Serializable]
    public class Payload
    {
        public string token;
        public User user;
    }

    [Serializable]
    public class User
    {
        public int id;
        public bool guest;
        public int state;
        public string username;
        public string email;
    }

    /// <summary>
    /// Login body; the password recovery fills only email, leaving the other fields unset.
    /// </summary>
    [Serializable]
    public class WelsanoLoginInputParams
    {
        public string email;
        public string password;
        public string adId;
        public string gameCenterId;
    }

    [Serializable]
    public class WelsanoSignupInputParams
    {
        public string email;
        public string password;
        public string username;
        public string adId;
        public string gameCenterId;
    }

    [Serializable]
    public class FBInputParams
    {
        public string facebook_id;
        public string email;
        public string adId;
        public string username;
        public string accessToken;
        public string gameCenterId;
    }
}

namespace ChapterDataResponse
{
    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        public Payload payload;
    }

    [Serializable]
    public class Payload
    {
        public Events events;
        public Place place;
        public Plan plan;
    }

    [Serializable]
    public class Events
    {
        public string bank;
        public ChapterEvent chapter;
    }

    [Serializable]
    public class ChapterEvent
    {
        public string state;
        public int? next;
    }

    [Serializable]
    public class Place
    {
        public string token;
    }

    [Serializable]
    public class Plan
    {
        public int npc_id;
        public List<Element> elements;
        public List<PlanEvent> events;
        public List<Function> functions;
        public List<string> filters;
        public List<string> modes;
    }

    [Serializable]
    public class Element
    {
        public string type;
        public bool speaker;
        public string name;
        public string name_alias;
        public int npc_id;
        public string gender;
        public string face;
        public bool zoom;
        public Media media;
        public ElementAnimation animation;
        public Texts texts;
        public Inputs inputs;

        /// <summary>
        /// Builds a one-line log text of type, name and the a1 text; for example type dialog, name
        /// npc and a1 Hi give "dialog npc: Hi". With no a1 the text part is empty.
        /// </summary>
        public string DebugLog()
        {
            return type + " " + name + ": " + (texts.a1 != null ? texts.a1.text : string.Empty);
        }
    }

    [Serializable]
    public class Media
    {
        public string token;
        public string image;
    }

    [Serializable]
    public class ElementAnimation
    {
        public string name;
    }

    [Serializable]
    public class TextItem
    {
        public string text;
        public int value;
    }

    [Serializable]
    public class Texts
    {
        /// <summary>
        /// Texts are fixed fields a0 to a10, so at most eleven entries per element are read; a key
        /// outside these names is dropped.
        /// </summary>
        public TextItem a0, a1, a2, a3, a4, a5, a6, a7, a8, a9, a10;
    }

    [Serializable]
    public class InputLabel
    {
        public string label;
        public string placeholder;
    }

    [Serializable]
    public class Inputs
    {
        /// <summary>
        /// Input labels likewise have fixed slots, a1 to a5.
        /// </summary>
        public InputLabel a1, a2, a3, a4, a5;
    }

    [Serializable]
    public class PlanEvent
    {
        public string name;
        public string file;
        public List<string> parameters;
    }

    [Serializable]
    public class Function
    {
        public string method;
        public List<string> parameters;
    }

    [Serializable]
    public class InputParamsAnswer
    {
        public string api;
    }
}

namespace ChaptersGroupResponse
{
    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        public Payload payload;
    }

    [Serializable]
    public class Payload
    {
        public Chapter chapter;
        public List<Items> items;
        /// <summary>
        /// Has the type that PromoteGame.DisplayPromoteData keeps and shows by its title.
        /// </summary>
        public Promote promote;
    }

    [Serializable]
    public class Chapter
    {
        public int id;
        public string slug;
        public string title;
        /// <summary>
        /// A true value adds the (completed) mark to the chapter's line in DisplaySeason.
        /// </summary>
        public bool completed;
    }

    [Serializable]
    public class Items
    {
        /// <summary>
        /// A group's name and its chapters, the same two things DisplaySeasonData takes.
        /// </summary>
        public string groupName;
        public List<Chapter> items;
    }

    [Serializable]
    public class Promote
    {
        public string title;
    }
}

namespace ChapterLikeResponse
{
    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
    }
}

namespace GetChapterAssetsResponse
{
    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        public Payload payload;
    }

    [Serializable]
    public class Payload
    {
        /// <summary>
        /// Npc and place entries both list token and address pairs, in two separate classes of the
        /// same shape.
        /// </summary>
        public List<Npc> npcs;
        public List<Place> places;
    }

    [Serializable]
    public class Npc
    {
        public List<Item> items;
    }

    [Serializable]
    public class Item
    {
        public string token;
        public string url;
    }

    [Serializable]
    public class Place
    {
        public List<Item2> items;
    }

    [Serializable]
    public class Item2
    {
        public string token;
        public string url;
    }
}

namespace RandomChestResponse.Open
{
    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        public Payload payload;
    }

    [Serializable]
    public class Payload
    {
        public int energy;
        public List<Item> items;
    }

    [Serializable]
    public class Item
    {
        public string asset;
        public int value;
        public string type;
        public string energyType;
    }
}

namespace Assets.Scripts.Config.Generated
{
    /// <summary>The daily calendar reward answer: the time left, today's reward and the days of the calendar.</summary>
    public static class CalendarResponse
    {
        [Serializable]
        public class RootObject : global::poco.BaseRootObject
        {
            public Payload payload;
        }

        [Serializable]
        public class Payload
        {
            public int timer;
            public int rewardVideo;
            public Day current;
            public List<Day> calendar;
        }

        [Serializable]
        public class Day
        {
            public string name;
            public int reward;
            public int bonus;
            public bool completed;
        }
    }
}

namespace GetUserName
{
    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        public Payload payload;
    }

    [Serializable]
    public class Payload
    {
        public string username;
        public int price;
    }

    [Serializable]
    public class WelsanoChangeUserNameInputParams
    {
        /// <summary>
        /// The request body sends only the new username.
        /// </summary>
        public string username;
    }
}

namespace BankListResponse
{
    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        public Payload payload;
    }

    [Serializable]
    public class Payload
    {
        public List<Offer> items;
    }

    [Serializable]
    public class Offer
    {
        /// <summary>
        /// The id the store is asked to buy, sent back with the receipt in the purchase post.
        /// </summary>
        public string product_id;
        public string name;
        /// <summary>
        /// The price is a ready string shown as is, while energy is a number that DisplayOffer
        /// turns to text.
        /// </summary>
        public string price;
        public int energy;
    }

    [Serializable]
    public class PurchaseInputParams
    {
        public string product_id;
        public string receipt;
    }
}

namespace PictureListResponse
{
    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        public Payload payload;
    }

    [Serializable]
    public class Payload
    {
        public List<Picture> items;
    }

    [Serializable]
    public class Picture
    {
        public string title;
        /// <summary>
        /// An address: DisplayPicture turns it into a cache key and downloads it.
        /// </summary>
        public string image;
    }
}

namespace GetContactFAQ
{
    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        public Payload payload;
    }

    [Serializable]
    public class Payload
    {
        public List<Item> items;
    }

    [Serializable]
    public class Item
    {
        public string question;
        public string answer;
    }

    [Serializable]
    public class ContactInputParams
    {
        /// <summary>
        /// Body of both the contact and the report posts from the support form.
        /// </summary>
        public string email;
        public string message;
    }
}
