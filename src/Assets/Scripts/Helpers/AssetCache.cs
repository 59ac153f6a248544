/*
 * Fetches images, sounds and data files by address and keeps them in a cache folder under the
 * persistent data path, each file named by forceLocalFileName or by the address turned into a key.
 * Resources are asked for under a key; LoadSprite and PlayAudio later read them by that key. A file
 * already cached is used again unless it is marked expirable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Assets.Scripts.Helpers;
using UnityEngine;

public class Asset
{
    public string srcUrl;
    public bool isExpirable;
    public string forceLocalFileName;
}

public class AssetCache : MonoBehaviour
{
    public static AssetCache instance;
    static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
    readonly Dictionary<string, string> files = new Dictionary<string, string>();
    readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    public static string Folder { get { return Path.Combine(Application.persistentDataPath, "AssetCache"); } }

    void Awake()
    {
        instance = this;
    }

    public void EnqueueResAndWait(Dictionary<string, Asset> assets, Action<bool> onDone, Action<string, int, int> onProgress = null)
    {
        Directory.CreateDirectory(Folder);
        var list = assets.ToList();
        int done = 0;
        var tasks = list.Select(pair => Fetch(pair.Key, pair.Value).ContinueWith(t =>
        {
            int index = System.Threading.Interlocked.Increment(ref done);
            Engine.Post(() => onProgress?.Invoke(pair.Key, index, list.Count));
            return t.Result;
        })).ToArray();
        Engine.Track(Task.WhenAll(tasks).ContinueWith(t => Engine.Post(() => onDone(t.Result.All(ok => ok)))));
    }

    public void EnqueueOneResAndWait(string key, string url, Action<bool> onDone, bool isExpirable)
    {
        EnqueueResAndWait(new Dictionary<string, Asset> { { key, new Asset { srcUrl = url, isExpirable = isExpirable } } }, onDone);
    }

    async Task<bool> Fetch(string key, Asset asset)
    {
        string path = Path.Combine(Folder, asset.forceLocalFileName ?? Utils.UrlAsKey(key));
        try
        {
            if (asset.isExpirable || !File.Exists(path))
            {
                if (string.IsNullOrEmpty(asset.srcUrl)) return false;
                var answer = await client.GetAsync(asset.srcUrl);
                if (!answer.IsSuccessStatusCode) return false;
                File.WriteAllBytes(path, await answer.Content.ReadAsByteArrayAsync());
            }
            lock (files) { files[key] = path; sprites.Remove(key); }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("AssetCache: " + asset.srcUrl + ": " + e.Message);
            return false;
        }
    }

    /// <summary>The cached file of a key, or null when it was never fetched.</summary>
    public string GetFilePath(string key)
    {
        lock (files) return files.TryGetValue(key, out var p) && File.Exists(p) ? p : null;
    }

    public Sprite LoadSprite(string key)
    {
        if (sprites.TryGetValue(key, out var cached)) return cached;
        string path = GetFilePath(key);
        if (path == null) return null;
        var texture = new Texture2D(1, 1) { name = key };
        texture.LoadImage(File.ReadAllBytes(path));
        return sprites[key] = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    public void PlayAudio(string key)
    {
        if (GetFilePath(key) != null) Debug.Log("PlayAudio " + key);
    }

    public void ClearAllCache()
    {
        lock (files) { files.Clear(); sprites.Clear(); }
        if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
    }
}
