// Stand-in for the analytics service: prints each event with its values. Made on first use; no scene
// object needed.
using UnityEngine;

public class AnalyticsManager
{
    public static AnalyticsManager Instance { get; } = new AnalyticsManager();

    void Send(string eventName, string values = "")
    {
        Debug.Log("Analytics: " + eventName + (values.Length > 0 ? " " + values : ""));
    }

    public void PlayStarted() { Send("PlayStarted"); }

    public void PlayEnded(int highscore, int score) { Send("PlayEnded", "highscore=" + highscore + " score=" + score); }

    public void Revived(int cost) { Send("Revived", "cost=" + cost); }

    public void AndroidPurchaseComplete(InAppManager.Product product) { Send("PurchaseComplete", "product=" + product.universalId + " price=" + product.price); }

    public void BoughtCharacter(string characterId, bool afterTrial) { Send("BoughtCharacter", "character=" + characterId + " afterTrial=" + afterTrial); }

    public void BoughtSecretInfo(GameManager.Character character, string currency) { Send("BoughtSecretInfo", "character=" + character.id + " currency=" + currency); }

    public void BoughtSpecialOffer() { Send("BoughtSpecialOffer"); }

    public void BoughtEgg(MonetizationManager.EggType eggType) { Send("BoughtEgg", "egg=" + eggType); }

    public void SkippedHatchTime(MonetizationManager.EggType eggType) { Send("SkippedHatchTime", "egg=" + eggType); }

    public void DoubledDailyGift() { Send("DoubledDailyGift"); }

    public void WatchedFreeCoinsVideo() { Send("WatchedFreeCoinsVideo"); }

    public void LoggedInWithFacebook() { Send("LoggedInWithFacebook"); }

    public void SharedHighscore() { Send("SharedHighscore"); }

    public void SharedMissionComplete() { Send("SharedMissionComplete"); }

    public void SharedBeatFriend() { Send("SharedBeatFriend"); }

    public void SharedCharacter(string characterId) { Send("SharedCharacter", "character=" + characterId); }

    public void SharedGif() { Send("SharedGif"); }
}
