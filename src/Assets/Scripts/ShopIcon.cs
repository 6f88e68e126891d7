/*
 * Flies a purchase icon from where it was placed to a slightly randomized target. Init picks the
 * target and waits the given delay. StartAnimation then records the start point, shows the image,
 * plays its Animation and schedules its own destruction three seconds later. LateUpdate moves the
 * icon at 300 units per second.
 */
using UnityEngine.UI;
using UnityEngine;

public class ShopIcon : MonoBehaviour
{
    public Vector3 target;

    private bool started;
    private float rndRotation;
    private Vector3 startPosition;
    private float journeyLength;
    private float startTime;

    // Use this for initialization
    void Start ()
    {
        
    }
	
	public void Init(Vector3 setTarget, float delay, bool rndRotate)
    {
        Vector3 newTarget = setTarget;
        // The target is jittered by up to 20 units on each axis, so a burst of icons spreads out
        // instead of stacking.
        newTarget.x += UnityEngine.Random.Range(-20f, 20f);
        newTarget.y += UnityEngine.Random.Range(-20f, 20f);

        // Without rndRotate the spin stays zero; with it the icon turns by the same random angle
        // of up to 20 degrees every frame.
        if (rndRotate)
        {
            rndRotation = UnityEngine.Random.Range(-20f, 20f);
        }

        target = newTarget;

        Invoke("StartAnimation", delay);
    }

    void StartAnimation()
    {
        startPosition = new Vector3();
        startPosition.x = transform.position.x;
        startPosition.y = transform.position.y;
        startPosition.z = transform.position.z;
        journeyLength = Vector3.Distance(startPosition, target);
        startTime = Time.time;
        GetComponent<Image>().enabled = true;
        GetComponent<Animation>().Play();
        started = true;
        Invoke("KillMe", 3f);
    }

    void KillMe()
    {
        Destroy(gameObject);
    }

    private void LateUpdate()
    {
        if (started)
        {
            float distCovered = (Time.time - startTime) * 300f;
            // The fraction passes 1 after arrival, and Lerp clamps it, so the icon rests on the
            // target until it is destroyed.
            float fracJourney = distCovered / journeyLength;
            transform.position = Vector3.Lerp(startPosition, target, fracJourney);
            transform.Rotate(new Vector3(0f, 0f, rndRotation));
        }
    }
}
