// Stand-in for the game's server: a small HTTP server on this machine that answers the addresses
// RestApi builds (<root>/<locale>/game/<domain>/<path>). Accounts, energy, chapter progress,
// rewards and outfits are kept in memory, and in a state file between starts, and computed from
// what the game sends; chapters, items, FAQ and the configuration come from data.json beside it;
// support messages and password recoveries are printed. Images are blank placeholders and the
// localization files are read from the game's Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public class Account
    {
        public int id;
        public string email = string.Empty, password, username = string.Empty, adId, facebookId;
        public bool guest;
        public int energyDaily, energyPremium, chapterId = 1, sceneIndex = -1, calendarDay, lastCompleted;
        public DateTime calendarClaimedAt = DateTime.MinValue, chestOpenedAt = DateTime.MinValue;
        public readonly HashSet<int> completed = new HashSet<int>();
        public readonly Dictionary<int, int> likes = new Dictionary<int, int>();
        public readonly Dictionary<string, string> inputs = new Dictionary<string, string>();
        public List<int> owned = new List<int>(), bodies = new List<int>(), dressup = new List<int>();
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class GameServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly JObject data;
        readonly string root, localizationFolder, stateFile;
        [JsonProperty] readonly Dictionary<int, Account> accounts = new Dictionary<int, Account>();
        [JsonProperty] readonly Dictionary<string, int> tokens = new Dictionary<string, int>();
        readonly Random random = new Random();
        [JsonProperty] int nextId = 1;
        public Func<DateTime> Now = () => DateTime.UtcNow;

        /// <param name="apiRoot">The game API root the game is pointed at, e.g. http://127.0.0.1:5080/api</param>
        /// <param name="stateFile">Where the accounts and sessions are kept between starts, as a server keeps its database.</param>
        public GameServer(string apiRoot, string localizationFolder, string stateFile)
        {
            root = apiRoot.TrimEnd('/');
            this.localizationFolder = localizationFolder;
            this.stateFile = stateFile;
            if (File.Exists(stateFile)) JsonConvert.PopulateObject(File.ReadAllText(stateFile), this);
            data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            var uri = new Uri(root);
            listener.Prefixes.Add(uri.GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            Task.Run(Loop);
        }

        public void Dispose()
        {
            listener.Close();
            File.WriteAllText(stateFile, JsonConvert.SerializeObject(this));
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
                try { Serve(ctx); }
                catch (Exception e) { Write(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.ToString())); }
            }
        }

        static void Write(HttpListenerContext ctx, int status, string type, byte[] body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        string Assets(string text) { return text.Replace("{assets}", root + "/assets"); }

        void Serve(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            string apiPath = new Uri(root).AbsolutePath.TrimEnd('/');
            if (path.StartsWith(apiPath + "/assets/"))
            {
                Write(ctx, 200, "image/png", BlankPng);
                return;
            }
            // <root>/<locale>/game/<domain>/<route>
            string[] parts = path.Substring(apiPath.Length).Trim('/').Split('/');
            string route = string.Join("/", parts.Skip(3));
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream)) body = reader.ReadToEnd();
            JObject input = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
            string auth = ctx.Request.Headers["Authorization"];
            Account account = null;
            lock (accounts)
            {
                if (auth != null && auth.StartsWith("Bearer ") && tokens.TryGetValue(auth.Substring(7), out int aid)) accounts.TryGetValue(aid, out account);
                if (route.StartsWith("localizations/"))
                {
                    string file = Path.Combine(localizationFolder, parts[4] + ".json");
                    if (!File.Exists(file)) file = Path.Combine(localizationFolder, "en.json");
                    Write(ctx, 200, "application/json", File.ReadAllBytes(file));
                    return;
                }
                JObject answer = Route(ctx.Request.HttpMethod, route, ctx.Request.QueryString, input, account, auth, parts[0]);
                Write(ctx, 200, "application/json", Encoding.UTF8.GetBytes(answer.ToString(Formatting.None)));
            }
        }

        JObject Answer(Account account, object payload = null, params string[] errors)
        {
            var answer = new JObject
            {
                ["status"] = errors.Length == 0 ? "success" : "error",
                ["errors"] = new JArray(errors),
                ["failback"] = new JObject { ["logout"] = false }
            };
            if (account != null)
                answer["session"] = new JObject
                {
                    ["expired"] = false,
                    ["avatar"] = new JObject { ["id"] = account.id, ["chapter_id"] = account.chapterId, ["energy_daily"] = account.energyDaily, ["energy_premium"] = account.energyPremium },
                    ["ads"] = new JObject { ["banner"] = false, ["interstitial"] = true }
                };
            if (payload != null) answer["payload"] = payload is JToken t ? t : JToken.FromObject(payload);
            return answer;
        }

        JObject LoggedOut()
        {
            return new JObject { ["status"] = "error", ["errors"] = new JArray(), ["failback"] = new JObject { ["logout"] = true } };
        }

        JObject Login(Account account)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = account.id;
            return Answer(account, new JObject
            {
                ["token"] = token,
                ["user"] = new JObject { ["id"] = account.guest ? 0 : account.id, ["guest"] = account.guest, ["state"] = account.guest ? 0 : 1, ["username"] = account.username, ["email"] = account.email }
            });
        }

        Account NewAccount()
        {
            var dress = data["dressup"]["start"];
            var account = new Account
            {
                id = nextId++,
                energyDaily = (int)data["configuration"]["game"]["ux"]["player"]["energy"]["start"],
                bodies = dress["bodies"].ToObject<List<int>>(),
                dressup = dress["dressup"].ToObject<List<int>>()
            };
            account.owned.AddRange(account.bodies.Concat(account.dressup));
            account.username = "Player" + account.id;
            accounts[account.id] = account;
            return account;
        }

        /// <summary>Spends energy, daily first; false when the player has too little.</summary>
        static bool Spend(Account account, int cost)
        {
            if (account.energyDaily + account.energyPremium < cost) return false;
            int fromDaily = Math.Min(cost, account.energyDaily);
            account.energyDaily -= fromDaily;
            account.energyPremium -= cost - fromDaily;
            return true;
        }

        JObject Route(string method, string route, System.Collections.Specialized.NameValueCollection query, JObject input, Account account, string auth, string locale)
        {
            switch (method + " " + route)
            {
                case "GET configuration":
                {
                    JToken configuration = JToken.Parse(Assets(data["configuration"].ToString()));
                    if (configuration["game"]["ux"]["languages"]["items"].Any(l => (string)l == locale)) configuration["language"] = locale;
                    return Answer(null, configuration);
                }
                case "GET contact/all/faq":
                    return Answer(account, new JObject { ["items"] = data["faq"] });
                case "POST contact":
                case "POST reports/translations":
                    if (string.IsNullOrWhiteSpace((string)input["message"])) return Answer(account, null, "The message can't be empty.");
                    Console.WriteLine("Support (" + route + ") from " + input["email"] + ": " + input["message"]);
                    return Answer(account);
                case "GET auth/guest":
                {
                    Account guest = accounts.Values.FirstOrDefault(a => a.guest && a.adId == query["adId"]);
                    if (guest == null) { guest = NewAccount(); guest.guest = true; guest.adId = query["adId"]; }
                    return Login(guest);
                }
                case "POST auth/basic":
                {
                    string email = (string)input["email"], password = (string)input["password"];
                    if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password)) return Answer(null, null, "E-mail and password are required.");
                    if (accounts.Values.Any(a => a.email == email)) return Answer(null, null, "This e-mail is already registered.");
                    Account user = account != null && account.guest ? account : NewAccount();
                    user.guest = false;
                    user.email = email;
                    user.password = password;
                    if (!string.IsNullOrEmpty((string)input["username"])) user.username = (string)input["username"];
                    return Login(user);
                }
                case "PUT auth/basic":
                {
                    Account user = accounts.Values.FirstOrDefault(a => !a.guest && a.email == (string)input["email"]);
                    if (user == null || user.password != (string)input["password"]) return Answer(null, null, "Wrong e-mail or password.");
                    return Login(user);
                }
                case "POST auth/basic/password":
                    if (!accounts.Values.Any(a => !a.guest && a.email == (string)input["email"])) return Answer(null, null, "No account has this e-mail.");
                    Console.WriteLine("Password recovery sent to " + input["email"]);
                    return Answer(null);
                case "DELETE auth/basic":
                    if (auth != null) tokens.Remove(auth.Replace("Bearer ", string.Empty));
                    return Answer(null);
                case "PUT auth/facebook":
                case "PUT users/facebook/guest":
                case "POST users/facebook/guest":
                {
                    string facebookId = (string)input["facebook_id"];
                    if (string.IsNullOrEmpty(facebookId)) return Answer(null, null, "Facebook sign-in failed.");
                    Account user = accounts.Values.FirstOrDefault(a => a.facebookId == facebookId);
                    if (user == null)
                    {
                        user = account != null && account.guest ? account : NewAccount();
                        user.guest = false;
                        user.facebookId = facebookId;
                        user.email = (string)input["email"] ?? string.Empty;
                        user.username = (string)input["username"] ?? user.username;
                    }
                    return Login(user);
                }
            }
            if (account == null) return LoggedOut();
            return Play(method, route, query, input, account);
        }

        JObject Play(string method, string route, System.Collections.Specialized.NameValueCollection query, JObject input, Account account)
        {
            string[] p = route.Split('/');
            var chapters = (JArray)data["chapters"];
            JObject Chapter(int id) { return (JObject)chapters.FirstOrDefault(c => (int)c["id"] == id); }

            if (method == "GET" && route == "avatars/current/chapters/all/grouped")
            {
                JObject current = Chapter(account.chapterId) ?? (JObject)chapters.Last;
                JObject Summary(JToken c) { return new JObject { ["id"] = c["id"], ["slug"] = c["slug"], ["title"] = c["title"], ["completed"] = account.completed.Contains((int)c["id"]) }; }
                var groups = chapters.GroupBy(c => (string)c["group"]).Select(g => new JObject { ["groupName"] = g.Key, ["items"] = new JArray(g.Select(Summary)) });
                return Answer(account, new JObject { ["chapter"] = Summary(current), ["items"] = new JArray(groups), ["promote"] = data["promote"] });
            }
            if (method == "PUT" && p[0] == "chapters" && p.Length == 3 && (p[2] == "start" || p[2] == "restart"))
            {
                int id = int.Parse(p[1]);
                JObject chapter = Chapter(id);
                if (chapter == null) return Answer(account, null, "No such chapter.");
                if (account.chapterId != id || account.sceneIndex < 0 || p[2] == "restart")
                {
                    if (!Spend(account, (int)data["chapterCost"]))
                        return Answer(account, new JObject { ["events"] = new JObject { ["bank"] = "consumable" } });
                    account.chapterId = id;
                    account.sceneIndex = 0;
                }
                return Answer(account, Scene(chapter, account.sceneIndex));
            }
            if (method == "GET" && route == "chapters/current/assets")
            {
                JObject chapter = Chapter(account.chapterId);
                JObject Items(JToken token) { return new JObject { ["items"] = new JArray(new JObject { ["token"] = token, ["url"] = root + "/assets/" + token + ".png" }) }; }
                return Answer(account, new JObject { ["npcs"] = new JArray(chapter["assets"]["npcs"].Select(Items)), ["places"] = new JArray(chapter["assets"]["places"].Select(Items)) });
            }
            if (method == "PUT" && route == "chapters/current/answer")
            {
                JObject chapter = Chapter(account.chapterId);
                if (chapter == null || account.sceneIndex < 0) return Answer(account, null, "No chapter in progress.");
                var scenes = (JArray)chapter["scenes"];
                JToken scene = scenes[account.sceneIndex];
                if (input["inputs"] is JObject inputs) foreach (var pair in inputs) account.inputs[pair.Key] = (string)pair.Value;
                string value = query["value"] ?? "1";
                int next = scene["answers"]?[value] != null ? (int)scene["answers"][value] : scene["next"] != null ? (int)scene["next"] : account.sceneIndex + 1;
                if (next < scenes.Count)
                {
                    account.sceneIndex = next;
                    return Answer(account, Scene(chapter, next));
                }
                account.completed.Add(account.chapterId);
                account.lastCompleted = account.chapterId;
                account.sceneIndex = -1;
                if (chapter["next"].Type != JTokenType.Null) account.chapterId = (int)chapter["next"];
                return Answer(account, new JObject { ["events"] = new JObject { ["chapter"] = new JObject { ["state"] = "completed", ["next"] = chapter["next"] } } });
            }
            if (method == "POST" && p[0] == "chapters" && p.Length == 4 && p[2] == "like")
            {
                account.likes[account.lastCompleted] = int.Parse(p[3]);
                return Answer(account);
            }
            if (p[0] == "bank" && p.Length == 4)
            {
                if (method == "GET") return Answer(account, new JObject { ["items"] = data["bank"] });
                JToken offer = data["bank"].FirstOrDefault(o => (string)o["product_id"] == (string)input["product_id"]);
                if (offer == null || string.IsNullOrEmpty((string)input["receipt"])) return Answer(account, null, "No such purchase.");
                account.energyPremium += (int)offer["energy"];
                return Answer(account);
            }
            if (method == "POST" && p[0] == "analytics" && p.Length == 4 && p[2] == "purchase")
                return Answer(account);
            if (method == "GET" && route == "collections")
                return Answer(account, new JObject { ["items"] = new JArray(chapters.Where(c => account.completed.Contains((int)c["id"])).Select(c => JToken.Parse(Assets(c["picture"].ToString())))) });
            if (method == "GET" && route == "rewards/1/calendar")
                return Answer(account, Calendar(account));
            if (method == "GET" && route == "rewards/current/daily")
                return Answer(account, new JObject { ["timer"] = Calendar(account)["timer"] });
            if (method == "GET" && p[0] == "avatars" && p.Length == 3 && p[2] == "connectRewards")
            {
                JObject calendar = Calendar(account);
                if ((int)calendar["timer"] > 0) return Answer(account, null, "The reward of today is already taken.");
                int energy = (int)calendar["current"]["reward"] + (int)calendar["current"]["bonus"] + (query["rewardVideo"] == "True" ? (int)calendar["rewardVideo"] : 0);
                account.energyDaily += energy;
                account.calendarDay++;
                account.calendarClaimedAt = Now();
                return Answer(account, new JObject { ["energy"] = energy, ["items"] = new JArray() });
            }
            if (method == "GET" && route == "rewards")
                return Answer(account, new JObject { ["timer"] = ChestTimer(account) });
            if (method == "GET" && route == "rewards/open/box")
            {
                if (ChestTimer(account) > 0) return Answer(account, null, "The chest is not ready yet.");
                var amount = data["configuration"]["game"]["ux"]["plugins"]["gatcha"]["rewards"]["energy"]["amount"];
                int energy = random.Next((int)amount["min"], (int)amount["max"] + 1);
                account.energyPremium += energy;
                account.chestOpenedAt = Now();
                return Answer(account, new JObject { ["energy"] = energy, ["items"] = new JArray(new JObject { ["asset"] = string.Empty, ["value"] = energy, ["type"] = "energy", ["energyType"] = "premium" }) });
            }
            if (p[0] == "avatars" && p.Length == 3 && p[2] == "username")
            {
                if (method != "GET")
                {
                    string name = ((string)input["username"] ?? string.Empty).Trim();
                    if (name.Length == 0) return Answer(account, null, "The name can't be empty.");
                    if (!Spend(account, (int)data["usernamePrice"])) return Answer(account, null, "Not enough energy.");
                    account.username = name;
                }
                return Answer(account, new JObject { ["username"] = account.username, ["price"] = data["usernamePrice"] });
            }
            if (method == "DELETE" && (route == "avatars/current/games/current" || route == "avatars/current/games/all"))
            {
                accounts.Remove(account.id);
                foreach (var token in tokens.Where(t => t.Value == account.id).Select(t => t.Key).ToList()) tokens.Remove(token);
                return Answer(null);
            }
            if (method == "GET" && route == "promote/current/games/all")
                return Answer(account, new JObject { ["items"] = data["games"] });
            return DressUp(method, route, query, input, account) ?? Answer(account, null, "Unknown address: " + method + " " + route);
        }

        JObject DressUp(string method, string route, System.Collections.Specialized.NameValueCollection query, JObject input, Account account)
        {
            var items = (JArray)JToken.Parse(Assets(data["dressup"]["items"].ToString()));
            JArray Media(IEnumerable<int> ids) { return new JArray(ids.Select(id => new JObject { ["id"] = id, ["media"] = new JObject { ["image"] = items.First(i => (int)i["id"] == id)["media"]["image"] } })); }
            switch (method + " " + route)
            {
                case "GET items/all/categories":
                    return Answer(account, JToken.Parse(Assets(data["dressup"]["categories"].ToString())));
                case "GET items/all/shop":
                    return Answer(account, new JObject { ["items"] = items });
                case "GET items/all/dressing":
                    return Answer(account, new JObject { ["dressing"] = new JArray(account.owned.Select(id => new JObject { ["id"] = id })) });
                case "GET items/current/avatars":
                    return Answer(account, new JObject { ["bodies"] = Media(account.bodies), ["dressup"] = Media(account.dressup) });
                case "POST items/all/dressing":
                {
                    int id = int.Parse(query["item"] ?? "0");
                    JToken item = items.FirstOrDefault(i => (int)i["id"] == id);
                    if (item == null) return Answer(account, null, "No such item.");
                    if (account.owned.Contains(id)) return Answer(account, null, "The item is already yours.");
                    if (!Spend(account, (int)item["price"])) return Answer(account, null, "Not enough energy to buy this item.");
                    account.owned.Add(id);
                    return Answer(account);
                }
                case "PUT items/all/dressup":
                {
                    var bodies = input["bodies"]?.ToObject<List<int>>() ?? new List<int>();
                    var dressup = input["dressup"]?.ToObject<List<int>>() ?? new List<int>();
                    if (bodies.Concat(dressup).Any(id => !account.owned.Contains(id))) return Answer(account, null, "Only items you own can be worn.");
                    account.bodies = bodies;
                    account.dressup = dressup;
                    return Answer(account, new JObject { ["bodies"] = new JArray(bodies), ["dressup"] = new JArray(dressup) });
                }
            }
            return null;
        }

        JObject Scene(JObject chapter, int index)
        {
            var scene = (JObject)JToken.Parse(Assets(chapter["scenes"][index].ToString()));
            return new JObject { ["place"] = scene["place"], ["plan"] = scene["plan"], ["events"] = new JObject() };
        }

        JObject Calendar(Account account)
        {
            var calendar = data["calendar"];
            var days = (JArray)calendar["days"];
            int timer = (int)Math.Max(0, Math.Ceiling((account.calendarClaimedAt.AddSeconds((int)calendar["wait"]) - Now()).TotalSeconds));
            int today = timer > 0 ? account.calendarDay - 1 : account.calendarDay;
            JObject Day(int i) { var d = (JObject)days[i % days.Count].DeepClone(); d["completed"] = i < account.calendarDay; return d; }
            return new JObject
            {
                ["timer"] = timer,
                ["rewardVideo"] = calendar["rewardVideo"],
                ["current"] = Day(today),
                ["calendar"] = new JArray(Enumerable.Range(0, days.Count).Select(Day))
            };
        }

        int ChestTimer(Account account)
        {
            int wait = (int)data["configuration"]["game"]["ux"]["plugins"]["gatcha"]["time"];
            return (int)Math.Max(0, Math.Ceiling((account.chestOpenedAt.AddSeconds(wait) - Now()).TotalSeconds));
        }

        /// <summary>A blank 1x1 PNG: the placeholder for every image.</summary>
        static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");
    }
}
