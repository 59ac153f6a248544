/*
 * Holds the server's daily-reward answers as plain [Serializable] classes with public fields and
 * no logic, for a deserializer to fill. The Timer namespace carries the whole answer: a RootObject
 * whose payload holds a timer count beside the player's avatar. The Open namespace repeats the
 * same avatar shapes without a root or payload. Each namespace keeps its own copy of every class,
 * so changing one avatar layout does not change the other.
 */
using System;
using System.Collections.Generic;
using Proyecto26;
using RSG;
using UnityEngine;

namespace DailyRewardResponse
{
  namespace Timer
  {
    [Serializable]
    public class RewardsCounters
    {
      public int video;
      public int woobi;
    }

    [Serializable]
    public class Notification
    {
      public bool game;
    }

    [Serializable]
    public class MobileData
    {
      public Notification notification;
    }

    [Serializable]
    public class Game
    {
      public bool enable;
      public int timer;
      public int step;
    }

    [Serializable]
    public class Ranking
    {
      public bool enable;
      public int timer;
    }

    [Serializable]
    public class Chest
    {
      public bool enable;
      public int timer;
    }

    [Serializable]
    public class Ads
    {
      public Game game;
      public Ranking ranking;
      public Chest chest;
    }

    /// <summary>
    /// Field names follow the answer's keys as written, snake_case except counterVideoReward. A
    /// deserializer that matches by name needs them unchanged, so renaming a field makes its value
    /// stop arriving.
    /// </summary>
    [Serializable]
    public class Avatar
    {
      public int id;
      public string device_id;
      public string ad_id;
      public string udid;
      /// <summary>
      /// Fields typed object, and the List&lt;object&gt; below, have no fixed shape, so readers
      /// must cast or inspect whatever the deserializer puts there, which may be null.
      /// </summary>
      public object referral_code;
      public object referral_completed;
      public object referral_id;
      public int chapter_id;
      public string country;
      public int energy_daily;
      public int energy_premium;
      public int slot;
      public int rewards_points;
      public RewardsCounters rewards_counters;
      public int level;
      public object xp;
      public int notifications_unread;
      public MobileData mobile_data;
      public object rewarded_daily_at;
      public object rated_at;
      public string created_at;
      public string updated_at;
      public string name;
      public List<object> purchases;
      public Ads ads;
      public int counterVideoReward;
    }

    [Serializable]
    public class Payload
    {
      public int timer;
      public Avatar avatar;
    }

    /// <summary>
    /// Top-level type for the timer answer; its only own member is the payload, and anything else
    /// comes from poco.BaseRootObject.
    /// </summary>
    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
      public Payload payload;
    }
  }

  namespace Open
  {

    /// <summary>
    /// These copy the Timer shapes but are distinct types, so values move between the two
    /// namespaces only field by field.
    /// </summary>
    [Serializable]
    public class RewardsCounters
    {
      public int video;
      public int woobi;
    }

    [Serializable]
    public class Notification
    {
      public bool game;
    }

    [Serializable]
    public class MobileData
    {
      public Notification notification;
    }

    [Serializable]
    public class Game
    {
      public bool enable;
      public int timer;
      public int step;
    }

    [Serializable]
    public class Ranking
    {
      public bool enable;
      public int timer;
    }

    [Serializable]
    public class Chest
    {
      public bool enable;
      public int timer;
    }

    [Serializable]
    public class Ads
    {
      public Game game;
      public Ranking ranking;
      public Chest chest;
    }

    [Serializable]
    public class Avatar
    {
      public int id;
      public string device_id;
      public string ad_id;
      public string udid;
      public object referral_code;
      public object referral_completed;
      public object referral_id;
      public int chapter_id;
      public string country;
      public int energy_daily;
      public int energy_premium;
      public int slot;
      public int rewards_points;
      public RewardsCounters rewards_counters;
      public int level;
      public object xp;
      public int notifications_unread;
      public MobileData mobile_data;
      public object rewarded_daily_at;
      public object rated_at;
      public string created_at;
      public string updated_at;
      public string name;
      public List<object> purchases;
      public Ads ads;
      public int counterVideoReward;
    }
  }
}
