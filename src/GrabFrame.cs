using UnityEngine;
using UnityEngine.UI;

public class GrabFrame : MonoBehaviour
{
	RawImage image;

	void Awake(){
		image = GetComponent<RawImage>();
	}

	/// <summary>
	/// Shows the recorder's highscore frame cropped vertically by its aspect, or a fallback texture
	/// when there is no frame.
	/// </summary>
	public void Setup(){
		// Without a recorder, the image keeps its current texture.
		if(Recorder.Instance){
			RenderTexture frame = Recorder.Instance.GetHighscoreFrame();
			if(frame){
				image.texture = frame;
				float aspect = Recorder.Instance.GetAspect();
				image.uvRect = new Rect(0, 0, 1, aspect);
			}else{
				image.texture = Resources.Load("UI/FluffyJump", typeof(Texture)) as Texture;
				image.uvRect = new Rect(0, 0, 1, 1);
			}
		}
	}
}
