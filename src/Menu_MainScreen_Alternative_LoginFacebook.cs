/*
 * Fills the Facebook login offer label: the reward amount replaces <AMOUNT>, a coin sprite is
 * appended, and each <BR> becomes a line break.
 */
using System;
using TMPro;

public class Menu_MainScreen_Alternative_LoginFacebook : Menu_MainScreen_Alternative 
{
	public TextMeshProUGUI label;

	public override void Setup()
	{
		string labelString = Language.Get("ALTERNATIVES_LOGINWITHFACEBOOK").Replace("<AMOUNT>", MonetizationManager.Instance.facebookLoginReward.ToString()) + "<nobr> </nobr><sprite name=coin>";
		labelString = labelString.Replace("<BR>", "\n");
		
		label.text = labelString;
	}
}
