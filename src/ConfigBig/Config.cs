/*
 * Describes the remote configuration answer as a tree of [Serializable] data classes with public
 * fields and no behaviour. RootObject holds a Payload, which branches into game settings, a
 * language, web index data, an API version and ad mediation. Game in turn splits into play
 * features (Ux), interface assets and theme (Ui), store links (App), SDK keys (Plugins2) and
 * sounds. All classes share one namespace, so objects with the same key at different paths get
 * numbered names such as Share3, Share4 and Share5. No field has an initializer, so any field the
 * deserializer does not set stays false, 0 or null, and nested objects can be null.
 */
using System;
using System.Collections.Generic;
using poco;
using UnityEngine;

namespace ConfigBig
{
  [Serializable]
  public class Chapter2
  {
    public Block3 block;
  }

  [Serializable]
  public class Block4
  {
    public bool enable;
  }

  [Serializable]
  public class Share3
  {
    public Block4 block;
  }

  [Serializable]
  public class Interstitial
  {
    public bool enable;
  }

  [Serializable]
  public class Game3
  {
    public Interstitial interstitial;
  }

  [Serializable]
  public class Footer
  {
    public bool enable;
  }

  [Serializable]
  public class Header2
  {
    public bool enable;
  }

  /// <summary>
  /// Groups the ad switches per mobile screen area. Each switch is its own object wrapping one
  /// enable flag, so an unset switch object is null rather than false.
  /// </summary>
  [Serializable]
  public class Mobile
  {
    public Chapter2 chapter;
    public Share3 share;
    public Game3 game;
    public Footer footer;
    public Header2 header;
  }

  [Serializable]
  public class Ads
  {
    public Web web;
    public Mobile mobile;
  }

  [Serializable]
  public class Report
  {
    public bool enable;
  }

  [Serializable]
  public class History
  {
    public bool enable;
  }

  /// <summary>
  /// Carries its own enable flag beside report and history sub-switches; the types do not make the
  /// sub-flags depend on the parent flag.
  /// </summary>
  [Serializable]
  public class Options
  {
    public bool enable;
    public Report report;
    public History history;
  }

  [Serializable]
  public class Title
  {
    public bool enable;
  }

  [Serializable]
  public class Menu
  {
    public Options options;
    public Title title;
  }

  [Serializable]
  public class Energy
  {
    public bool enable;
  }

  /// <summary>
  /// The @ prefix lets the field use the C# keyword default as its name, so it maps to a key named
  /// default; Avatar and Languages below use the same form.
  /// </summary>
  [Serializable]
  public class Narrative
  {
    public string @default;
  }

  [Serializable]
  public class Keys
  {
    public string waiting;
  }

  [Serializable]
  public class Npc
  {
    public Keys keys;
  }

  [Serializable]
  public class Display
  {
    public Narrative narrative;
    public Npc npc;
  }

  [Serializable]
  public class Game4
  {
    public Menu menu;
    public Energy energy;
    public Display display;
  }

  [Serializable]
  public class Npc2
  {
    public bool enable;
  }

  /// <summary>
  /// enable and popup are independent flags, so a popup value is kept even when enable is false.
  /// </summary>
  [Serializable]
  public class Guest
  {
    public bool enable;
    public bool popup;
  }

  /// <summary>
  /// open and close here are two image names held as strings.
  /// </summary>
  [Serializable]
  public class Images
  {
    public string open;
    public string close;
  }

  [Serializable]
  public class Box
  {
    public Images images;
  }

  /// <summary>
  /// rand is a string, not a number, so any numeric use of it needs parsing by the reader.
  /// </summary>
  [Serializable]
  public class Key
  {
    public bool enable;
    public int step;
    public string asset;
    public string rand;
  }

  /// <summary>
  /// The type does not check that min is at most max; a configuration with min 10 and max 5
  /// deserializes unchanged.
  /// </summary>
  [Serializable]
  public class Amount
  {
    public int max;
    public int min;
    public int round;
  }

