/*
 * Empty MonoBehaviour: its Start and Update hooks contain no code.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour {
	void Start () {
		
	}
	
	void Update () {
		
	}
}
