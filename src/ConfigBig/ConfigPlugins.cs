/*
 * The remote configuration's plugin and ad switches that Config.cs names without holding: each is
 * one feature's settings object; the game reads only collect's enable flag.
 */
using System;

namespace ConfigBig
{
  [Serializable] public class Block3 { }
  [Serializable] public class Web { }
  [Serializable] public class Bank { }
  [Serializable] public class Lottery { }
  [Serializable] public class Rewards { }
  [Serializable] public class Ranking { }
  [Serializable] public class Profil { }
  [Serializable] public class Notification { }
  [Serializable] public class Share { }
  [Serializable] public class Dollars { }

  [Serializable]
  public class Collect
  {
    public bool enable;
  }
}