  [Serializable]
  public class Energy2
  {
    public bool enable;
    public string type;
    public Amount amount;
  }

  [Serializable]
  public class Rewards2
  {
    public Box box;
    public Key key;
    public Energy2 energy;
  }

  /// <summary>
  /// time is a plain int with no unit recorded here. The enable flag and the rewards object are
  /// independent, so rewards can be filled while enable is false.
  /// </summary>
  [Serializable]
  public class Gatcha
  {
    public bool enable;
    public int time;
    public Rewards2 rewards;
  }

  [Serializable]
  public class Reward
  {
    public int number;
    public int amount;
  }

  /// <summary>
  /// Same two fields as Reward but a separate type, so one cannot stand in for the other without
  /// copying.
  /// </summary>
  [Serializable]
  public class Promotor
  {
    public int number;
    public int amount;
  }

  [Serializable]
  public class Invitation
  {
    public bool enable;
    public Reward reward;
    public Promotor promotor;
  }

  /// <summary>
  /// Share4, Like and Share5 each wrap one integer amount. The numbering keeps them apart from
  /// Share3 under the ads branch, which wraps a block switch instead.
  /// </summary>
  [Serializable]
  public class Share4
  {
    public int amount;
  }

  [Serializable]
  public class Like
  {
    public int amount;
  }

  [Serializable]
  public class Facebook
  {
    public Share4 share;
    public Like like;
  }

  [Serializable]
  public class Share5
  {
    public int amount;
  }

  [Serializable]
  public class Twitter
  {
    public Share5 share;
  }

  /// <summary>
  /// The outer enable flag and Invitation.enable are separate switches, and neither type links
  /// them.
  /// </summary>
  [Serializable]
  public class Referral
  {
    public bool enable;
    public Invitation invitation;
    public Facebook facebook;
    public Twitter twitter;
  }

  [Serializable]
  public class Likes
  {
    public bool enable;
  }

  /// <summary>
  /// This class differs from System.Collections.Generic.List&lt;T&gt; only by generic arity.
  /// List&lt;Group&gt; and List&lt;string&gt; elsewhere therefore still resolve to the generic
  /// collection, while a bare List means this type.
  /// </summary>
  [Serializable]
  public class List
  {
    public string type;
  }

  [Serializable]
  public class History2
  {
    public string show;
  }

  [Serializable]
  public class Chapter3
  {
    public Likes likes;
    public List list;
    public History2 history;
  }

  [Serializable]
  public class Play
  {
    public bool enable;
  }

  [Serializable]
  public class Completed
  {
    public bool enable;
  }

  [Serializable]
  public class History3
  {
    public Play play;
    public Completed completed;
  }

  [Serializable]
  public class Username
  {
    public bool enable;
    public int price;
  }

  /// <summary>
  /// Replay and its nested Username each have their own enable flag and integer price, so the two
  /// can be switched and priced independently.
  /// </summary>
  [Serializable]
  public class Replay
  {
    public bool enable;
    public int price;
    public Username username;
  }

  [Serializable]
  public class Amount2
  {
    public int answer;
  }

  [Serializable]
  public class Experience
  {
    public bool enable;
    public Amount2 amount;
  }

  [Serializable]
  public class Dressing
  {
    public bool enable;
  }

  /// <summary>
  /// Hub of feature switches for play: each member is one feature's settings object, and an unset
  /// member is null.
  /// </summary>
  [Serializable]
  public class Plugins
  {
    public Bank bank;
    public Lottery lottery;
    public Rewards rewards;
    public Collect collect;
    public Dressing dressing;
    public Ranking ranking;
    public Profil profil;
    public Notification notification;
    public Share share;
    public Dollars dollars;
    public Game4 game;
    public Npc2 npc;
    public Guest guest;
    public Gatcha gatcha;
    public Chapter3 chapter;
    public History3 history;
    public Replay replay;
    public Experience experience;
  }

