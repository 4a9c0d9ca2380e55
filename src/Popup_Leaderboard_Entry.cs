/*
 * Fills one leaderboard row from a score record. Setup sets the name, buttons and picture
 * according to whether the row is the player, a fake profile, an invite slot or a regular friend.
 * It then stores the id and the player flag that the leaderboard reads back.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Popup_Leaderboard_Entry : MonoBehaviour 
{
    public Color youColor;

    public Image frame = null;
    public GameObject messageButton = null;
    public GameObject inviteButton = null;
    public TextMeshProUGUI nameLabel = null;
    public TextMeshProUGUI scoreLabel = null;
    public TextMeshProUGUI positionLabel = null;
    public RawImage profileImage = null;

    public string playerId = null;
    public bool isPlayer = false;

    /// <summary>
    /// Flags are checked in order isMe, isFakeProfile, isInviteable, so the player's row ignores
    /// the other two flags. The message button is hidden in every branch.
    /// </summary>
    public void Setup(int position, string name, int score, string id, Texture image, bool isMe, bool isInviteable, bool isFakeProfile)
    {
        if (isMe)
        {
            // Only the player's own row gets the highlight color and the localized "you" text
            // instead of its name.
            frame.color = youColor;
            nameLabel.text = Language.Get("POPUP_LEADERBOARD_YOU");
            messageButton.SetActive(false);
            inviteButton.SetActive(false);
        }
        else if (isFakeProfile)
        {
            nameLabel.text = name;
            messageButton.SetActive(false);
            inviteButton.SetActive(false);
        }
        else if(isInviteable)
        {
            nameLabel.text = name;
            messageButton.SetActive(false);
            inviteButton.SetActive(true);
        }
        else
        {
            nameLabel.text = name;
            messageButton.SetActive(false);
            inviteButton.SetActive(false);
        }

        if (image)
        {
            profileImage.texture = image;
        }
        else
        {
            // Rows without a picture show the default picture from Resources.
            profileImage.texture = Resources.Load("FakeFriends/PLAYER") as Texture;
        }

        if (isInviteable)
        {
            // Invite rows show "+" and an invite label in place of rank and score; position and
            // score are ignored.
            positionLabel.text = "+";
            scoreLabel.text = Language.Get("POPUP_LEADERBOARD_INVITE");
        }
        else
        {
            positionLabel.text = position.ToString();
            scoreLabel.text = score.ToString();
        }

        playerId = id;
        isPlayer = isMe;
    }
}
