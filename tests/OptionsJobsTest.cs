/*
 * Drives the options popup from the play screen through scripted calls. It checks that each toggle
 * reaches both the saved game flags and the audio library's mute state. It also checks that
 * choosing a language relabels the screen and survives a restart.
 */
using DarkTonic.MasterAudio;
using Xunit;

public class OptionsJobsTest : JobTest
{
    [Fact]
    public void TheOptionsSwitchSoundMusicAndEnergySavingAndShowTheCredits()
    {
        // The options button shows from the second session on; sound and music were turned off before.
        Reopen("playerSettings=audioMuted", true, "playerSettings=musicMuted", true);
        // The saved mute flags were applied at launch, so the later unmuted assertions prove the
        // clicks toggled them rather than that they were never set.
        Assert.True(MasterAudio.MixerMuted && MasterAudio.PlaylistsMuted);
        Run("call Menu_PlayScreen.OnClickOptions", "wait 1");

        Run("call Popup_Options.OnClickAudio", "call Popup_Options.OnClickMusic", "call Popup_Options.OnClickConserve",
            "call Popup_Options.OnClickCredits", "wait 1");

        Assert.False(GameManager.Instance.audioMuted || GameManager.Instance.musicMuted || MasterAudio.MixerMuted || MasterAudio.PlaylistsMuted);
        Assert.True(GameManager.Instance.conserveEnergy && GameManager.Instance.disableBloom);
        // The bloom component itself is switched off, not only the game flag.
        Assert.True(UnityEngine.Object.FindObjectOfType<BloomOptimized>().bloomDisabled);
        Assert.Equal("POPUP_CREDITS", UnityEngine.Object.FindObjectOfType<Popup_MessagePopup>().popupID);
    }

    [Fact]
    public void ChoosingChineseSwitchesTheTextsOnScreenAndAtTheNextLaunch()
    {
        Reopen();
        Run("call Menu_PlayScreen.OnClickOptions", "wait 1", "call Popup_Options.OnClickLanguage", "wait 1");

        Run("call Popup_Language.OnClickLanguage 中文", "wait 1");

        Assert.Contains("MENU_PLAYSCREEN/Title: 点击跳跃", Host.Show());

        // Restart drops in-memory state, so the same title afterwards shows the language choice
        // was saved.
        Restart();
        Assert.Contains("MENU_PLAYSCREEN/Title: 点击跳跃", Host.Show());
    }
}
