/*
 * Spawns a particle effect in front of the main camera and trims every non-player country's army1
 * by 3%, so 100 becomes 97.
 */
using UnityEngine;

public class card5 : cardBase {
	public GameObject particlePrefab;

	public override void Activate (CardManager caller) {
		dm = GlobalVars.dm;

		GameObject particles = Instantiate (particlePrefab);
		// Parented to the camera so the effect moves with it.
		particles.transform.SetParent (Camera.main.transform, true);
		particles.transform.localPosition = new Vector3 (0, 0, 85.5f);

		foreach (Country c in dm.countries) {
			if(c.data.playerCountry == false)
				c.data.army1 = Mathf.RoundToInt(c.data.army1 * 0.97f);
			
			c.RefreshDisplay ();
		}

		caller.DiscardCard ();
	}

	public override string GetDescription () {

		return Loca.GetString ("cards.desc5");
	}

}
