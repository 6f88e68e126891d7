/*
 * Runs a sonar-style treasure hunt on a masked map image. A hidden spot is chosen among the mask
 * sprite's opaque pixels. A short tap on an opaque pixel drops a probe that is tinted and scaled
 * by distance and, while hunting is available, shows an arrow toward the spot. A probe within 20
 * units reveals a reward (an ad quest, a command point or cash), and the treasure is moved 5 s
 * later. treasureMoving blocks repeat finds until the move, and collectAni ensures that each found
 * treasure runs its collect animation once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class TreasureHunter : MonoBehaviour {

    //MASK
    public Image _image;

    public Sprite _sprite;
    /// <summary>
    /// Hidden spot in this rect's local units; Probe measures distances in the same space.
    /// </summary>
    Vector2 treasureLocation;

	public GameObject probe;
	public GameObject directionPrefab;
	public GameObject directionParent;
	public GameObject probeCD;
	public GameObject treasure;

    public Sprite cash;
    public Sprite targets;
    public Sprite[] adIcons;

    public Button getTreasure;

	private Vector3 savePosition;
	private Player pl;
	private bool collectAni = false;

	public bool treasureActive;
	public bool treasureMoving;

	void Awake(){
		GlobalVars.treasure = this;
	}

    void Start()
    {
        _image = GetComponent<Image>();
		pl = GlobalVars.pl;
		SetTreasureLocation();
    }

	void SetTreasureLocation(){
		treasureMoving = false;
		treasure.SetActive (false);
		// The treasure is parented here so that anchoredPosition uses this rect's space, then
		// moved to CanvasWorld while keeping its world position.
		treasure.transform.SetParent (gameObject.transform, true);
		// Integer Range excludes the maximum, so x falls in -500..499 and y in -340..339;
		// positions are redrawn until TestWater reports an opaque pixel.
		treasureLocation = new Vector2(Random.Range(-500, 500), Random.Range(-340, 340));
        while (!TestWater(treasureLocation,Camera.main,false)){
            treasureLocation = new Vector2(Random.Range(-500, 500), Random.Range(-340, 340));
        }
		treasure.GetComponent<RectTransform> ().anchoredPosition = treasureLocation;
		treasure.transform.SetParent (GameObject.Find ("CanvasWorld").transform, true);
	}

	public void CollectTreasure(){
		// The guard stops repeated taps from stacking animations; TreasureFound clears it for the
		// next treasure.
		if (!collectAni) {
			collectAni = true;
			StartCoroutine (CollectAnimation ());
			treasure.GetComponent<Image> ().CrossFadeAlpha (0, 2.5f, false);
			treasure.GetComponentInChildren<Text> ().CrossFadeAlpha (0, 2.5f, false);
		}

	}

	IEnumerator CollectAnimation(){

		Vector2 tLoc = treasure.GetComponent<RectTransform> ().anchoredPosition;

		// Raises the treasure by one unit per step for 80 steps of at least 0.01 s, but only while
		// it is still marked as moving.
		for (int i = 0; i < 80; i++) {
			yield return new WaitForSeconds (0.01f);
			if(treasureMoving){
				tLoc.y += 1;
				treasure.GetComponent<RectTransform> ().anchoredPosition = tLoc;
			}
		}

	}
   
    public void Probe(Vector2 probePosition) {

        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, probePosition, Camera.main, out localPos);

		GameObject probeO = null;
		if (pl.data.treasureAvailable) {
			probeO = Instantiate (probe);
		} else {
			probeO = Instantiate (probeCD);
		}
		probeO.transform.SetParent (gameObject.transform, false);
		probeO.GetComponent<RectTransform> ().anchoredPosition = localPos;

		float dist = Vector2.Distance (localPos, treasureLocation);

		// No arrow is drawn inside the 20-unit find radius or during cooldown.
		if (dist > 20 && pl.data.treasureAvailable) {
			GameObject dir = Instantiate (directionPrefab);
			dir.transform.SetParent (directionParent.transform, false);
			dir.transform.position = probeO.transform.position;
			Image arrow = dir.GetComponent<Image> ();
			Vector3 angles;
			angles = new Vector3 ();
			// Degrees of the vector from probe to treasure, minus 90; a treasure straight above
			// gives 90 − 90 = 0 rotation.
			angles.z = Mathf.Atan2 (-localPos.y + treasureLocation.y, -localPos.x+treasureLocation.x) * Mathf.Rad2Deg - 90;
			arrow.GetComponent<RectTransform> ().localEulerAngles = angles;
		}

		Image[] pulses = probeO.GetComponentsInChildren<Image> ();
		foreach (Image pulse in pulses) {
			if (pl.data.treasureAvailable) {
				// The sound is started once for every Image under the probe, not once per probe.
				ScriptableObject.CreateInstance<SoundPlayer>().Init("sonar",true);
				// Scale is 1% of the distance clamped to 1..6, so 250 units gives 2.5 and 50 units
				// gives 1.
				probeO.transform.localScale = new Vector3 (Mathf.Min (Mathf.Max (1f, 0.01f * dist), 6f), Mathf.Min (Mathf.Max (1f, 0.01f * dist), 6f), 1f);
				if (dist < 300) {
					// Green grows as the probe nears: 100 units gives 175, and 50 units or less
					// clamps to 250.
					byte c = (byte)Mathf.Clamp (100 + 150 * (50f / dist), 100f, 250f);
					byte ca = 120;
					if(dist < 50){
						// Inside 50 units opacity also rises; 10 units gives 100 + 75 = 175.
						ca = (byte)Mathf.Clamp (100 + 150 * (5f / dist), 120f, 250f);
					}
					pulse.color = new Color32 (100, c, 100, ca);
				} else {
					pulse.color = new Color32 (200, 220, 200, 30);
				}
			} else {
				ScriptableObject.CreateInstance<SoundPlayer>().Init("fail",true);
				probeO.transform.localScale = new Vector3 (1f, 1f, 1f);
				pulse.color = new Color32 (200, 80, 80, 80);
			}
		}

		if (pl.data.treasureAvailable) { 
			if (dist < 20 && !treasureMoving) {
				TreasureFound ();
                getTreasure.interactable = false;
                // The collect button stays disabled for 0.5 s so that the tap that found the
                // treasure cannot also press it.
                Invoke("ActivateTreasureDelayed", 0.5f);

				treasureMoving = true;
				// Marking the treasure as moving blocks further finds until SetTreasureLocation
				// clears the flag 5 s later.
				Invoke ("SetTreasureLocation", 5f);
			}
		}
    }

    void ActivateTreasureDelayed()
    {
        getTreasure.interactable = true;
    }


	void TreasureFound(){
		collectAni = false;
		treasure.SetActive (true);
		// Alpha is reset on every renderer to undo the fade left by the previous CollectTreasure.
		CanvasRenderer[] cr = treasure.GetComponentsInChildren<CanvasRenderer>();
        foreach (CanvasRenderer cr1 in cr)
        {
            cr1.SetAlpha(1f);
        }
		GlobalVars.eh.AddTreasureEvent ();
		pl.data.treasureLevel++;
		pl.data.treasureAvailable = false;

		//Chance for CP
		if (pl.data.cmdChance == 0) {
			pl.data.cmdChance = 0.15f;
		}
        ScriptableObject.CreateInstance<SoundPlayer>().Init("sub",true);

        float adchance = 0;

        // An ad reward is possible only after adTimestamp has passed and while at least one of the
        // three quest slots is empty (-1).
        if (pl.data.adTimestamp < System.DateTime.Now.Ticks) {
            if(pl.data.currentQuests[0] == -1 || pl.data.currentQuests[1] == -1 || pl.data.currentQuests[2] == -1)
            {
                adchance = 0.3f;
            }
        }

        if (Random.Range(0f, 1f) < adchance)
        {
            // Picks icon 0, 1 or 2, replaced by 3 with 10% probability.
            int adnum = Random.Range(0, 3);
            if(Random.Range(0f, 1f) < 0.1f)
            {
                adnum = 3;
            }
            treasure.GetComponent<Image>().sprite = adIcons[adnum];
            treasure.GetComponentInChildren<Text>().text = string.Empty;

            // The checks run from slot 2 down, so the lowest empty slot wins; slot 2 is used only
            // when 0 and 1 are filled, and the gate above ensures it is then empty.
            int randomQ = 2;
            if (pl.data.currentQuests[1] == -1)
            {
                randomQ = 1;
            }
            if (pl.data.currentQuests[0] == -1)
            {
                randomQ = 0;
            }

            pl.data.currentQuests[randomQ] = adnum + 9;
            // DateTime ticks are 100 ns, so 60 × 1000 × 10000 ticks is one minute; the next ad
            // becomes possible 90 to 119 minutes later.
            pl.data.adTimestamp = System.DateTime.Now.Ticks + Random.Range(90, 120) * 60L * 1000L * 10000L;
            GlobalVars.qm.RefreshButtons();

        }
        else
        {

            float cmdchance = pl.data.cmdChance;
            // treasureLevel was already incremented, so from the third find on the chance drops to
            // a fifth; 0.15 becomes 0.03.
            if (pl.data.treasureLevel > 2)
            {
                cmdchance = 0.2f * cmdchance;
            }
            if (Random.Range(0f, 1f) < cmdchance)
            {
                treasure.GetComponent<Image>().sprite = targets;
                treasure.GetComponentInChildren<Text>().text = "+1 CP";
                pl.ChangeCmdPoints(1);
            }
            else
            {

                treasure.GetComponent<Image>().sprite = cash;

                // Cash shrinks by 0.9^3 per treasure level; income 1000, a roll of 0.2, no talent
                // and level 1 give ceil(1000 × 0.2 × 0.729) + 5 = 151.
                int tempmoney = Mathf.CeilToInt(pl.data.overallIncome * Random.Range(0.15f, 0.25f) * (1 + GlobalVars.dm.data.playerD.talents[2] * GlobalVars.talentValues[2] / 100f) * Mathf.Pow(0.9f, 3f * pl.data.treasureLevel)) + 5;

                pl.ChangeCash(tempmoney);
                treasure.GetComponentInChildren<Text>().text = "+" + tempmoney.ToString("N0") + "$";
            }

        }

        // These three quests progress on every find, whatever the reward.
        GlobalVars.qm.FullfilQuest(3);
        GlobalVars.qm.FullfilQuest(7);
        GlobalVars.qm.FullfilQuest(17);


    }

    /// <summary>
    /// Returns whether the mask sprite pixel under a point has non-zero alpha. The point is either
    /// a screen point or a position already local to this rect.
    /// </summary>
    public bool TestWater(Vector2 sp, Camera eventCamera,bool screenPoint) {

        RectTransform r = this.GetComponent<RectTransform>();

        Vector2 localPos = sp;
		if (screenPoint) {
			RectTransformUtility.ScreenPointToLocalPointInRectangle ((RectTransform)transform, sp, eventCamera, out localPos);
		}
        // Moves from pivot-relative coordinates to coordinates measured from the rect's
        // bottom-left corner.
        Vector2 relPos = new Vector2(localPos.x + r.pivot.x * r.rect.width, localPos.y + r.pivot.y * r.rect.height);

		Rect rect = _sprite.textureRect;
		Rect rect2 = r.rect;

        int x = 0;
        int y =0;


        switch (_image.type) {
        //more complex calculation for moving/scaled pixels.
        case Image.Type.Sliced:
            Vector4 border = _sprite.border;

            if(relPos.x < border.x)
            {
                x = Mathf.FloorToInt(rect.x + relPos.x);
            }
            else if(relPos.x > rect2.width - border.z)
            {
                x = Mathf.FloorToInt(rect.x + rect.width - (rect2.width -relPos.x));
            }
            else
            {
                // The middle of a sliced image is stretched: a 100 px sprite with 10 px borders in
                // a 280-wide rect maps relPos.x 145 to 10 + 135 / 260 × 80, which floors to 51.
                x = Mathf.FloorToInt( rect.x + border.x + (relPos.x - border.x) / (rect2.width - border.x - border.z) * (rect.width - border.x - border.z));
            }

            if (relPos.y < border.y)
            {
                y = Mathf.FloorToInt(rect.y + relPos.y);
            }
            else if (relPos.y > rect2.height - border.w)
            {
                y = Mathf.FloorToInt(rect.y + rect.height - (rect2.height - relPos.y));
            }
            else
            {
                y = Mathf.FloorToInt(rect.y + border.y + (relPos.y - border.y) / (rect2.height - border.y - border.w) * (rect.height - border.y - border.w));
            }

            break;

            //This is a simpler calculation for simple types... like simple and filled.
            default:
                x = Mathf.FloorToInt(rect.x + rect.width * relPos.x / rect2.width);
                // The later assignment takes effect, so x and y are the floored rect-local
                // coordinates, read as one texture pixel per unit.
                x = Mathf.FloorToInt(relPos.x);
                y = Mathf.FloorToInt(rect.y + rect.height * relPos.y / rect2.height);
                y = Mathf.FloorToInt(relPos.y);
            break;

        }
        
        try
        {
            // GetPixel throws UnityException when the texture is not readable; the handler logs,
            // removes this component and reports false.
            var pxc = _sprite.texture.GetPixel(x, y);
            return pxc.a > 0;
        }
        catch (UnityException)
        {
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
            Destroy(this);
            return false;
        }
    }

	public void StartDrag(){
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// Stores the press position so that Update can tell a tap from a drag.
			savePosition = Input.touches [0].position;
		} else {
			savePosition = Input.mousePosition;
		}
	}

	void Update(){

        if (treasureActive && !GlobalVars.eh.popupOpen) {
            if (Input.GetMouseButtonUp(0) || Application.platform == RuntimePlatform.IPhonePlayer && Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended)
            {
                Vector3 tPos;
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    tPos = Input.touches[0].position;
                }
                else
                {
                    tPos = Input.mousePosition;
                }
                // The tap tolerance shrinks on wider screens; a width of 1600 allows under 10
                // pixels of movement.
                if (Vector3.Distance(tPos, savePosition) < 16000f / Screen.width) {
                    if (TestWater(tPos, Camera.main, true))
                    {
                        Probe(Input.mousePosition);
                    }
                }
            }
        }
	}

}
