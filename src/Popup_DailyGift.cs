using UnityEngine;
using TMPro;

/// <summary>
/// Daily gift for the current streak day: that day's coins, or the daily reward character when
/// one is set for the day and still locked.
/// </summary>
public class Popup_DailyGift : Popup
{
    public TextMeshProUGUI dayLabel;
    public TextMeshProUGUI rewardLabel;

    private int giftedCoins;
    private GameManager.Character giftedCharacter;

    public override void Setup()
    {
        base.Setup();

        int day = MonetizationManager.Instance.GetDaysInRowReturned();

        giftedCharacter = null;
        for (int i = 0; i < MonetizationManager.Instance.dailyRewardCharacters.Count; ++i)
        {
            if (MonetizationManager.Instance.dailyRewardCharacters[i].day == day)
            {
                giftedCharacter = GameManager.Instance.GetCharacter(MonetizationManager.Instance.dailyRewardCharacters[i].characterId);
                break;
            }
        }

        if (giftedCharacter != null && giftedCharacter.isUnlocked)
        {
            giftedCharacter = null;
        }

        // Day 1 pays the first entry; a streak longer than the list keeps paying the last one.
        giftedCoins = MonetizationManager.Instance.dailyGiftCoins[Mathf.Clamp(day - 1, 0, MonetizationManager.Instance.dailyGiftCoins.Count - 1)];

        dayLabel.text = Language.Get("POPUP_DAILYGIFT_DAY").Replace("<DAYS>", day.ToString());
        if (giftedCharacter != null)
        {
            rewardLabel.text = Language.Get(giftedCharacter.id);
        }
        else
        {
            rewardLabel.text = Language.Get("MENU_FREEGIFT_YOUGOT").Replace("<AMOUNT>", Mathf.RoundToInt(giftedCoins * MonetizationManager.Instance.coinMultiplier).ToString());
        }
    }

    public override void Tick()
    {
        base.Tick();
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickCollect();
        }
    }

    public void OnClickCollect()
    {
        if (giftedCharacter != null)
        {
            GameManager.Instance.UnlockSpecialCharacter(giftedCharacter.id);
        }
        else
        {
            GameManager.Instance.ChangeCoins(giftedCoins, true, Vector2.zero, 800f, true);
        }

        MonetizationManager.Instance.DailyGiftRecieved();
        CloudManager.Instance.SaveToDisk();

        // Both callers pushed their menu out before opening this popup.
        PopOut();
        UIManager.Instance.PushIn("MENU_MAINSCREEN");
    }
}
