/*
 * Replays the object's Animation at random intervals while it is active: first after 2 to 4
 * seconds, then every 5 to 8 seconds.
 */
using UnityEngine;

public class ShineAnimation : MonoBehaviour
{
    /// <summary>
    /// Pending NextShine calls; re-enabling starts a new chain only when none is pending.
    /// </summary>
    private int countShines = 0;

    private void OnEnable()
    {
        if (countShines == 0)
        {
            countShines++;
            Invoke("NextShine", Random.Range(2, 4f));
        }
    }

    void NextShine()
    {
        countShines--;

        // When the object is inactive or already playing, the chain ends with the count at zero,
        // so the next OnEnable restarts it.
        if (gameObject.activeSelf && !GetComponent<Animation>().isPlaying)
        {
            GetComponent<Animation>().Play();
            countShines++;
            Invoke("NextShine", Random.Range(5f, 8f));
        }
    }
}