  /// <summary>
  /// start and daily are plain integers for player energy, separate from the Energy and Energy2
  /// switch objects.
  /// </summary>
  [Serializable]
  public class Energy3
  {
    public int start;
    public int daily;
  }

  [Serializable]
  public class Player
  {
    public Energy3 energy;
  }

  [Serializable]
  public class Animation
  {
    public bool smooth;
  }

  [Serializable]
  public class Mode
  {
    public string type;
  }

  [Serializable]
  public class Dialog
  {
    public Mode mode;
  }

  /// <summary>
  /// One integer cost per chapter action; the type does not reject zero or negative values.
  /// </summary>
  [Serializable]
  public class Price
  {
    public int restart;
    public int teleport;
    public int move;
    public int answer;
    public int history;
  }

  [Serializable]
  public class Auto
  {
    public bool enable;
  }

  [Serializable]
  public class Move
  {
    public bool enable;
    public Auto auto;
  }

  [Serializable]
  public class Restart
  {
    public bool delete;
  }

  [Serializable]
  public class Group
  {
    public int id;
    public string name;
  }

  /// <summary>
  /// groups is a list of id and name pairs; nothing enforces unique ids, so duplicates arrive as
  /// sent.
  /// </summary>
  [Serializable]
  public class Chapter4
  {
    public Price price;
    public Move move;
    public Restart restart;
    public List<Group> groups;
  }

  [Serializable]
  public class Default2
  {
    public string name;
  }

  [Serializable]
  public class Avatar
  {
    public Default2 @default;
  }

  [Serializable]
  public class Available
  {
    public string code;
    public string shorty;
    public string country;
  }

  [Serializable]
  public class Languages
  {
    public List<string> items;
    public List<Available> availables;
    public string @default;
  }

  /// <summary>
  /// Root of play settings under Game, distinct from Ui, which holds looks and assets.
  /// </summary>
  [Serializable]
  public class Ux
  {
    public Plugins plugins;
    public Player player;
    public Animation animation;
    public Dialog dialog;
    public Chapter4 chapter;
    public Avatar avatar;
    public Languages languages;
  }

  [Serializable]
  public class Bubble
  {
    public string characters;
  }

  [Serializable]
  public class Homepage
  {
    public string bg;
    public string character;
  }

  [Serializable]
  public class DailyReward
  {
    public string bg;
  }

  [Serializable]
  public class ChapterFinished
  {
    public string bg;
  }

  [Serializable]
  public class WarningPoints
  {
    public string bg;
  }

  [Serializable]
  public class Bank2
  {
    public string main;
  }

  [Serializable]
  public class Chapter5
  {
    public string bg;
  }

  /// <summary>
  /// Names each screen's background and character images as plain strings, not as loaded assets,
  /// and any of them may be null.
  /// </summary>
  [Serializable]
  public class Images2
  {
    public Homepage homepage;
    public DailyReward dailyReward;
    public ChapterFinished chapterFinished;
    public WarningPoints warningPoints;
    public Bank2 bank;
    public Chapter5 chapter;
  }

  [Serializable]
  public class Npcs
  {
    /// <summary>
    /// Typed object, so its shape is not fixed here and readers must inspect it before use.
    /// </summary>
    public object main;
  }

  /// <summary>
  /// Shares the Theme type with Index, so the same colour and radius keys appear at both paths, and
  /// a change to Theme affects both.
  /// </summary>
  [Serializable]
  public class Ui
  {
    public string logo;
    public string splashscreen;
    public string orientation;
    public string characters;
    public string narrative;
    public Bubble bubble;
    public Images2 images;
    public Npcs npcs;
    public string icon;
    public Theme theme;
  }

  [Serializable]
  public class Android2
  {
    public string url;
    public string id;
    public bool published;
  }

  [Serializable]
  public class Ios3
  {
    public string url;
    public string id;
    public bool published;
  }

