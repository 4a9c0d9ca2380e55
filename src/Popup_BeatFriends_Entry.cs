using UnityEngine;
using TMPro;

public class Popup_BeatFriends_Entry : MonoBehaviour
{
	public UnityEngine.UI.RawImage profile;
	public TextMeshProUGUI nameLabel;

	/// <summary>
	/// Without a picture the default "FakeFriends/PLAYER" texture is shown. A fake friend's name is
	/// a language key, as on the leaderboard; other names have no key and show as they are.
	/// </summary>
	public void Setup(Texture image, string name)
	{
		if (image)
		{
			profile.texture = image;
		}
		else
		{
			profile.texture = Resources.Load("FakeFriends/PLAYER") as Texture;
		}
		nameLabel.text = Language.Get(name);
	}
}
