/*
 * Shows a UI banner with this object's text, animations and symbol while the player is inside its
 * trigger. It hides the banner when the player leaves, or when the object is disabled with the
 * player still inside.
 */
using UnityEngine; using System.Collections;

public class BannerScript : MonoBehaviour
{
	Interface ui;

	public string words;
	public string symbol;
	public string Animation1;
	public string Animation2;
	bool playerIn;

	void Awake ()
	{
		GameObject uiObject = GameObject.FindGameObjectWithTag ("Interface");
		ui = uiObject.GetComponent <Interface> ();
	}

	void OnTriggerEnter (Collider other) 
	{
		if (other.tag == "Player")
		{
			playerIn = true;
			ui.BannerIn (words, Animation1, Animation2, symbol);
		}
	}

	void OnTriggerExit (Collider other) 
	{
		if (other.tag == "Player")
		{
			playerIn = false;
			ui.BannerOut ();
		}
	}

	void OnDisable ()
	{
		if (playerIn && ui)
		{
			ui.BannerOut ();
		}
	}
}