  /// <summary>
  /// Android2 and Ios3 have identical fields but are separate types; each store entry carries its
  /// own published flag.
  /// </summary>
  [Serializable]
  public class Store
  {
    public Android2 android;
    public Ios3 ios;
  }

  [Serializable]
  public class App
  {
    public bool cachable;
    public Store store;
  }

  [Serializable]
  public class Analytics
  {
    public string tax;
    public string trackId;
  }

  [Serializable]
  public class EventToken
  {
    public string purchase;
  }

  [Serializable]
  public class Adjust
  {
    public string appToken;
    public string trackToken;
    public EventToken eventToken;
  }

  /// <summary>
  /// bgColor is a string, so any colour parsing falls to the reader.
  /// </summary>
  [Serializable]
  public class Options2
  {
    public bool overlap;
    public bool offsetTopBar;
    public string bgColor;
  }

  [Serializable]
  public class Ios4
  {
    public string adId;
    public bool enable;
  }

  [Serializable]
  public class Android3
  {
    public string adId;
    public bool enable;
  }

  /// <summary>
  /// Has enable and autoShow at its own level plus an enable beside each platform's ad id. The
  /// types do not combine these, so each level is a separate value.
  /// </summary>
  [Serializable]
  public class Interstitials
  {
    public Ios4 ios;
    public Android3 android;
    public bool autoShow;
    public bool enable;
  }

  [Serializable]
  public class Ios5
  {
    public string adId;
    public bool enable;
  }

  [Serializable]
  public class Android4
  {
    public string adId;
    public bool enable;
  }

  /// <summary>
  /// Unlike Interstitials, Videos also has an adId at its own level beside the per-platform ids, so
  /// two ids can be set for one platform.
  /// </summary>
  [Serializable]
  public class Videos
  {
    public string adId;
    public bool autoShow;
    public bool enable;
    public Ios5 ios;
    public Android4 android;
  }

  [Serializable]
  public class Top
  {
    public string adId;
  }

  [Serializable]
  public class Bottom
  {
    public string adId;
  }

  [Serializable]
  public class Ios6
  {
    public Top top;
    public Bottom bottom;
  }

  [Serializable]
  public class Top2
  {
    public string adId;
  }

  [Serializable]
  public class Bottom2
  {
    public string adId;
  }

  [Serializable]
  public class Android5
  {
    public Top2 top;
    public Bottom2 bottom;
  }

  [Serializable]
  public class Applications
  {
    public string android;
    public string ios;
  }

  /// <summary>
  /// Banner ids split by platform and then by top and bottom position, each position being its own
  /// object around an adId.
  /// </summary>
  [Serializable]
  public class Banners
  {
    public Ios6 ios;
    public Android5 android;
    public bool enable;
  }

  /// <summary>
  /// One flag per screen, reached through Admob.pages and kept apart from the ad-unit settings in
  /// Interstitials.
  /// </summary>
  [Serializable]
  public class Interstitials2
  {
    public bool chest;
    public bool share;
    public bool collection;
    public bool bank;
    public bool chapters;
    public bool backups;
    public bool game;
  }

  [Serializable]
  public class Pages
  {
    public Interstitials2 interstitials;
  }

  [Serializable]
  public class Admob
  {
    public Options2 options;
    public Applications applications;
    public Native native;
    public Interstitials interstitials;
    public Videos videos;
    public Banners banners;
    public Pages pages;
  }

  [Serializable]
  public class RewardVideo
  {
    public string placementId;
  }

  [Serializable]
  public class Native
  {
    public Ios16 ios;
    public Android15 android;
  }

  [Serializable]
  public class Ios16
  {
    public string adId;
  }

  [Serializable]
  public class Android15
  {
    public string adId;
  }

  [Serializable]
  public class Interstitial2
  {
    public string placementId;
  }

  [Serializable]
  public class Ios7
  {
    public RewardVideo rewardVideo;
    public Interstitial2 interstitial;
  }

