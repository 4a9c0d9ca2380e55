using Xunit;

public class OptionsJobsTest : JobTest
{
    [Fact]
    public void TheOptionsSwitchSoundMusicAndEnergySavingAndShowTheCredits()
    {
        // The options button shows from the second session on.
        Reopen();
        Run("call Menu_PlayScreen.OnClickOptions", "wait 1");

        Run("call Popup_Options.OnClickAudio", "call Popup_Options.OnClickMusic", "call Popup_Options.OnClickConserve",
            "call Popup_Options.OnClickCredits", "wait 1");

        Assert.True(GameManager.Instance.audioMuted && GameManager.Instance.musicMuted);
        Assert.True(GameManager.Instance.conserveEnergy && GameManager.Instance.disableBloom);
        Assert.Equal("POPUP_CREDITS", UnityEngine.Object.FindObjectOfType<Popup_MessagePopup>().popupID);
    }

    [Fact]
    public void ChoosingChineseSwitchesTheTextsOnScreen()
    {
        Reopen();
        Run("call Menu_PlayScreen.OnClickOptions", "wait 1", "call Popup_Options.OnClickLanguage", "wait 1");

        Run("call Popup_Language.OnClickLanguage 中文", "wait 1");

        Assert.Equal(LanguageCode.ZH, Language.CurrentLanguage());
        Assert.Contains("MENU_PLAYSCREEN/Title: 点击跳跃", Host.Show());
    }
}
