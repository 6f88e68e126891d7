/*
 * Raises the player's cmdChance, sets the bermuda object's deeper value, discards the card, and
 * then spawns a tinted probe under this card as a visual effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class card23 : cardBase {
	public GameObject probePrefab;
	public override void Activate(CardManager caller) {		
		dm = GlobalVars.dm;
		// This adds 0.05 on top of the current value, so it stacks each time the card is played.
		dm.data.playerD.cmdChance = dm.data.playerD.cmdChance + 0.05f;
		GlobalVars.bermuda.deeper = 10f;
		caller.DiscardCard();
		GameObject probe = Instantiate(probePrefab);

		foreach(Image i in probe.GetComponentsInChildren<Image>()) {
			// Every Image in the probe is tinted green at half opacity.
			i.color = new Color(0.3f, 1f, 0.3f, 0.5f);
		}
		probe.transform.position = new Vector3(0,0,0);
		probe.transform.localScale = new Vector3(15,15,1);
		// Passing true keeps the world position and scale just set while the probe becomes a child
		// of the card.
		probe.transform.SetParent(this.transform, true);
	}

	public override string GetDescription() {
		return Loca.GetString("cards.desc23");
	}
}