  [Serializable]
  public class RewardVideo2
  {
    public string placementId;
  }

  [Serializable]
  public class Interstitial3
  {
    public string placementId;
  }

  [Serializable]
  public class Android6
  {
    public RewardVideo2 rewardVideo;
    public Interstitial3 interstitial;
  }

  /// <summary>
  /// Each network keeps its own iOS and Android types even where their fields match, which is why
  /// the numbered platform names keep rising.
  /// </summary>
  [Serializable]
  public class Vungle
  {
    public Ios7 ios;
    public Android6 android;
  }

  [Serializable]
  public class Ios8
  {
    public string rewardVideo;
    public string video;
    public string gameId;
  }

  [Serializable]
  public class Android7
  {
    public string rewardVideo;
    public string video;
    public string gameId;
  }

  [Serializable]
  public class Unityads
  {
    public Ios8 ios;
    public Android7 android;
  }

  [Serializable]
  public class Ios9
  {
    public string rewardVideo;
    public string video;
    public string gameId;
  }

  /// <summary>
  /// Has interstitial where Ios9 has video, so the two Adcolony platforms are not symmetric, and
  /// code reading one cannot assume the other's keys.
  /// </summary>
  [Serializable]
  public class Android8
  {
    public string rewardVideo;
    public string interstitial;
    public string gameId;
  }

  [Serializable]
  public class License
  {
    public string email;
    public string key;
  }

  [Serializable]
  public class Adcolony
  {
    public Ios9 ios;
    public Android8 android;
    public License license;
  }

  [Serializable]
  public class Ios10
  {
    public string appId;
    public string appSignature;
  }

  [Serializable]
  public class Android9
  {
    public string appId;
    public string appSignature;
  }

  [Serializable]
  public class Chartboost
  {
    public Ios10 ios;
    public Android9 android;
  }

  [Serializable]
  public class Ios11
  {
    public string banner;
    public string interstitial;
    public string nativeAd;
  }

  [Serializable]
  public class Android10
  {
    public string banner;
    public string interstitial;
    public string nativeAd;
  }

  [Serializable]
  public class Web2
  {
    public string banner;
    public string interstitial;
    public string nativeAd;
  }

  [Serializable]
  public class Facebookads
  {
    public Ios11 ios;
    public Android10 android;
    public Web2 web;
  }

  [Serializable]
  public class Ios12
  {
    public bool alert;
    public bool badge;
    public bool sound;
    public bool clearBadge;
  }

  /// <summary>
  /// Ios12 above carries only on/off flags, while this Android type also carries a sender id and
  /// icon settings as strings.
  /// </summary>
  [Serializable]
  public class Android11
  {
    public string senderID;
    public string iconColor;
    public string icon;
    public bool sound;
    public bool vibrate;
    public bool clearNotifications;
  }

  /// <summary>
  /// windows is a plain string, while ios and android are objects.
  /// </summary>
  [Serializable]
  public class PushNotifications
  {
    public Ios12 ios;
    public string windows;
    public Android11 android;
  }

  [Serializable]
  public class Ios13
  {
    public bool purchase;
  }

  [Serializable]
  public class Android12
  {
    public bool purchase;
  }

  [Serializable]
  public class Track
  {
    public Ios13 ios;
    public Android12 android;
  }

  /// <summary>
  /// track holds a purchase flag per platform, separate from the string trackId.
  /// </summary>
  [Serializable]
  public class Fb
  {
    public string id;
    public string url;
    public string trackId;
    public Track track;
    public string name;
  }

  [Serializable]
  public class Twitter2
  {
    public string id;
    public string hashtags;
    public string url;
  }

  [Serializable]
  public class SocialApps
  {
    public Fb fb;
    public Twitter2 twitter;
  }

  [Serializable]
  public class Android13
  {
    public string billingKey;
    public bool enable;
  }

  [Serializable]
  public class Ios14
  {
    public bool enable;
  }

