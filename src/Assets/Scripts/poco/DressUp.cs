/*
 * The dress-up answers and request body: the shop's items and categories, the items the player
 * owns, the avatar's current bodies and clothes, a purchase and a saved outfit.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.poco.DressUpItemsAllShop
{
    /// <summary>
    /// Plain [Serializable] classes with public fields that JsonUtility fills from the dress-up
    /// answers. Each answer class extends poco.BaseRootObject, so status, errors, session and
    /// fail-back are read alongside its payload. Shop items and categories, owned items, the
    /// current avatar and the saved outfit each live in their own namespace, which is why Body,
    /// Media and Payload repeat there with different fields.
    /// </summary>
    [Serializable]
    public class RootObject : global::poco.BaseRootObject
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
        public int id;
        public string name;
        public int price;
        public int item_category_id;
        public Media media;
    }

    [Serializable]
    public class Media
    {
        public string icon;
        public string image;
    }
}

namespace Assets.Scripts.poco.DressUpCategoriesAllShop
{
    [Serializable]
    public class RootObject : global::poco.BaseRootObject
    {
        public Payload payload;
    }

    [Serializable]
    public class Payload
    {
        /// <summary>
        /// Bodies and clothes share one shape of id, key, name and icon but stay separate lists.
        /// </summary>
        public List<Body> bodies;
        public List<Cloth> clothes;
    }

    [Serializable]
    public class Body
    {
        public int id;
        public string key;
        public string name;
        public string icon;
    }

    [Serializable]
    public class Cloth
    {
        public int id;
        public string key;
        public string name;
        public string icon;
    }
}

namespace Assets.Scripts.poco.DressUpItemsAlreadyBought
{
    [Serializable]
    public class RootObject : global::poco.BaseRootObject
    {
        public Payload payload;
    }

    [Serializable]
    public class Payload
    {
        /// <summary>
        /// Owned entries carry only an id; any other field in the JSON is ignored by JsonUtility.
        /// </summary>
        public List<Dressing> dressing;
    }

    [Serializable]
    public class Dressing
    {
        public int id;
    }
}

namespace Assets.Scripts.poco.DressUpCurrentAvatar
{
    [Serializable]
    public class RootObject : global::poco.BaseRootObject
    {
        public Payload payload;
    }

    [Serializable]
    public class Payload
    {
        public List<Body> bodies;
        public List<Dressup> dressup;
    }

    [Serializable]
    public class Body
    {
        public int id;
        public Media media;
    }

    [Serializable]
    public class Dressup
    {
        public int id;
        public Media media;
    }

    [Serializable]
    public class Media
    {
        public string image;
    }
}

namespace Assets.Scripts.poco.DressUpBuyingItems
{
    /// <summary>
    /// A purchase answer is read for the base fields alone.
    /// </summary>
    [Serializable]
    public class RootObject : global::poco.BaseRootObject
    {
    }
}

namespace Assets.Scripts.poco.DressUpAddItemAvatar
{
    [Serializable]
    public class RootObject : global::poco.BaseRootObject
    {
        /// <summary>
        /// Here payload is the outfit as two lists of ids, bodies and dressup, not as full entries.
        /// </summary>
        public QueryParams payload;
    }

    [Serializable]
    public class QueryParams
    {
        public List<int> bodies;
        public List<int> dressup;
    }
}
