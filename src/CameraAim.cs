/*
 * Drives an orthographic camera that follows a target upward. At start it resizes the view to the
 * screen aspect and shifts the child camera to offset the resize. Each frame it turns both cameras
 * off behind a settled fullscreen menu, then eases toward the target, never moving down outside
 * the menu state. A restart message sends it back to the start position.
 */
using UnityEngine;

public class CameraAim : MonoBehaviour
{
	public Camera cam;
	public Camera backgroundCam;
	public Transform aimTarget;
	public float menuZoomRation = 0.5f;
	public Transform triggerTransform;

	bool restarted = false;
	Vector3 startPos;
	float resolutionOffsetY;

	void Start()
	{
		Messenger.AddListener<GameplayState> ("Gameplay Event", OnGameEvent);

		float minViewportY = cam.ViewportToWorldPoint (new Vector3 (0.5f, 0f, 0f)).y;

		float proportion = 0.75f;
		float aspectStandard = cam.orthographicSize / proportion;
		float current = cam.orthographicSize;

		// Keeps the visible width fixed: with size 5 and a 9:16 screen, 5 - 6.667 * 0.5625 = 1.25,
		// so the size becomes 6.25.
		float toAdjust = current - aspectStandard * ((float)Screen.width / (float)Screen.height);
		cam.orthographicSize += toAdjust;

		// Scales how far the bottom edge moved during the resize.
		resolutionOffsetY = (minViewportY - cam.ViewportToWorldPoint (new Vector3 (0.5f, 0f, 0f)).y) * UIManager.Instance.scaleFactor * 0.6f;
		cam.transform.localPosition = new Vector3 (0f, resolutionOffsetY, 0f);
		startPos = transform.position;

		// Puts the trigger at the bottom edge of the view.
		Vector3 trigPos = new Vector3 (0f, -cam.orthographicSize, 0f);
		triggerTransform.localPosition = trigPos;
	}

	void Update()
	{
		// deactivate cam when menu actived
		UIManager.menuObject menuObj = UIManager.Instance.GetActiveMenu ();
		if (menuObj.menu != null) {
			if (menuObj.menu.isFullscreenMenu && !UIManager.Instance.IsAnyMenuInTransition ()) {
				cam.enabled = false;
				backgroundCam.enabled = false;
			} else {
				cam.enabled = true;
				backgroundCam.enabled = true;
			}
		} else {
			cam.enabled = true;
			backgroundCam.enabled = true;
		}

		Vector3 targetPos = aimTarget.position;
		float minimumHeightForMove = GameplayManager.Instance.GetScore() * LevelManager.Instance.distanceBetweenPlatforms;

		// Keeps the target at least above the height the score has reached.
		if (targetPos.y < minimumHeightForMove + 1f) {
			targetPos.y = minimumHeightForMove + 0.8f;
		}

		Vector3 offsetPos = Vector3.zero;
		if (GameplayManager.Instance.currentState == GameplayState.menu) {
			if (!restarted) {
				targetPos = new Vector3 (0f, 1f, 0f);
			}
			offsetPos = new Vector3 (0f, -0.5f - resolutionOffsetY, 0f);
		}

		targetPos.z = -10f;
		targetPos.x = 0f;

		if (GameplayManager.Instance.currentState != GameplayState.menu) {
			// Using the current height as the minimum stops the camera from moving down during
			// play.
			targetPos.y = Mathf.Clamp (targetPos.y, transform.position.y, targetPos.y);
		}
		transform.position = Vector3.Lerp (transform.position, targetPos + offsetPos, Time.deltaTime * 8f);
	}

	public Vector3 GetStartPos()
	{
		return startPos;
	}

	public void MoveToResurrectPlatform(Vector3 platformPos)
	{
		Vector3 targetPos = new Vector3 (transform.position.x, platformPos.y, transform.position.z);
		transform.position = targetPos;
	}

	void OnGameEvent(GameplayState state)
	{
		// if object destroyed
		if (this == null || !gameObject.activeInHierarchy)
			return;

		if (state == GameplayState.restart) {
			Restart ();
		}
	}

	void Restart()
	{
		restarted = true;
		transform.position = startPos;
	}
}
