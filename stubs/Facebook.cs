// Stand-in for the Facebook SDK (Facebook.Unity): it initializes, but every login is refused
// (the result says Cancelled, with an Error) and app requests answer cancelled.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAppRequestResult : IResult
    {
    }

    public class AccessToken
    {
        public string UserId { get; set; }
    }

    // What a dialog closed without going through gives.
    class CancelledResult : ILoginResult, IAppRequestResult
    {
        public string Error { get; set; }
        public bool Cancelled { get { return true; } }
        public AccessToken AccessToken { get { return null; } }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Fixed at false in this stub, whereas the SDK reports true once a login has succeeded and
        /// no logout has followed.
        /// </summary>
        public static bool IsLoggedIn { get { return false; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            RefuseLogin(callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            RefuseLogin(callback);
        }

        /// <summary>
        /// Empty in this stub, whereas the SDK ends the session.
        /// </summary>
        public static void LogOut()
        {
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Debug.Log("Facebook request: " + message);
            if (callback != null)
            {
                callback(new CancelledResult());
            }
        }

        static void RefuseLogin(FacebookDelegate<ILoginResult> callback)
        {
            Debug.Log("Facebook login refused");
            if (callback != null)
            {
                callback(new CancelledResult { Error = "Login refused" });
            }
        }
    }
}
