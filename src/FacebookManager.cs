/*
 * Connects the game to Facebook and builds a score board from the player's highscore and the fake
 * friends held in fakeFriends. Initialize tags the fake friends and loads their pictures. Startup
 * initializes the SDK and fetches data only if a session already exists. A successful Login stores
 * the user id, pays a one-time coin reward, raises onLoggedIn and then calls GetData, which sets
 * the fetched flag and raises onDataFetched. Invites and shares go out as app requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook.Unity;



public class FacebookManager : Manager
{

    public static FacebookManager Instance { get; private set; }

    [Serializable]
    public class ScoreEntry
    {
        public string id;
        public string name;
        public int score;
        public bool isPlayer;
        public bool isFakeFriend;
        public bool isInvite;
    }

    // Names are language keys and the pictures' names under Resources/FakeFriends
    public List<ScoreEntry> fakeFriends;

    /// <summary>
    /// Raised by OnLogin after a successful login, before GetData runs.
    /// </summary>
    public Action onLoggedIn;
    /// <summary>
    /// Raised by GetData each time it runs while logged in.
    /// </summary>
    public Action onDataFetched;
    public Action<string> profilePictureLoaded;

    public List<ScoreEntry> beatenFriends = new List<ScoreEntry>();
    /// <summary>
    /// Keyed by entry id. Initialize fills it for the fake friends, whose id is their name.
    /// </summary>
    public Dictionary<string, Texture> friendImages = new Dictionary<string, Texture>();

    /// <summary>
    /// Serves as the player's id until a login replaces it with the Facebook user id. LogOut puts
    /// it back.
    /// </summary>
    private const string localPlayerId = "PLAYER";
    private string playerId = localPlayerId;

    /// <summary>
    /// Set only by GetData while logged in, and cleared by LogOut.
    /// </summary>
    private bool dataFetched;

    public override void Initialize()
    {
        Instance = this;

        for (int i = 0; i < fakeFriends.Count; i++)
        {
            fakeFriends[i].id = fakeFriends[i].name;
            fakeFriends[i].isFakeFriend = true;
            // A missing picture, or one that is not a Texture, is stored as null under that id.
            friendImages[fakeFriends[i].id] = Resources.Load("FakeFriends/" + fakeFriends[i].name) as Texture;
        }
    }

    public override void Startup()
    {
        // OnInitComplete runs once initialization is done. It fetches data only when a session
        // already exists and never starts a login.
        FB.Init(OnInitComplete);
    }

    private void OnInitComplete()
    {
        if (FB.IsLoggedIn)
        {
            GetData();
        }
    }

    public bool IsLoggedIn()
    {
        return FB.IsInitialized && FB.IsLoggedIn;
    }

    public void Login()
    {
        // Login passes itself as the init callback, so the SDK is initialized first and the login
        // then starts.
        if (!FB.IsInitialized)
        {
            FB.Init(Login);
            return;
        }
        FB.LogInWithReadPermissions(new List<string>() { "public_profile", "user_friends" }, OnLogin);
    }

    private void OnLogin(ILoginResult result)
    {
        // A missing session, a cancel or an error each stop here, before the id, reward and
        // callbacks.
        if (!FB.IsLoggedIn || result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("Facebook login failed: " + result.Error);
            return;
        }

        playerId = result.AccessToken.UserId;

        // The reward is paid for the first login only
        if (!MonetizationManager.Instance.HasLoggedInToFacebook())
        {
            // The coins go to GameManager first. MonetizationManager then records the login, so
            // later logins skip this block.
            GameManager.Instance.ChangeCoins(MonetizationManager.Instance.facebookLoginReward);
            MonetizationManager.Instance.LoggedInToFacebook();
        }

        if (onLoggedIn != null)
        {
            onLoggedIn();
        }
        GetData();
    }

    public void LogOut()
    {
        // Ends the SDK session, then returns the id and the fetched flag to their state before any
        // login.
        FB.LogOut();
        playerId = localPlayerId;
        dataFetched = false;
    }

    public void PromptForPublish()
    {
        FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" }, OnPublishPermission);
    }

    private void OnPublishPermission(ILoginResult result)
    {
        // Only a refusal is logged. A granted permission needs no further step here.
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("Facebook publish permission refused: " + result.Error);
        }
    }

    /// <summary>
    /// The board is built from what is held here, so the data is ready at once.
    /// </summary>
    public void GetData()
    {
        // Without an initialized SDK and a live session, neither the flag nor onDataFetched
        // changes.
        if (!IsLoggedIn())
        {
            return;
        }
        dataFetched = true;
        if (onDataFetched != null)
        {
            onDataFetched();
        }
    }

    public bool DataFetched()
    {
        return dataFetched;
    }

    /// <summary>
    /// The board by score, highest first. Friends' scores come only with a login; the fake friends
    /// fill it until then.
    /// </summary>
    public List<ScoreEntry> GetScoreEntries(bool includePlayer, bool includeFakeFriends)
    {
        List<ScoreEntry> entries = new List<ScoreEntry>();
        if (includeFakeFriends)
        {
            // The fake friend objects are added by reference, so changing a returned entry also
            // changes fakeFriends.
            entries.AddRange(fakeFriends);
        }
        // Example: fake friends at 50 and 30 with a highscore of 30 come out as 50, the fake 30,
        // then the player. A new player entry is built on each call.
        if (includePlayer)
        {
            ScoreEntry player = new ScoreEntry();
            player.id = playerId;
            player.name = string.Empty;
            player.score = GameManager.Instance.GetHighscore();
            player.isPlayer = true;
            entries.Add(player);
        }

        // Stable, so the player stays below a friend with the same score
        return entries.OrderByDescending(entry => entry.score).ToList();
    }

    public bool IsPlayerId(string id)
    {
        return id == playerId;
    }

    public bool HasRealFriendScores()
    {
        // With both flags false nothing is added, so this always gives false.
        return GetScoreEntries(false, false).Count > 0;
    }

    public ScoreEntry GetRandomFriendScore()
    {
        // Draws only from the fake friends. Integer Random.Range excludes the upper bound, so the
        // index runs from 0 to Count minus 1.
        List<ScoreEntry> friends = GetScoreEntries(false, true);
        if (friends.Count == 0)
        {
            return null;
        }
        return friends[UnityEngine.Random.Range(0, friends.Count)];
    }

    public void InviteFriends()
    {
        // Sends with no preset recipients and the localized title. OnInvited reports a success to
        // MonetizationManager.
        FB.AppRequest(Language.Get("POPUP_INVITEFRIENDS_MESSAGEBODY"), null, null, null, null, "", Language.Get("POPUP_INVITEFRIENDS_MESSAGETITLE"), OnInvited);
    }

    public void InviteFriends(List<string> ids)
    {
        // Same as above, but addressed to the given ids.
        FB.AppRequest(Language.Get("POPUP_INVITEFRIENDS_MESSAGEBODY"), ids, null, null, null, "", Language.Get("POPUP_INVITEFRIENDS_MESSAGETITLE"), OnInvited);
    }

    public void ShareToFriends(List<string> ids, FacebookDelegate<IAppRequestResult> callback)
    {
        // Example: a highscore of 1200 replaces each <HIGHSCORE> in the localized text with 1200.
        // The result goes to the caller's callback, not to OnInvited.
        string message = Language.Get("SHARE_HIGHSCORE").Replace("<HIGHSCORE>", GameManager.Instance.GetHighscore().ToString());
        FB.AppRequest(message, ids, null, null, null, "", "", callback);
    }

    private void OnInvited(IAppRequestResult result)
    {
        // Only a request that was neither cancelled nor failed counts as an invite.
        if (!result.Cancelled && string.IsNullOrEmpty(result.Error))
        {
            MonetizationManager.Instance.InvitedFriends();
        }
    }
}
