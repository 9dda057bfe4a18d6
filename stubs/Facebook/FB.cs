// Stand-in for the Facebook SDK for Unity: FB, answering from FacebookHost's graph on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity {
    public static class FB {
        public static bool IsInitialized => FacebookHost.Initialized;
        public static bool IsLoggedIn => FacebookHost.Session != null;

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null) =>
            EngineHost.Later(() => { FacebookHost.Initialized = true; onInitComplete?.Invoke(); });

        /// <summary>
        /// This overload ignores appId and the web options, which the real SDK uses, and behaves
        /// like the first Init.
        /// </summary>
        public static void Init(string appId, bool cookie = true, bool logging = true, bool status = true, bool xfbml = false,
            bool frictionlessRequests = true, string authResponse = null, string javascriptSDKLocale = "en_US",
            HideUnityDelegate onHideUnity = null, InitDelegate onInitComplete = null) => Init(onInitComplete, onHideUnity, authResponse);

        /// <summary>
        /// This does nothing here, whereas the real SDK logs an app activation event to Facebook.
        /// </summary>
        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) =>
            Answer(() => FacebookHost.LogIn(permissions, false), callback);

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) =>
            Answer(() => FacebookHost.LogIn(permissions, true), callback);

        public static void LogOut() {
            FacebookHost.Session = null;
            FacebookHost.Permissions.Clear();
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null) =>
            Answer(() => FacebookHost.Graph(query, method, formData), callback);

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback) =>
            Answer(() => Result.Link(FacebookHost.AppLink), callback);

        /// <summary>
        /// mediaSource is dropped here, unlike in the real feed dialog.
        /// </summary>
        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "",
            Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null) =>
            Answer(() => FacebookHost.Share("feed", toId, link, linkName, linkCaption, linkDescription, picture), callback);

        public static void ShareLink(Uri link = null, string linkName = "", string linkDescription = "", Uri picture = null,
            FacebookDelegate<IShareResult> callback = null) =>
            Answer(() => FacebookHost.Share("link", null, link, linkName, null, linkDescription, picture), callback);

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to,
            string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null) =>
            Answer(() => FacebookHost.AppRequest(message, actionType, objectId, to, null, null, data, title), callback);

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null) =>
            Answer(() => FacebookHost.AppRequest(message, null, null, to, filters, maxRecipients, data, title), callback);

        public static class Mobile {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null) =>
                Answer(() => FacebookHost.Share("invite", null, appLinkUrl, null, null, null, previewImageUrl), callback);
        }

        static void Answer<T>(Func<Result> answer, FacebookDelegate<T> callback) where T : IResult =>
            EngineHost.Later(() => { IResult r = answer(); callback?.Invoke((T)r); });
    }
}
