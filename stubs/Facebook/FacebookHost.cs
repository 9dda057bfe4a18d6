// Stand-in for the Facebook SDK for Unity: the in-memory graph and device state that the host fills.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity {
    public static class FacebookHost {
        public class User { public string Id, Name; public bool Plays = true; public long? Score; public readonly List<string> Friends = new List<string>(); }
        public class Request { public string Id, From, To, Message, Data, Title, ObjectId, ObjectType; }
        public class Post { public string Id, Kind, From, To, Title, Caption, Text, Link, Picture; }

        public static readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        public static readonly List<Request> Requests = new List<Request>();
        public static readonly List<Post> Posts = new List<Post>();    // feed shares, link shares and app invites
        public static string DeviceUser;    // signed in on the device: login succeeds as this user; null = login cancelled
        public static string Session;       // the logged-in user, kept across Init; null = logged out
        public static readonly List<string> Permissions = new List<string>();
        public static bool Initialized, NetworkUp = true, CancelDialogs;
        public static string AppLink = "";  // the app link GetAppLink answers
        static int lastId;

        const string HostError = "java.net.UnknownHostException: Unable to resolve host \"graph.facebook.com\"";
        const string TokenError = "An active access token must be used to query information about the current user.";

        public static User AddUser(string id, string name, bool plays = true, long? score = null) {
            return Users[id] = new User { Id = id, Name = name, Plays = plays, Score = score };
        }

        public static void MakeFriends(string id, params string[] friends) {
            foreach (string f in friends) {
                if (!Users[id].Friends.Contains(f)) Users[id].Friends.Add(f);
                if (!Users[f].Friends.Contains(id)) Users[f].Friends.Add(id);
            }
        }

        // A request waiting for `to`; objectType gives it an object of that type (a gift), null none.
        public static Request AddRequest(string from, string to, string objectType = null) {
            var r = new Request { Id = NewId() + "_" + to, From = Users[from].Id, To = Users[to].Id, Message = "",
                ObjectId = objectType == null ? null : NewId(), ObjectType = objectType };
            Requests.Add(r);
            return r;
        }

        public static void Reset() {
            Users.Clear(); Requests.Clear(); Posts.Clear(); Permissions.Clear();
            DeviceUser = Session = null; AppLink = "";
            Initialized = CancelDialogs = false; NetworkUp = true; lastId = 0;
        }

        static string NewId() => (1000 + ++lastId).ToString();
        static User Me => Session != null && Users.TryGetValue(Session, out var u) ? u : null;
        static IEnumerable<User> FriendsOf(User u, bool? plays) => u.Friends.Select(f => Users[f]).Where(f => plays == null || f.Plays == plays);
        static Dictionary<string, object> UserJson(User u) => new Dictionary<string, object> { ["id"] = u.Id, ["name"] = u.Name };
        static Dictionary<string, object> ScoreJson(User u) => new Dictionary<string, object> { ["score"] = u.Score.Value, ["user"] = UserJson(u) };
        static Result Data(IEnumerable<object> items) => Result.Ok("data", items.ToList());

        static Dictionary<string, object> RequestJson(Request r) {
            var d = new Dictionary<string, object> { ["id"] = r.Id, ["from"] = UserJson(Users[r.From]), ["to"] = UserJson(Users[r.To]), ["message"] = r.Message };
            if (r.ObjectType != null) d["object"] = new Dictionary<string, object> { ["id"] = r.ObjectId, ["type"] = r.ObjectType };
            return d;
        }

        internal static Result LogIn(IEnumerable<string> permissions, bool add) {
            if (!NetworkUp) return Result.Fail("CONNECTION_FAILURE: net::ERR_INTERNET_DISCONNECTED");
            if (DeviceUser == null || CancelDialogs) return Result.Cancel();
            if (!add || Session != DeviceUser) Permissions.Clear();
            Session = DeviceUser;
            foreach (string p in permissions ?? Enumerable.Empty<string>()) if (!Permissions.Contains(p)) Permissions.Add(p);
            return Result.Ok(new Dictionary<string, object> { ["user_id"] = Session, ["access_token"] = "token-" + Session,
                ["granted_permissions"] = Permissions.ToList<object>() });
        }

        internal static Result Graph(string query, HttpMethod method, IDictionary<string, string> form) {
            if (!NetworkUp) return Result.Fail(HostError);
            // Everything after '?' is dropped, so requested fields are ignored; GET me answers
            // only id and first_name, unlike the real Graph API, which returns the fields a query
            // names.
            string[] p = (query ?? "").Split('?')[0].Trim('/').Split('/');
            if (p.Length == 2 && p[1] == "picture" && method == HttpMethod.GET)
                return Users.ContainsKey(p[0]) ? Result.Picture() : Result.Fail("(#803) Unknown user " + p[0]);
            User me = Me;
            if (me == null) return Result.Fail(TokenError);
            string path = string.Join("/", p);
            switch (method + " " + path) {
                case "GET me": return Result.Ok(new Dictionary<string, object> { ["id"] = me.Id, ["first_name"] = me.Name.Split(' ')[0] });
                case "GET me/friends": return Data(FriendsOf(me, true).Select(UserJson));
                case "GET me/invitable_friends": return Data(FriendsOf(me, false).Select(UserJson));
                case "GET app/scores":
                    return Data(FriendsOf(me, true).Prepend(me).Where(u => u.Score != null).OrderByDescending(u => u.Score.Value).Select(ScoreJson));
                case "GET me/scores": return Data(new[] { me }.Where(u => u.Score != null).Select(ScoreJson));
                case "POST me/scores":
                    if (form == null || !form.TryGetValue("score", out string s) || !long.TryParse(s, out long n))
                        return Result.Fail("(#100) score is required");
                    me.Score = n;
                    return Result.Ok("success", true);
                case "GET me/apprequests": return Data(Requests.Where(r => r.To == me.Id).Select(RequestJson));
            }
            Request req = p.Length == 1 ? Requests.Find(r => r.Id == p[0] && (r.To == me.Id || r.From == me.Id)) : null;
            if (req != null && method == HttpMethod.GET) return Result.Ok(RequestJson(req));
            if (req != null && method == HttpMethod.DELETE) {
                Requests.Remove(req);
                return Result.Ok("success", true);
            }
            return Result.Fail("(#803) Unsupported " + method + " request: " + path);
        }

        // One request per recipient: `to` when given, else the signed-in user's friends picked by the filter.
        internal static Result AppRequest(string message, OGActionType? action, string objectId, IEnumerable<string> to,
            IEnumerable<object> filters, int? maxRecipients, string data, string title) {
            if (!NetworkUp) return Result.Fail(HostError);
            User me = Me;
            if (me == null) return Result.Fail(TokenError);
            if (CancelDialogs) return Result.Cancel();
            List<string> ids = to?.ToList();
            // With no recipients given, the request goes straight to every friend the filter
            // picks, up to maxRecipients, where the real SDK opens a dialog for the player to
            // choose.
            if (ids == null || ids.Count == 0) {
                string filter = filters?.OfType<string>().FirstOrDefault();
                bool? plays = filter == "app_users" ? true : filter == "app_non_users" ? false : null;
                ids = FriendsOf(me, plays).Select(u => u.Id).ToList();
            }
            if (maxRecipients != null) ids = ids.Take(maxRecipients.Value).ToList();
            if (ids.Count == 0) return Result.Cancel();
            if (ids.Any(id => !Users.ContainsKey(id))) return Result.Fail("(#100) Invalid recipient");
            string requestId = NewId();
            string objId = action == null ? null : string.IsNullOrEmpty(objectId) ? NewId() : objectId;
            foreach (string id in ids)
                Requests.Add(new Request { Id = requestId + "_" + id, From = me.Id, To = id, Message = message, Data = data, Title = title,
                    ObjectId = objId, ObjectType = action?.ToString().ToLowerInvariant() });
            return Result.Ok(new Dictionary<string, object> { ["request"] = requestId, ["to"] = ids.ToList<object>() });
        }

        internal static Result Share(string kind, string to, Uri link, string title, string caption, string text, Uri picture) {
            if (!NetworkUp) return Result.Fail(HostError);
            string from = Session ?? DeviceUser;
            if (CancelDialogs || from == null) return Result.Cancel();
            var post = new Post { Id = from + "_" + NewId(), Kind = kind, From = from, To = to, Title = title, Caption = caption, Text = text,
                Link = link?.OriginalString, Picture = picture?.OriginalString };
            Posts.Add(post);
            return Result.Ok("postId", post.Id);
        }
    }
}
