using UnityEngine;

public class ZoomMap : MonoBehaviour {

	public bool enabl = true;
	public bool isDragged;
	public float panSpeed = 0.3f;

	Vector3 pressPosition, lastPosition;

	void Update () {
		if (Input.GetMouseButtonDown (0)) {
			isDragged = false;
			pressPosition = Input.mousePosition;
			lastPosition = pressPosition;
		} else if (enabl && Input.GetMouseButton (0)) {
			// a press counts as a drag once it moved further than a tap may
			if (isDragged || Vector3.Distance (Input.mousePosition, pressPosition) > 16000f / Screen.width) {
				isDragged = true;
				transform.position = transform.position - (Input.mousePosition - lastPosition) * panSpeed;
			}
			lastPosition = Input.mousePosition;
		}
	}
}
