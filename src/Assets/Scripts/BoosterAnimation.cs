/*
 * Shows a booster pack of three cards and reveals them one by one. StartOpening fills the cards,
 * resets the card backs to their first animation frame and caches the particle emission modules.
 * DrawCard plays a reveal, adding sound, particles and an achievement report for rare or epic
 * cards. After the third draw it makes the click blocker close the panel through HidePanel, which
 * stops the particles and refreshes the calling CollectionManager; StartOpening must run before
 * DrawCard.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class BoosterAnimation : MonoBehaviour
{

    public GameObject blockClicks;
    public GameObject[] cards;
    public GameObject[] cardBacks;
    public GameObject boosterPanel;

    public ParticleSystem[] epicParticles;
    public ParticleSystem[] rareParticles;

    int drawn;
    CollectionManager cm;
    Card[] saveData;

    ParticleSystem.EmissionModule[] rareEM;
    ParticleSystem.EmissionModule[] epicEM;

    public void StartOpening(Card[] cardData, CollectionManager caller)
    {
        boosterPanel.SetActive(true);
        blockClicks.GetComponent<CloseClick>().BlockClicks(null, true);
        // cardData must hold at least three entries, and cards, cardBacks and both particle arrays
        // need three as well.
        for (int i = 0; i < 3; i++)
        {
            cards[i].GetComponent<FillInCard>().FillIn(cardData[i]);
            cardBacks[i].SetActive(true);
            // Rewind, Play, Sample, then Stop poses the back at its first frame without letting it
            // play.
            cardBacks[i].GetComponent<Animation>().Rewind();
            cardBacks[i].GetComponent<Animation>().Play();
            cardBacks[i].GetComponent<Animation>().Sample();
            cardBacks[i].GetComponent<Animation>().Stop();
        }
        saveData = cardData;

        rareEM = new ParticleSystem.EmissionModule[3];
        epicEM = new ParticleSystem.EmissionModule[3];

        for (int i = 0; i < 3; i++)
        {
            // The emission modules are kept so rateOverTime can be raised on a draw and cut to 0
            // in HidePanel.
            rareEM[i] = rareParticles[i].emission;
            epicEM[i] = epicParticles[i].emission;
        }

        cm = caller;
        drawn = 0;
    }

    public void DrawCard(int which)
    {
        cardBacks[which].GetComponent<Animation>().Play();
        cards[which].GetComponent<Animation>().Play();
        ScriptableObject.CreateInstance<SoundPlayer>().Init("woosh", true);
        drawn++;

        if (drawn == 3)
        {
            // Only after the third draw does a click on the blocker call HidePanel.
            blockClicks.GetComponent<CloseClick>().BlockClicks(HidePanel, true);
        }

        if (saveData[which].rarity == 1)
        {
            ScriptableObject.CreateInstance<SoundPlayer>().Init("rare", true);
            rareParticles[which].Emit(10);
            rareEM[which].rateOverTime = 20f;
            Social.ReportProgress("ACHIEVEMENT_RARE_CARD_ID", 100, (bool success) =>
            {
            });
        }

        if (saveData[which].rarity == 2)
        {
            ScriptableObject.CreateInstance<SoundPlayer>().Init("epic", true);
            epicParticles[which].Emit(30);
            epicEM[which].rateOverTime = 6f;
            Social.ReportProgress("ACHIEVEMENT_EPIC_CARD_ID", 100, (bool success) =>
            {
            });
        }
        // Builds the name HideCard0, HideCard1 or HideCard2, so which must be 0 to 2; the back
        // disappears 0.5 seconds after its animation starts.
        Invoke("HideCard" + which, 0.5f);
    }

    void HideCard0()
    {
        cardBacks[0].SetActive(false);
    }
    void HideCard1()
    {
        cardBacks[1].SetActive(false);
    }
    void HideCard2()
    {
        cardBacks[2].SetActive(false);
    }

    public void HidePanel()
    {
        boosterPanel.SetActive(false);

        for (int i = 0; i < 3; i++)
        {
            rareEM[i].rateOverTime = 0f;
            epicEM[i].rateOverTime = 0f;
        }

        cm.RefreshCollection();
    }
}
