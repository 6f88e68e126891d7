/*
 * Passes a yes/no answer to the callback stored by Init, then destroys the dialog's GameObject.
 */
using UnityEngine;

public class ConfirmationDialog : MonoBehaviour {

    private ConfirmAction saveCallback;

    public void Init(ConfirmAction callBack)
    {
        saveCallback = callBack;
    }

    public void AnswerQuest(bool yes)
    {
        // Init must run first, because a null callback throws before Destroy runs.
        if (yes)
        {
            saveCallback(true);
            Destroy(this.gameObject);
        }
        else
        {
            saveCallback(false);
            Destroy(this.gameObject);
        }
    }

    public delegate void ConfirmAction(bool confirmed);
}
