/*
 * Base for card behaviours: Activate plays the card, and ValidTarget returns an empty string for
 * an allowed country or error text otherwise.
 */
using UnityEngine;

public class cardBase : MonoBehaviour {

	public DataManager dm;
	public Player pl;

	public delegate void TargetSelected(int id);
	private TargetSelected caller;

	void Start () {
		
	}

	public virtual void Activate (CardManager caller) {
	}

	public virtual string GetDescription () {
		return string.Empty;
	}

	public virtual string ValidTarget (int countryID) {
		return string.Empty;
	}

	public virtual void Select (int targetID) {

	}
}