  /// <summary>
  /// The Android side carries a billing key string next to its enable flag, while the iOS side has
  /// only the flag.
  /// </summary>
  [Serializable]
  public class InAppPurchase
  {
    public Android13 android;
    public Ios14 ios;
  }

  [Serializable]
  public class OneSignal
  {
    public bool enable;
    public string subdomain;
    public string appId;
    public string apiKey;
    public string safariWebId;
  }

  [Serializable]
  public class Ios15
  {
    public bool enable;
  }

  [Serializable]
  public class Android14
  {
    public bool enable;
  }

  [Serializable]
  public class Service
  {
    public string id;
  }

  [Serializable]
  public class Gamecenter
  {
    public Ios15 ios;
    public Android14 android;
    public Service service;
  }

  /// <summary>
  /// SDK settings under Game.plugins, distinct from Ux.plugins, whose Plugins type holds game
  /// features.
  /// </summary>
  [Serializable]
  public class Plugins2
  {
    public Adjust adjust;
    public Admob admob;
    public Vungle vungle;
    public Unityads unityads;
    public Adcolony adcolony;
    public Chartboost chartboost;
    public Facebookads facebookads;
    public OneSignal oneSignal;
  }

  [Serializable]
  public class Author
  {
    public string email;
    public string name;
    public string url;
  }

  [Serializable]
  public class Musics
  {
    public string game;
    public string theme;
  }

  [Serializable]
  public class Fxs
  {
    public string click;
    public string success;
  }

  [Serializable]
  public class Sounds
  {
    public Musics musics;
    public Fxs fxs;
  }

  [Serializable]
  public class Pegi
  {
    public int id;
    public string name;
    public string description;
    public int age;
    public string image;
  }

  /// <summary>
  /// version, updateRequired and updateForce are all strings, so comparing versions or reading the
  /// update flags needs parsing by the reader.
  /// </summary>
  [Serializable]
  public class Game
  {
    public string version;
    public string updateRequired;
    public string name;
    public string appCacheVersion;
    public string appname;
    public string status;
    public Ux ux;
    public Ui ui;
    public App app;
    public Plugins2 plugins;
    public Sounds sounds;
    public string updateForce;
  }

  [Serializable]
  public class Msapplication
  {
    public string TileColor;
    public string TileImage;
    public string wide310x150logo;
    public string square70x70logo;
    public string square150x150logo;
    public string square310x310logo;
  }

  /// <summary>
  /// Every theme value is a string, radii included, so a colour or a size reaches the reader
  /// unparsed.
  /// </summary>
  [Serializable]
  public class Theme
  {
    public string font_1;
    public string font_2;
    public string bg_main;
    public string txt_main;
    public string bg_footer;
    public string game_header_bg;
    public string game_header_txt;
    public string txt_footer;
    public string bg_header;
    public string txt_header;
    public string txt_title;
    public string txt_link;
    public string txt_1;
    public string txt_2;
    public string txt_3;
    public string energy_bg;
    public string energy_txt;
    public string btn_bg_1;
    public string btn_txt_1;
    public string btn_bg_2;
    public string btn_txt_2;
    public string flag_bg_male;
    public string flag_txt_male;
    public string flag_bg_female;
    public string flag_txt_female;
    public string flag_bg_me;
    public string flag_txt_me;
    public string phone_main_bg;
    public string phone_answers_bg;
    public string phone_answers_txt;
    public string phone_message_me_bg;
    public string phone_message_me_txt;
    public string phone_message_npc_bg;
    public string phone_message_npc_txt;
    public string phone_message_narrative_bg;
    public string phone_message_narrative_txt;
    public string phone_bubble_radius;
    public string app_button_radius;
    public string app_input_radius;
    public string app_box_radius;
    public string app_popup_radius;
    public string app_popup_error_head_bg;
    public string app_popup_error_head_txt;
    public string app_popup_error_body_bg;
    public string app_popup_error_body_txt;
    public string app_popup_error_button_bg;
    public string app_popup_error_button_txt;
    public string app_popup_validate_head_bg;
    public string app_popup_validate_head_txt;
    public string app_popup_validate_body_bg;
    public string app_popup_validate_body_txt;
    public string app_popup_validate_button_bg;
    public string app_popup_validate_button_txt;
    public string app_alert_bg;
    public string app_alert_title;
    public string terminal_txt;
    public string game_home_txt;
    public string button_call_radius;
    public string button_call_lock_bg;
    public string button_call_lock_txt;
    public string button_call_unlock_bg;
    public string button_call_unlock_txt;
    public string splashscreen_txt;
    public string splashscreen_bg;
    public string energy_premium_bg;
    public string energy_premium_txt;
  }

