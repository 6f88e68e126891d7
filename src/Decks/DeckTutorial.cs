/*
 * Runs a step-by-step deck-building tutorial. currentStep goes up each time NextStep runs, and
 * each step changes the bubble text, toggles overlays and pointers, logs an analytics event and
 * moves one highlight in the sibling order. Init starts the sequence and must run first, because
 * it stores the CollectionManager that step 4 needs. BoosterOpened, CardClicked, CardClosed,
 * CardAdded and DeckComplete report the player's progress from outside. HideTutorial and
 * ReopenTutorial close and reopen the bubble partway through. saveChildPosition and saveChildPos2
 * keep original sibling indexes from one step to the next, so each moved highlight can be put
 * back.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeckTutorial : MonoBehaviour
{

    /// <summary>
    /// Starts at 1 to match the text Init shows; NextStep increments before it builds the text key,
    /// so the first click loads step 2.
    /// </summary>
    public int currentStep = 1;
    public Text bubble;   

    public GameObject blockInput;
    public GameObject darkenTutorial;
    public GameObject[] highlights;
    public Button clearDeck;
    public Button boosterBtn;
    public GameObject tutorialReopen;
    public GameObject tutLabels;
    public GameObject cardsLeftPointer;
    public GameObject cardsAddPointer;
    public GameObject shopBtn;
    public GameObject contPoints;

    /// <summary>
    /// Set by Init and cleared at step 8; BoosterOpened only advances the tutorial while it is
    /// true.
    /// </summary>
    private bool tutActive = false;
    private bool cardsLeft = false;
    /// <summary>
    /// Counts how often CardClicked has shown its hint; after two it shows no more.
    /// </summary>
    private int timesShowedCardTutorial = 0;


    private CollectionManager cm;
    /// <summary>
    /// Original sibling index of the highlight that is currently moved, restored when the step
    /// changes; from step 5 on, saveChildPos2 does the same for highlights[1].
    /// </summary>
    private int saveChildPosition = -1;
    private int saveChildPos2 = -1;

    public void Init(CollectionManager caller)
    {
        cm = caller;

        shopBtn.SetActive(false);

        darkenTutorial.SetActive(true);
        
        bubble.text = Loca.GetString("tutorial.step1");
        blockInput.GetComponent<CloseClick>().BlockClicks(NextStep);

        // Saves the original place, then moves the highlight to the index just before this panel.
        // The target comes from this object's own sibling index, so both must share a parent.
        // Example: highlight at 2 and panel at 7 puts the highlight at 6, and the panel stays at
        // 7.
        saveChildPosition = highlights[0].transform.GetSiblingIndex();
        highlights[0].transform.SetSiblingIndex(transform.GetSiblingIndex() - 1);

        clearDeck.interactable = false;

        tutActive = true;

        UnityEngine.Analytics.Analytics.CustomEvent("tutorial2", new System.Collections.Generic.Dictionary<string, object> { { "step", "9" } });
        PlayerPrefs.SetInt("tutorial", 3);
        contPoints.SetActive(true);
    }

    public void NextStep()
    {
        tutorialReopen.SetActive(false);

        // The text key below is built from the new value, so this increment has to come first.
        currentStep++;

        bubble.text = Loca.GetString("tutorial.step" + currentStep);
        blockInput.GetComponent<CloseClick>().BlockClicks(NextStep);

        if(currentStep == 2)
        {
            highlights[0].transform.SetSiblingIndex(saveChildPosition);
            saveChildPosition = highlights[1].transform.GetSiblingIndex();
            highlights[1].transform.SetSiblingIndex(transform.GetSiblingIndex() - 1);

            tutLabels.SetActive(true);

            UnityEngine.Analytics.Analytics.CustomEvent("tutorial2", new System.Collections.Generic.Dictionary<string, object> { { "step", "10" } });

            // The extra increment means the next click reaches 4 directly, so the key for step 3
            // is never loaded.
            currentStep += 1;
        }

        if (currentStep == 4)
        {
            // Replaces the text set above with a version that passes line breaks as a parameter.
            bubble.text = Loca.GetString("tutorial.step4", new string[] { "\n\n" });
            tutLabels.SetActive(false);

            highlights[1].transform.SetSiblingIndex(saveChildPosition);
            saveChildPosition = highlights[2].transform.GetSiblingIndex();
            highlights[2].transform.SetSiblingIndex(transform.GetSiblingIndex() - 1);
            // Turns off the input blocker so the booster button can be pressed; BoosterOpened then
            // calls NextStep to reach step 5.
            blockInput.SetActive(false);

            UnityEngine.Analytics.Analytics.CustomEvent("tutorial2", new System.Collections.Generic.Dictionary<string, object> { { "step", "11" } });
            contPoints.SetActive(false);
            PlayerPrefs.SetInt("tutorial", 0);

            // Grants one booster and refreshes the collection view so it appears; cm must already
            // be set by Init.
            GlobalVars.dm.data.cardD.boosters++;

            cm.RefreshBooster();
        }

        if(currentStep == 5)
        {
            highlights[2].transform.SetSiblingIndex(saveChildPosition);
            // Both indexes are stored because CardClicked and DeckComplete restore highlights[0]
            // and highlights[1] separately.
            saveChildPosition = highlights[0].transform.GetSiblingIndex();
            saveChildPos2 = highlights[1].transform.GetSiblingIndex();

            highlights[1].transform.SetSiblingIndex(transform.GetSiblingIndex() - 1);

            // Clears the handlers before registering HideTutorial, so a click on the blocker at
            // this step hides the bubble instead of advancing.
            blockInput.GetComponent<CloseClick>().ClearCallbacks();
            blockInput.GetComponent<CloseClick>().BlockClicks(HideTutorial);

            UnityEngine.Analytics.Analytics.CustomEvent("tutorial2", new System.Collections.Generic.Dictionary<string, object> { { "step", "12" } });
            contPoints.SetActive(true);
        }

        if (currentStep == 6)
        {
            saveChildPosition = highlights[2].transform.GetSiblingIndex();
            highlights[2].transform.SetSiblingIndex(transform.GetSiblingIndex() - 1);

            blockInput.SetActive(true);

            UnityEngine.Analytics.Analytics.CustomEvent("tutorial2", new System.Collections.Generic.Dictionary<string, object> { { "step", "13" } });
            contPoints.SetActive(true);
        }

        if(currentStep == 7)
        {
            bubble.text = Loca.GetString("tutorial.stepshop");
            contPoints.SetActive(true);
        }

        if(currentStep == 8)
        {
            // Last step: puts back the highlight moved at step 6, removes the overlays, re-enables
            // the buttons locked by Init and BoosterOpened, and clears tutActive so later booster
            // openings do nothing here.
            highlights[2].transform.SetSiblingIndex(saveChildPosition);

            darkenTutorial.SetActive(false);
            blockInput.SetActive(false);
            gameObject.SetActive(false);

            clearDeck.interactable = true;
            boosterBtn.interactable = true;

            shopBtn.SetActive(true);
            shopBtn.GetComponent<Animation>().Play();

            UnityEngine.Analytics.Analytics.CustomEvent("tutorial2", new System.Collections.Generic.Dictionary<string, object> { { "step", "end" } });
            tutActive = false;
        }


        // Only reached through ComebackLater, which sets 99; this closes the panel without the
        // unlocks of step 8.
        if(currentStep == 100)
        {
            blockInput.SetActive(false);
            gameObject.SetActive(false);
        }
    }

    public void HideTutorial()
    {
        gameObject.SetActive(false);
        tutorialReopen.SetActive(true);
        cardsAddPointer.SetActive(false);
    }

    public void HideCardTutorial()
    {
        gameObject.SetActive(false);
        cardsLeftPointer.SetActive(false);

        // cardsLeft, set by CardClicked, decides whether the add pointer stays visible.
        if (cardsLeft)
        {
            cardsAddPointer.SetActive(true);
        }
        else
        {
            cardsAddPointer.SetActive(false);
        }
    }

    public void ReopenTutorial()
    {
        tutorialReopen.SetActive(false);
        gameObject.SetActive(true);
        blockInput.GetComponent<CloseClick>().BlockClicks(HideTutorial);
        bubble.text = Loca.GetString("tutorial.step5");
    }

    public void BoosterOpened()
    {
        if (tutActive)
        {
            NextStep();
            boosterBtn.interactable = false;
        }
    }

    public void CardClicked(int nrLeft)
    {
        // Undoes the step-5 move using the indexes saved there.
        highlights[0].transform.SetSiblingIndex(saveChildPosition);
        highlights[1].transform.SetSiblingIndex(saveChildPos2);

        if(nrLeft > 0)
        {
            cardsLeft = true;
        }
        else
        {
            cardsLeft = false;
        }
        

        darkenTutorial.SetActive(false);

        // Shows the hint with the remaining count at most twice; later clicks only restore the
        // highlights and remove the overlay.
        if (timesShowedCardTutorial < 2)
        {
            blockInput.GetComponent<CloseClick>().BlockClicks(HideCardTutorial);

            gameObject.SetActive(true);
            bubble.text = Loca.GetString("tutorial.step5b", new string[] { nrLeft.ToString() });

            tutorialReopen.SetActive(false);
            cardsLeftPointer.SetActive(true);

            timesShowedCardTutorial++;
        }
    }

    public void CardClosed()
    {
        highlights[0].transform.SetSiblingIndex(saveChildPosition);
        // Moves highlights[1] back above the overlay before hiding the bubble, so the step-5 view
        // returns.
        highlights[1].transform.SetSiblingIndex(transform.GetSiblingIndex() - 1);

        darkenTutorial.SetActive(true);

        HideTutorial();
    }

    public void CardAdded(int cardsLeft)
    {
        // The parameter hides the field of the same name; the field is not changed here.
        if(cardsLeft == 0)
        {
            cardsAddPointer.SetActive(false);
        }
    }

    public void DeckComplete()
    {
        cardsAddPointer.SetActive(false);

        gameObject.SetActive(true);
        darkenTutorial.SetActive(true);

        // Restores both highlights before NextStep goes to step 6, which moves highlights[2]
        // instead.
        highlights[0].transform.SetSiblingIndex(saveChildPosition);
        highlights[1].transform.SetSiblingIndex(saveChildPos2);

        NextStep();
    }

    public void ComebackLater()
    {
        bubble.text = Loca.GetString("tutorial.later");
        contPoints.SetActive(true);
        // 99 makes the next NextStep call reach 100, which closes the panel.
        currentStep = 99;
        blockInput.GetComponent<CloseClick>().BlockClicks(NextStep);
    }
}
