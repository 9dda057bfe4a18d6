// Stand-in for the Facebook SDK for Unity: delegates, enums, access token and result types.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity {
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public enum HttpMethod { GET, POST, DELETE }
    public enum OGActionType { SEND, ASKFOR, TURN }

    public class AccessToken {
        public static AccessToken CurrentAccessToken => FacebookHost.Session == null ? null
            : new AccessToken { UserId = FacebookHost.Session, Permissions = FacebookHost.Permissions.ToArray() };
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    public interface IResult {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface IGraphResult : IResult { Texture2D Texture { get; } }
    public interface ILoginResult : IResult { }
    public interface IAppLinkResult : IResult { string Url { get; } }
    public interface IShareResult : IResult { }
    public interface IAppRequestResult : IResult { }
    public interface IAppInviteResult : IResult { }

    internal class Result : IGraphResult, ILoginResult, IAppLinkResult, IShareResult, IAppRequestResult, IAppInviteResult {
        public string Error { get; private set; }
        public bool Cancelled { get; private set; }
        public string RawResult { get; private set; } = "";
        public IDictionary<string, object> ResultDictionary { get; private set; } = new Dictionary<string, object>();
        public Texture2D Texture { get; private set; }
        public string Url { get; private set; }

        // The answer goes out as JSON text and comes back parsed, as the SDK hands it over.
        Result(Dictionary<string, object> body) {
            if (body == null) return;
            RawResult = JsonSerializer.Serialize(body);
            ResultDictionary = (Dictionary<string, object>)MiniJSON.Json.Deserialize(RawResult);
        }

        internal static Result Ok(Dictionary<string, object> body) => new Result(body);
        internal static Result Ok(string key, object value) => new Result(new Dictionary<string, object> { [key] = value });
        internal static Result Fail(string error) => new Result(new Dictionary<string, object> { ["error"] = error }) { Error = error };
        internal static Result Cancel() => new Result(new Dictionary<string, object> { ["cancelled"] = true }) { Cancelled = true };
        internal static Result Picture() => new Result(null) { Texture = new Texture2D(128, 128) };
        internal static Result Link(string url) => new Result(new Dictionary<string, object> { ["url"] = url ?? "" }) { Url = url ?? "" };
    }
}
