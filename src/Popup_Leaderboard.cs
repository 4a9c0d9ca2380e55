/*
 * Shows a friends leaderboard sourced from the Facebook manager, plus buttons to log in, invite
 * friends or open the native leaderboard. When logged in, Setup requests fresh data and shows a
 * loading animation; the onDataFetched event then rebuilds the list through RefreshScores. When
 * logged out, the list is built at once from whatever entries the manager already returns. After a
 * rebuild, Tick scrolls the grid to the player's entry for several frames, and picture-loaded
 * events patch profile images into entries that are already shown. Entries are destroyed whenever
 * the list is rebuilt or the popup is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Popup_Leaderboard : Popup
{
    public GameObject inviteButton = null;
    public GameObject loginButton = null;
    /// <summary>
    /// A separator placed between regular entries and invite entries; ClearLeaderboard parks it
    /// under the popup and hides it.
    /// </summary>
    public GameObject spacing = null;

    public Animator loadingAnimator = null;
    public ScrollRect scroller = null;
    public Popup_Leaderboard_Entry entryTemplate = null;
    public Popup_Leaderboard_Entry inviteTemplate = null;
    public RectTransform grid = null;
    public Image nativeLeaderboardIcon = null;
    public Transform androidBadgeRoot = null;

    private List<Popup_Leaderboard_Entry> entries = new List<Popup_Leaderboard_Entry>();
    /// <summary>
    /// Number of remaining Tick calls that still snap the scroll view to the player's entry.
    /// </summary>
    private int skipToPlayer = 0;

    public override void Initialize()
    {
        base.Initialize();
        nativeLeaderboardIcon.sprite = Resources.Load("UI/Leaderboard_GPG", typeof(Sprite)) as Sprite;
        GameObject androidBadge = Instantiate(Resources.Load("UI/AndroidBadge", typeof(GameObject))) as GameObject;
        androidBadge.transform.SetParent(androidBadgeRoot);
        androidBadge.transform.localScale = Vector3.one;
        androidBadge.transform.localPosition = Vector3.zero;
    }

    private void Start()
    {
        entryTemplate.gameObject.SetActive(false);
        inviteTemplate.gameObject.SetActive(false);
        // Subscribed once in Start; the handlers check whether the popup is active before they
        // change anything.
        FacebookManager.Instance.onLoggedIn += OnLoggedIn;
        FacebookManager.Instance.onDataFetched += OnNewDataFetched;
        FacebookManager.Instance.profilePictureLoaded += PictureWasLoaded;
    }

    public override void Setup()
    {
        base.Setup();
        if (FacebookManager.Instance.IsLoggedIn())
        {
            FacebookManager.Instance.GetData();
            loadingAnimator.SetBool("Loading", true);
        }
        else
        {
            RefreshScores();
        }
        // Invite and login buttons are mutually exclusive and follow the login state at the time
        // Setup runs; OnLoggedIn updates them later.
        inviteButton.SetActive(FacebookManager.Instance.IsLoggedIn());
        loginButton.SetActive(!FacebookManager.Instance.IsLoggedIn());
    }

    public override void Tick()
    {
        base.Tick();

        // RefreshScores sets this to 10, so the snap repeats over ten ticks; one snap alone would
        // be stale if entry positions change after the frame the list was built.
        if(skipToPlayer > 0)
        {
            skipToPlayer -= 1;
            for (int i = 0; i < entries.Count; i++)
            {
                if(entries[i].isPlayer)
                {
                    scroller.StopMovement();
                    Vector3 newGridPos = grid.transform.position;
                    // Shifts the grid so the player's entry lands at world y 0: with the grid at y
                    // 5 and the entry at y 3, the grid moves to y 2 and the entry, moving with it,
                    // ends at y 0.
                    newGridPos.y = grid.transform.position.y - entries[i].transform.position.y;
                    grid.transform.position = newGridPos;
                    break;
                }
            }
        }

        // A second way to stop the loading animation, for when data is already marked fetched
        // without RefreshScores clearing it.
        if (loadingAnimator.isInitialized)
        {
            if(FacebookManager.Instance.DataFetched())
            {
                if(loadingAnimator.GetBool("Loading"))
                {
                    loadingAnimator.SetBool("Loading", false);
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickClose();
        }
    }

    public void OnClickClose()
    {
        PopOut();
    }

    public void OnClickInviteFriends()
    {
        FacebookManager.Instance.InviteFriends();
    }

    public void OnClickNativeLeaderboard()
    {
        GameServiceManager.Instance.ShowLeaderboard();
    }

    public void OnClickInviteFriend(Popup_Leaderboard_Entry playerEntry)
    {
        // If the entry is not in the list, an empty list is passed to InviteFriends.
        List<string> usersToInvite = new List<string>(1);
        for (int i = 0; i < entries.Count; i++)
        {
            if(playerEntry == entries[i])
            {
                usersToInvite.Add(entries[i].playerId);
                break;
            }
        }
        FacebookManager.Instance.InviteFriends(usersToInvite);
    }

    public void OnClickLogin()
    {
        FacebookManager.Instance.Login();
    }

    public void OnClickMessageFriend(Popup_Leaderboard_Entry playerEntry)
    {
        // No break, so every matching entry opens a share to its own player id.
        for (int i = 0; i < entries.Count; i++)
        {
            if (playerEntry == entries[i])
            {
                List<string> usersToMessage = new List<string>();
                usersToMessage.Add(entries[i].playerId);
                FacebookManager.Instance.ShareToFriends(usersToMessage, null);
            }
        }
    }

    private void RefreshScores()
    {
        // Data events that arrive while the popup is hidden are ignored; Setup triggers a fresh
        // load on the next showing.
        if (gameObject.activeSelf)
        {
            ClearLeaderboard(true);
            List<FacebookManager.ScoreEntry> scores = FacebookManager.Instance.GetScoreEntries(true, true);

            for (int i = 0; i < scores.Count; i++)
            {
                Popup_Leaderboard_Entry newEntry = null;
                // Fake friends load their picture from Resources by name and show a localized
                // name.
                if (scores[i].isFakeFriend)
                {
                    newEntry = InstantiateEntry();
                    Texture image = Resources.Load("FakeFriends/" + scores[i].name) as Texture;
                    newEntry.Setup(i + 1, Language.Get(scores[i].name), scores[i].score, scores[i].id, image, false, false, true);
                }
                else if(scores[i].isInvite)
                {
                    // On the first invite score the separator is appended under the entry
                    // container, becoming its last child, and i is stepped back so the same score
                    // is read again. On that second pass the separator is active, so an invite
                    // entry is created after it. For scores [A, B, invite C], the order becomes A,
                    // B, separator, C.
                    if (!spacing.activeSelf)
                    {
                        spacing.transform.SetParent(entryTemplate.transform.parent);
                        spacing.SetActive(true);
                        i -= 1;
                    }
                    else
                    {
                        newEntry = InstantiateInviteEntry();
                        Texture image = null;
                        if (!string.IsNullOrEmpty(scores[i].id))
                        {
                            FacebookManager.Instance.friendImages.TryGetValue(scores[i].id, out image);
                        }

                       
                        // Friend pictures come from the manager's cache and may still be null;
                        // PictureWasLoaded fills them in later, and Setup falls back to a default
                        // picture meanwhile.
                        newEntry.Setup(i + 1, scores[i].name, scores[i].score, scores[i].id, image, false, true, false);
                    }
                }
                else if(scores[i].isPlayer)
                {
                    newEntry = InstantiateEntry();
                    Texture image = null;
                    if (!string.IsNullOrEmpty(scores[i].id))
                    {
                        FacebookManager.Instance.friendImages.TryGetValue(scores[i].id, out image);
                    }
                    newEntry.Setup(i + 1, scores[i].name, scores[i].score, scores[i].id, image, true, false, false);
                }
                else
                {
                    newEntry = InstantiateEntry();
                    Texture image = null;
                    if (!string.IsNullOrEmpty(scores[i].id))
                    {
                        FacebookManager.Instance.friendImages.TryGetValue(scores[i].id, out image);
                    }
                    newEntry.Setup(i + 1, scores[i].name, scores[i].score, scores[i].id, image, false, false, false);
                }

                // Null only on the pass that places the separator, so the separator is never added
                // to entries.
                if (newEntry != null)
                {
                    entries.Add(newEntry);
                }
            }
            skipToPlayer = 10;

            // Rebuilding always ends the loading animation, including the logged-out path where
            // Setup never started it.
            loadingAnimator.SetBool("Loading", false);
        }     
    }

    private void PictureWasLoaded(string userId)
    {
        // When the loaded picture is the player's own, the entry flagged isPlayer also matches,
        // whatever id it holds.
        bool isPlayer = FacebookManager.Instance.IsPlayerId(userId);
        for (int i = 0; i < entries.Count; i++)
        {
            if (entries[i].playerId == userId || (isPlayer && entries[i].isPlayer))
            {
                Texture image = null;
                if (!string.IsNullOrEmpty(userId))
                {
                    FacebookManager.Instance.friendImages.TryGetValue(userId, out image);
                }
                if (image)
                {
                    entries[i].profileImage.texture = image;
                }
                // Only the first matching entry is updated.
                break;
            }
        }
    }

    private Popup_Leaderboard_Entry InstantiateEntry()
    {
        Popup_Leaderboard_Entry newEntry = Instantiate(entryTemplate);
        newEntry.transform.SetParent(entryTemplate.transform.parent);
        newEntry.transform.localScale = Vector3.one;
        newEntry.gameObject.SetActive(true);
        return newEntry;
    }

    private Popup_Leaderboard_Entry InstantiateInviteEntry()
    {
        Popup_Leaderboard_Entry newEntry = Instantiate(inviteTemplate);
        newEntry.transform.SetParent(inviteTemplate.transform.parent);
        newEntry.transform.localScale = Vector3.one;
        newEntry.gameObject.SetActive(true);
        return newEntry;
    }

    private void OnLoggedIn()
    {
        if (gameObject.activeSelf)
        {
            inviteButton.SetActive(FacebookManager.Instance.IsLoggedIn());
            loginButton.SetActive(!FacebookManager.Instance.IsLoggedIn());
            // Shows loading until the data fetch after login rebuilds the list through
            // OnNewDataFetched.
            loadingAnimator.SetBool("Loading", true);
        }
    }

    private void OnNewDataFetched()
    {
        RefreshScores();
    }

    private void OnDisable()
    {
        // Entries are destroyed when the popup is hidden, but the separator keeps its place until
        // the next rebuild.
        ClearLeaderboard(false);
    }

    private void ClearLeaderboard(bool resetSpacing)
    {
        if(resetSpacing)
        {
            // Reparenting the separator to the popup takes it out of the entry container, so the
            // next rebuild can append it again in the right place.
            spacing.transform.SetParent(transform);
            spacing.SetActive(false);
        }
        
        for (int i = 0; i < entries.Count; i++)
        {
            // Unity's null check skips entries whose objects are already destroyed.
            if (entries[i])
            {
                Destroy(entries[i].gameObject);
            }
        }
        entries.Clear();
    }
}
