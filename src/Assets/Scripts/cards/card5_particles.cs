/*
 * Lets a particle system emit for 6 seconds, then stops emission and destroys the object 10
 * seconds later so existing particles can finish.
 */
using UnityEngine;

public class card5_particles : MonoBehaviour {


	void Start () {
		Invoke ("StopEmission", 6.0f);
	}

	void StopEmission () {
		ParticleSystem.EmissionModule emission = GetComponent<ParticleSystem> ().emission;
		emission.rateOverTime = 0;

		Invoke ("DestroyThis", 10.0f);
	}

	void DestroyThis () {
		DestroyImmediate (this.gameObject);
	}
	
	void Update () {
		
	}
}
