/*
 * Popup that only closes itself when its close button is tapped.
 */
using UnityEngine;

public class Popup_MessagePopup : Popup
{
	public void OnClickClose()
    {
        PopOut();
    }
}
