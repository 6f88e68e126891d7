/*
 * Blocks clicks with a full-screen overlay; opening registers callbacks, and Close hides the
 * overlay, resets its tint and runs each callback once before removing it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CloseClick : MonoBehaviour {
	public delegate void Closed();
	public Closed caller;

	public void BlockClicksNoPopup (Closed c = null) {
		caller += c;
		gameObject.SetActive (true);
	}

	public void BlockClicks (Closed c = null) {
		caller += c;
		gameObject.SetActive (true);
		// Unlike BlockClicksNoPopup, this marks a popup as open; Close clears the flag again.
		GlobalVars.eh.popupOpen = true;
	}

	public void BlockClicks (Closed c, bool dark) {
		GetComponent<Image> ().color = new Color (0f, 0f, 0f, 0.75f);
		BlockClicks (c);
	}

	public void ClearCallbacks () {
		caller = null;
	}

	public void Close () {
		// With no callback registered, Close does nothing and the overlay stays up.
		if(caller != null){
			ScriptableObject.CreateInstance<SoundPlayer> ().Init ("close", true);

			gameObject.SetActive (false);
			GetComponent<Image> ().color = new Color (0f, 0f, 0f, 0f);

			foreach (Closed cl in caller.GetInvocationList()) {
				cl.Invoke ();
				caller -= cl;
			}

			GlobalVars.eh.popupOpen = false;
		}
	}
}
