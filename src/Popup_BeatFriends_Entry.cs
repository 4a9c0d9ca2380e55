using UnityEngine;
using TMPro;

public class Popup_BeatFriends_Entry : MonoBehaviour
{
	public UnityEngine.UI.RawImage profile;
	public TextMeshProUGUI nameLabel;

	/// <summary>
	/// Without a picture the default "FakeFriends/PLAYER" texture is shown.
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
		nameLabel.text = name;
	}
}
