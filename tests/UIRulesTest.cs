/*
 * Checks how UIManager swaps menus and queues popups over time. PushIn waits for the current menu
 * to move out before switching. PopIn either replaces the current popup or, when queued, waits
 * behind it. An unknown id leaves the manager ready for the next call.
 */
using UnityEngine;
using Xunit;

public class UIRulesTest : GameTest
{
    [Fact]
    public void PushInWhileAMenuIsUpSwapsOnlyAfterTheMoveOut()
    {
        UIManager.Instance.PushIn("MENU_MAINSCREEN");

        // Right after the call the old menu is still active and shown; the swap comes only after
        // the move-out.
        Assert.Equal("MENU_PLAYSCREEN", ActiveMenu);
        Assert.True(Shown<Menu_PlayScreen>());
        Assert.False(Shown<Menu_MainScreen>());

        Run("wait 1");
        Assert.Equal("MENU_MAINSCREEN", ActiveMenu);
        Assert.False(Shown<Menu_PlayScreen>());
    }

    [Fact]
    public void QueuedPopupWaitsUntilTheCurrentOneHasPoppedOut()
    {
        UIManager.Instance.PopIn("POPUP_OPTIONS");
        Run("wait 1");
        // Passing true queues the credits behind the open options popup.
        UIManager.Instance.PopIn("POPUP_CREDITS", true);
        Run("wait 1");
        Assert.True(Shown<Popup_Options>());
        Assert.False(Shown<Popup_MessagePopup>());

        Run("call Popup_Options.OnClickClose", "wait 1");
        Assert.False(Shown<Popup_Options>());
        Assert.True(Shown<Popup_MessagePopup>());

        Run("call Popup_MessagePopup.OnClickClose", "wait 1");
        // Closing the last queued popup leaves none active.
        Assert.False(UIManager.Instance.IsAnyPopupActive());
    }

    [Fact]
    public void UnqueuedPopupReplacesTheCurrentOne()
    {
        UIManager.Instance.PopIn("POPUP_OPTIONS");
        Run("wait 1");
        // Without the queue flag, the new popup takes the place of the open one.
        UIManager.Instance.PopIn("POPUP_CREDITS");
        Run("wait 1");

        Assert.False(Shown<Popup_Options>());
        Assert.True(Shown<Popup_MessagePopup>());
    }

    [Fact]
    public void UnknownPopupIdDoesNothing()
    {
        UIManager.Instance.PopIn("POPUP_NOTINTHESCENE");
        Run("wait 1");

        Assert.False(UIManager.Instance.IsAnyPopupActive());
        Assert.Equal("MENU_PLAYSCREEN", ActiveMenu);

        // Nothing was left half-open: the next popup still comes in at once.
        UIManager.Instance.PopIn("POPUP_OPTIONS");
        Run("wait 1");
        Assert.True(Shown<Popup_Options>());
    }
}