  /// <summary>
  /// C# names cannot start with a digit, so each size carries a leading underscore, and a
  /// deserializer matching by field name looks for that underscored key.
  /// </summary>
  [Serializable]
  public class Icons
  {
    public string _16x16;
    public string _32x32;
    public string _36x36;
    public string _48x48;
    public string _60x60;
    public string _72x72;
    public string _96x96;
    public string _128x128;
    public string _144x144;
    public string _196x196;
  }

  [Serializable]
  public class AppleTouchIcon
  {
    public string _120x120;
  }

  [Serializable]
  public class AppleTouchIconPrecomposed
  {
    public string _57x57;
    public string _60x60;
    public string _72x72;
    public string _76x76;
    public string _114x114;
    public string _120x120;
    public string _144x144;
    public string _152x152;
  }

  [Serializable]
  public class Buttons
  {
    public string signin;
    public string signup;
  }

  /// <summary>
  /// Interface texts under upper-case keys, one field per key, so each new text needs a field with
  /// the exact key name.
  /// </summary>
  [Serializable]
  public class Form
  {
    public string FB_SIGN_UP;
    public string SIGN_UP;
    public string FB_SIGN_IN;
    public string SIGN_IN;
    public string SIGN_UP_TEXT;
    public string OR;
    public string CHARACTER_NAME;
    public string EMAIL;
    public string PASSWORD;
    public string CGU_LABEL;
    public string READ_CGU;
    public string READ_HERE;
    public string FACEBOOK_LOGIN_ERROR_UNAUTHORIZED;
    public string FACEBOOK_LOGIN_ERROR_UNKNOWN;
    public string FACEBOOK_ACCOUNT_RESTRICT;
    public string FORGOT_PASSWORD;
  }

  [Serializable]
  public class About
  {
    public string title;
    public string content;
  }

  [Serializable]
  public class Cookieconsent
  {
    public string message;
    public string dismiss;
    public string learnMore;
  }

  [Serializable]
  public class Index
  {
    /// <summary>
    /// Typed object, unlike the other text fields here, so its shape is not fixed.
    /// </summary>
    public object username;
    public string app_id;
    public Msapplication msapplication;
    public Theme theme;
    public string css;
    public string css_homepage;
    public string manifest;
    public Icons icons;
    public AppleTouchIcon apple_touch_icon;
    public AppleTouchIconPrecomposed apple_touch_icon_precomposed;
    public string favicon;
    public string excerpt;
    public string description;
    public string baseline;
    public Buttons buttons;
    public Form form;
    public string coming_soon;
    public About about;
    public Cookieconsent cookieconsent;
  }

  /// <summary>
  /// date and number are both strings, so they compare as text unless the reader parses them.
  /// </summary>
  [Serializable]
  public class Version
  {
    public string date;
    public string number;
  }

  [Serializable]
  public class Api
  {
    public Version version;
  }

  /// <summary>
  /// Keeps a separate string list per platform, so iOS and Android can order networks differently.
  /// </summary>
  [Serializable]
  public class Order
  {
    public List<string> ios;
    public List<string> android;
  }

  [Serializable]
  public class Fallback
  {
    public string ios;
    public string android;
  }

