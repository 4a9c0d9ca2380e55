/*
 * Coordinates one active menu and one active popup found in the scene, running their per-frame
 * updates and controlling UI input around transitions. Initialize collects every Menu and Popup,
 * deactivates them and calls their Initialize. PushIn and PopIn start a transition, and the Menu
 * or Popup reports back through MenuHasMovedIn, PopupHasPopedIn, MenuHasMovedOut or
 * PopupHasPopedOut. Those callbacks update activeMenu or activePopup and chain to a pending
 * newMenu, newPopup or queued popup. The EventSystem and input module stay off during transitions
 * and while nothing is shown.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

public class UIManager : Manager {

    public static UIManager Instance { get; private set; }

    private menuObject[] menus;
    private popupObject[] popups;

    /// <summary>
    /// One record reused for its whole lifetime: its fields are overwritten, and a null menu means
    /// no menu is active.
    /// </summary>
    private menuObject activeMenu = new menuObject();
    private popupObject activePopup = new popupObject();

    /// <summary>
    /// The popupActive getter recomputes this from activePopup.popup, so a value written through
    /// the setter lasts only until the next read.
    /// </summary>
    private bool m_popupActive;


    public float scaleFactor
    {
        get
        {
            // Inversely proportional to the canvas's x scale: doubling localScale.x halves the
            // result.
            return 0.004882813f / uiCanvas.transform.localScale.x;
        }
    }

    /// <summary>
    /// Reports whether activePopup currently holds a popup, whatever was last assigned through the
    /// setter.
    /// </summary>
    public bool popupActive
    {
        get
        {
            if (activePopup.popup != null)
            {
                m_popupActive = true;
            }
            else
            {
                m_popupActive = false;
            }
            return m_popupActive;
        }
        set
        {
            m_popupActive = value;
        }
    }

    public Animator popupFade;
    public Canvas uiCanvas;
    public UnityEngine.EventSystems.StandaloneInputModule inputModule;
    public UnityEngine.EventSystems.EventSystem eventSystem;

    private bool menuInTransition = false;
    private bool popupInTransition = false;

    /// <summary>
    /// IDs to show once the current popup or menu has finished leaving; an empty string means
    /// nothing is pending.
    /// </summary>
    private string newPopup = "";
    private string newMenu = "";

    private float blockSafeTimer;

    /// <summary>
    /// First-in, first-out list of popups requested with queue set while another popup was showing.
    /// </summary>
    private List<string> popupQueue = new List<string>();

    [Serializable]
    public class menuObject
    {
        public string menuID;
        public GameObject root;
        public Menu menu;
    }

    [Serializable]
    public class popupObject
    {
        public string popupID;
        public GameObject root;
        public Popup popup;
    }

    public override void Initialize()
    {
        Instance = this;
        Menu[] foundMenus = FindObjectsOfType<Menu>();
        Popup[] foundPopups = FindObjectsOfType<Popup>();
        menus = new menuObject[foundMenus.Length];
        popups = new popupObject[foundPopups.Length];
        for (int i = 0; i < foundMenus.Length; i++)
        {
            menuObject menuEntry = new menuObject();
            menuEntry.menu = foundMenus[i];
            menuEntry.root = menuEntry.menu.gameObject;
            menuEntry.menuID = menuEntry.menu.menuID;
            // Each menu and popup is hidden before its own Initialize runs, so all of them start
            // inactive.
            menuEntry.root.SetActive(false);
            menuEntry.menu.Initialize();
            menus[i] = menuEntry;
        }
        for (int i = 0; i < foundPopups.Length; i++)
        {
            popupObject popupEntry = new popupObject();
            popupEntry.popup = foundPopups[i];
            popupEntry.root = popupEntry.popup.gameObject;
            popupEntry.popupID = popupEntry.popup.popupID;
            popupEntry.root.SetActive(false);
            popupEntry.popup.Initialize();
            popups[i] = popupEntry;
        }
    }

    public override void Tick()
    {
        bool active = IsAnyMenuActive() || IsAnyPopupActive();
        bool inTransition = menuInTransition || popupInTransition;
        if (active || inTransition)
        {
            for (int i = 0; i < menus.Length; i++)
            {
                if (menus[i].root.activeSelf)
                {
                    menus[i].menu.Tick();
                }
            }
            for (int i = 0; i < popups.Length; i++)
            {
                if (popups[i].root.activeSelf)
                {
                    popups[i].popup.Tick();
                }
            }
        }
        // Input is on only when something is shown and no transition is running; for example, a
        // popup popping in disables input until PopupHasPopedIn clears the flag.
        if (inTransition || !active)
        {
            inputModule.enabled = false;
            eventSystem.enabled = false;
        }
        else
        {
            inputModule.enabled = true;
            eventSystem.enabled = true;
        }
    }

    public override void LateTick()
    {
        bool active = IsAnyMenuActive() || IsAnyPopupActive();
        bool inTransition = menuInTransition || popupInTransition;
        if (active || inTransition)
        {
            for (int i = 0; i < menus.Length; i++)
            {
                if (menus[i].root.activeSelf)
                {
                    menus[i].menu.LateTick();
                }
            }
            for (int i = 0; i < popups.Length; i++)
            {
                if (popups[i].root.activeSelf)
                {
                    popups[i].popup.LateTick();
                }
            }
        }
    }

    public void PushIn(string menuID)
    {
        // A repeated request for the menu already shown is ignored unless a transition is running.
        if(menuID == activeMenu.menuID && !menuInTransition)
        {
            return;
        }
        // With no active menu, every entry with this ID is activated; activeMenu itself is set
        // only when the menu calls MenuHasMovedIn.
        if (activeMenu.menu == null)
        {
            for (int i = 0; i < menus.Length; i++)
            {
                if (menuID == menus[i].menuID)
                {
                    menuInTransition = true;
                    menus[i].root.SetActive(true);
                    menus[i].menu.Setup();
                    menus[i].menu.PushIn();
                }
            }
        }
        else
        {
            // To replace a menu, the current one is pushed out and the new ID is stored;
            // MenuHasMovedOut then calls PushIn with it.
            PushOut();
            newMenu = menuID;
        }
    }

    public void PushOut()
    {
        if (activeMenu.menu != null)
        {
            menuInTransition = true;
            activeMenu.menu.PushOut();
        }
    }

    /// <summary>
    /// Skips the out animation by calling MenuHasMovedOut directly, which clears the transition
    /// flag and brings in any pending newMenu.
    /// </summary>
    public void PushOutInstant()
    {
        if (activeMenu.menu != null)
        {
            menuInTransition = true;
            MenuHasMovedOut(activeMenu.menu);
        }
    }

    public bool IsAnyPopupActive()
    {
        if (activePopup.popup != null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool IsAnyMenuActive()
    {
        if (activeMenu.menu != null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool IsAnyMenuInTransition()
    {
        if(menuInTransition)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public menuObject GetActiveMenu()
    {
        return activeMenu;
    }

    /// <summary>
    /// Unlike menus, activePopup is set as soon as the pop-in starts. When no popup is shown and no
    /// popup has this ID, nothing happens.
    /// </summary>
    public void PopIn(string popupID, bool queue = false)
    {
        if(!popupActive)
        {
            for (int i = 0; i < popups.Length; i++)
            {
                if (popupID == popups[i].popupID)
                {
                    popupInTransition = true;
                    activePopup.popup = popups[i].popup;
                    activePopup.root = popups[i].popup.gameObject;
                    activePopup.popupID = popups[i].popup.popupID;
                    popups[i].root.SetActive(true);
                    popups[i].popup.Setup();
                    popups[i].popup.PopIn();
                    popupActive = true;
                    // The shared background fade is on only for popups that ask for it.
                    if(popups[i].popup.fadeBackground)
                    {
                        popupFade.SetBool("active", true);
                    }
                    else
                    {
                        popupFade.SetBool("active", false);
                    }
                    return;
                }
            }
        }
        else if(queue)
        {
            // The popup is shown after the current one leaves, unless a pending newPopup is served
            // first.
            popupQueue.Add(popupID);
        }
        else
        {
            // The current popup is told to pop out, and the new one is shown from
            // PopupHasPopedOut; a newPopup that was already pending is overwritten.
            popupInTransition = true;
            activePopup.popup.PopOut();
            newPopup = popupID;
        }
    }

    public void MenuHasMovedIn(Menu menu)
    {
        menuInTransition = false;
        activeMenu.menu = menu;
        activeMenu.root = menu.gameObject;
        activeMenu.menuID = menu.menuID;
        newMenu = "";
    }

    public void PopupHasPopedIn(Popup popup)
    {
        popupInTransition = false;
        newPopup = "";
        popupActive = true;
    }

    /// <summary>
    /// Only the active menu is accepted; any other menu is logged and nothing is chained. newMenu
    /// is cleared later, in MenuHasMovedIn.
    /// </summary>
    public void MenuHasMovedOut(Menu menu)
    {
        if (activeMenu.menu == menu)
        {
            activeMenu.menuID = "";
            activeMenu.menu = null;
            activeMenu.root.SetActive(false);
            activeMenu.root = null;
            menuInTransition = false;
        }
        else
        {
            Debug.Log("Something went wrong in UIManager: MenuHasMovedOut. Menu: " + menu.name);
            return;
        }
        if (!string.IsNullOrEmpty(newMenu))
        {
            PushIn(newMenu);
        }
    }

    /// <summary>
    /// After the active popup leaves, a pending newPopup comes first, then the head of popupQueue,
    /// and only when neither exists is the fade turned off.
    /// </summary>
    public void PopupHasPopedOut(Popup popup)
    {
        if (activePopup.popup == popup)
        {
            activePopup.popupID = "";
            activePopup.popup = null;
            activePopup.root.SetActive(false);
            activePopup.root = null;
            popupInTransition = false;
        }
        else
        {
            Debug.Log("Something went wrong in UIManager: PopupHasPopedOut. Popup: " + popup.name);
            return;
        }
        if (!string.IsNullOrEmpty(newPopup))
        {
            PopIn(newPopup, false);
        }
        else if (popupQueue.Count > 0)
        {
            string nextPopup = popupQueue[0];
            popupQueue.RemoveAt(0);
            PopIn(nextPopup, false);
        }
        else
        {
            popupActive = false;
            popupFade.SetBool("active", false);
        }
    }
}
