/*
 * Renders the camera into a temporary half-float texture, optionally runs a downsampled bloom over
 * it, and writes the outcome into a persistent texture that a full-screen quad shows. OnPreRender
 * redirects the camera and OnPostRender uses and releases that temporary texture, so they work as
 * a pair each frame. Bloom eases in while no menu other than the play screen is up and fades
 * otherwise; recording forces fixed values.
 */
using System;
using UnityEngine;

[AddComponentMenu("Image Effects/Bloom and Glow/Bloom (Optimized)")]
[RequireComponent(typeof(Camera))]
public class BloomOptimized : MonoBehaviour
{
	public bool bloomDisabled;
	public MeshRenderer quad;
	public enum Resolution {
		Low = 0,
		High = 1,
	}

	public enum BlurType {
		Standard = 0,
		Sgx = 1,
	}

	public Material fastBloomMaterial;
	private Camera backgroundCamera;
	private RenderTexture tempTexture;
	private RenderTexture result;

	[Range(0.0f, 1.5f)]
	public float threshold = 0.25f;
	[Range(0.0f, 2.5f)]
	public float intensity = 0.75f;
	[Range(0.25f, 5.5f)]
	public float blurSize = 1.0f;
	/// <summary>
	/// Downsample factor for the bloom buffers, eased between 1 and 6; at 1 bloom is skipped unless
	/// recording.
	/// </summary>
	private float divider = 6;

	void Awake ()
	{
		backgroundCamera = GetComponent<Camera> ();
		result = new RenderTexture (Screen.width, Screen.height, 0, RenderTextureFormat.ARGBHalf);

		quad.sharedMaterial.SetTexture ("_MainTex", result);
	}

	void Start()
	{
		quad.sortingOrder = -50;
		// Fills the orthographic view: with size 5 on 1920x1080 the quad is 10 high and about 17.8
		// wide.
		float height = Camera.main.orthographicSize * 2.0f;
		float width = height * Screen.width / Screen.height;
		quad.transform.localScale = new Vector3 (width, height, 1);
	}

	void OnPreRender ()
	{
		// Bypass: the quad is hidden and the camera renders normally, unless a highscore frame is
		// being saved, which still needs result filled.
		if(bloomDisabled && !Recorder.Instance.ShouldSaveHighscoreFrame()) {
			quad.gameObject.SetActive(false);
			backgroundCamera.targetTexture = null;
			return;
		}

		quad.gameObject.SetActive(true);

		result.DiscardContents ();
		tempTexture = RenderTexture.GetTemporary (Screen.width, Screen.height, 0, RenderTextureFormat.ARGBHalf);
		tempTexture.DiscardContents ();
		backgroundCamera.targetTexture = tempTexture;
	}

	void OnPostRender()
	{
		if(bloomDisabled && !Recorder.Instance.ShouldSaveHighscoreFrame()) {
			return;
		} else {
			backgroundCamera.targetTexture = null;
		}

		if (!bloomDisabled) {
			float widthMod = 0.4f;

			UIManager.menuObject activeMenu = null;
			if(UIManager.Instance) {
				activeMenu = UIManager.Instance.GetActiveMenu();
			}

			bool matchMenuActive = true;
			bool forceNormal = Recorder.Instance.State == RecorderState.Recording;

			// matchMenuActive turns false only when a menu, transition or popup is active and the
			// top menu is not the play screen.
			if (activeMenu == null) {
				matchMenuActive = true;
			} else {
				if (UIManager.Instance.IsAnyMenuActive() || UIManager.Instance.IsAnyMenuInTransition() || UIManager.Instance.IsAnyPopupActive()) {
					if (activeMenu.menuID == "MENU_PLAYSCREEN") {
						matchMenuActive = true ;	
					} else {
						matchMenuActive = false;	
					}
				} 
			}
			if(forceNormal) {
				divider = 6;
				blurSize = 1.5f;
			} 

			// Eases in at 6 per second and out at 3; at 60 fps divider gains 0.1 per frame, so 1
			// to 6 takes about 50 frames.
			if(matchMenuActive) {
				intensity = Mathf.Clamp(intensity + Time.deltaTime * 6, 0, 1.3f);
				divider = Mathf.Clamp (divider + Time.deltaTime * 6, 1, 6);
				blurSize = Mathf.Clamp(blurSize + Time.deltaTime * 6, 0, 1.5f);
			} else {
				intensity = Mathf.Clamp(intensity - Time.deltaTime * 3, 0, 1.3f);
				divider = Mathf.Clamp (divider - Time.deltaTime * 3, 1, 6);
				blurSize = Mathf.Clamp (blurSize - Time.deltaTime * 3, 0, 1.5f);
			}

			if((divider > 1 && blurSize > 0) || forceNormal) {
				fastBloomMaterial.SetVector ("_Parameter", new Vector4 (blurSize * widthMod, 0.0f, threshold, intensity));

				// For example, 1920x1080 with divider 6 gives 320x180 bloom buffers.
				int rtW = Mathf.RoundToInt (tempTexture.width / divider);
				int rtH = Mathf.RoundToInt (tempTexture.height / divider);

				RenderTexture rt = RenderTexture.GetTemporary (rtW, rtH, 0, tempTexture.format);
				rt.DiscardContents ();
				rt.filterMode = FilterMode.Bilinear;
				// Passes 1, 2 and 3 run at low resolution, each into a fresh temporary while the
				// previous one is released; passes 2 and 3 use the spread raised by 1.
				Graphics.Blit (tempTexture, rt, fastBloomMaterial, 1);
			
				fastBloomMaterial.SetVector ("_Parameter", new Vector4 (blurSize * widthMod + 1.0f, 0.0f, threshold, intensity));
				RenderTexture rt2 = RenderTexture.GetTemporary (rtW, rtH, 0, tempTexture.format);
				rt2.DiscardContents ();
				rt2.filterMode = FilterMode.Bilinear;
				Graphics.Blit (rt, rt2, fastBloomMaterial, 2);
				rt.DiscardContents ();
				RenderTexture.ReleaseTemporary (rt);
				rt = rt2;

				rt2 = RenderTexture.GetTemporary (rtW, rtH, 0, tempTexture.format);
				rt2.DiscardContents ();
				rt2.filterMode = FilterMode.Bilinear;
				Graphics.Blit (rt, rt2, fastBloomMaterial, 3);
				rt.DiscardContents ();
				RenderTexture.ReleaseTemporary (rt);
				rt = rt2;

				fastBloomMaterial.SetTexture ("_Bloom", rt);
				// Pass 0 combines the full scene with _Bloom into result.
				Graphics.Blit (tempTexture, result, fastBloomMaterial, 0);

				tempTexture.DiscardContents ();
				rt.DiscardContents ();
				RenderTexture.ReleaseTemporary (tempTexture);
				RenderTexture.ReleaseTemporary (rt);
			} else {
				// No bloom: the scene is copied straight into result so the quad still shows it.
				Graphics.Blit (tempTexture, result);
				tempTexture.DiscardContents ();
				RenderTexture.ReleaseTemporary (tempTexture);
			}
		} else {
			Graphics.Blit (tempTexture, result);
			tempTexture.DiscardContents ();
			RenderTexture.ReleaseTemporary (tempTexture);
		}
	}
}