  [Serializable]
  public class AdOrdering
  {
    public Order order;
    /// <summary>
    /// The key is failback while the type is Fallback; a name-matching deserializer reads the key
    /// spelled failback.
    /// </summary>
    public Fallback failback;
  }

  [Serializable]
  public class PlacementId
  {
    public string android;
    public string ios;
  }

  [Serializable]
  public class GameId
  {
    public string android;
    public string ios;
  }

  [Serializable]
  public class AppId
  {
    public string ios;
    public string android;
  }

  [Serializable]
  public class AppSignature
  {
    public string ios;
    public string android;
  }

  [Serializable]
  public class AdPlacement
  {
    public int limit;
    public PlacementId placementId;
  }

  /// <summary>
  /// Keeps only limit, for the chartboost and applovin entries, which carry no placement id;
  /// AdPlacement adds a per-platform placementId.
  /// </summary>
  [Serializable]
  public class AdNoPlacement
  {
    public int limit;
  }

  /// <summary>
  /// Each network class holds a network string plus only the ad formats and ids that network uses.
  /// </summary>
  [Serializable]
  public class AdmobNetworks
  {
    public string network;
    public AppId appId;
    public AdPlacement interstitial;
    public AdPlacement rewardVideo;
    public AdPlacement banner;
    public AdPlacement nativeAd;
  }

  [Serializable]
  public class FacebookNetworks
  {
    public string network;
    public AdPlacement interstitial;
    public AdPlacement rewardVideo;
    public AdPlacement banner;
    public AdPlacement nativeAd;
  }

  [Serializable]
  public class IronsourceNetworks
  {
    public string network;
    public AdPlacement interstitial;
    public AdPlacement rewardVideo;
  }

  [Serializable]
  public class UnityadsNetworks
  {
    public string network;
    public GameId gameId;
    public AdPlacement interstitial;
    public AdPlacement rewardVideo;
  }

  [Serializable]
  public class ChartboostNetworks
  {
    public string network;
    public AppId appId;
    public AppSignature appSignature;
    public AdNoPlacement interstitial;
    public AdNoPlacement rewardVideo;
  }

  [Serializable]
  public class VungleNetworks
  {
    public string network;
    public AppId appId;
    public AdPlacement interstitial;
    public AdPlacement rewardVideo;
  }

  [Serializable]
  public class ApplovinNetworks
  {
    public string network;
    public AdNoPlacement interstitial;
    public AdNoPlacement rewardVideo;
  }

  /// <summary>
  /// Gives each ad format its own AdOrdering, so interstitials, reward videos, banners and native
  /// ads can follow different orders and fallbacks.
  /// </summary>
  [Serializable]
  public class Setup
  {
    public AdOrdering interstitial;
    public AdOrdering rewardVideo;
    public AdOrdering banner;
    public AdOrdering nativeAd;
  }

  [Serializable]
  public class Networks
  {
    public AdmobNetworks admob;
    public FacebookNetworks facebook;
    public IronsourceNetworks ironsource;
    public UnityadsNetworks unityads;
    public ChartboostNetworks chartboost;
    public VungleNetworks vungle;
    public ApplovinNetworks applovin;
  }

  [Serializable]
  public class Mediation
  {
    public Setup setup;
    public Networks networks;
    /// <summary>
    /// A single string beside the per-format Fallback objects inside Setup; the types do not relate
    /// the two.
    /// </summary>
    public string failback;
  }

  [Serializable]
  public class Payload
  {
    public Game game;
    /// <summary>
    /// A single language string, beside Ux.languages, which holds the lists and the default.
    /// </summary>
    public string language;
    public Index index;
    public Api api;
    public Mediation mediation;
  }

  /// <summary>
  /// Entry type for the whole configuration answer; its only own member is the payload, and
  /// anything else comes from poco.BaseRootObject.
  /// </summary>
  [Serializable]
  public class RootObject : poco.BaseRootObject
  {
    public Payload payload;
  }
}
