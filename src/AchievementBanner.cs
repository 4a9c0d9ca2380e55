/*
 * Queues completed achievements and shows a banner for one at a time, using the queue head as the
 * current achievement. AchievementCompleted adds to the queue and starts the banner only if none
 * is showing. GiveReward pays the head's coins. AchievementShown removes the head and shows the
 * next achievement, if any.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;


public class AchievementBanner : MonoBehaviour
{
    public Animator achievementAnimator;
    public TextMeshProUGUI achievementLabel;
    public TextMeshProUGUI rewardLabel;
    public Image achievementIcon;
    public Camera uiCamera;

    /// <summary>
    /// Set by ShowAchievement and cleared by AchievementShown; while it is set, new achievements
    /// only wait in the queue.
    /// </summary>
    bool showingAchievement;
    List<GameServiceManager.Achievement> achievementQueue = new List<GameServiceManager.Achievement>();

    public void AchievementCompleted(GameServiceManager.Achievement achievement){
        achievementQueue.Add(achievement);
        if(!showingAchievement){
            ShowAchievement();
        }
    }

    public void GiveReward(){
        if(achievementQueue.Count > 0){
            // The coin effect starts at viewport point (0.9, 0.1), near the bottom-right corner,
            // converted to world space.
            Vector2 startPos = uiCamera.ViewportToWorldPoint(new Vector3(0.9f, 0.1f, uiCamera.nearClipPlane));
            GameManager.Instance.ChangeCoins(achievementQueue[0].value, true, startPos, 1f, false);
        }
    }

    public void AchievementShown(){
        showingAchievement = false;
        if(achievementQueue.Count > 0){
            achievementQueue.RemoveAt(0);
            if(achievementQueue.Count > 0){
                ShowAchievement();
            }
        }
    }

    void ShowAchievement(){
        if(achievementQueue.Count > 0){
            showingAchievement = true;
            achievementAnimator.SetTrigger("Play");
            achievementLabel.text = Language.Get(achievementQueue[0].id);
            // The label shows the value times the coin multiplier: a value of 50 with a multiplier
            // of 2 reads 100.
            rewardLabel.text = (achievementQueue[0].value * MonetizationManager.Instance.coinMultiplier).ToString() + "<nobr> </nobr><sprite name=coin>";
            achievementIcon.overrideSprite = Resources.Load<Sprite>("UI/" + achievementQueue[0].id);
        }
    }
}
