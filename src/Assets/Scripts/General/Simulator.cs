/*
 * Simulates an idle-economy player hour by hour in a coroutine and writes the outcome to a
 * semicolon-separated CSV. Each step earns command points that buy new countries and moves every
 * country's income through a three-hour delay queue. It then splits income into cash and army and
 * spends cash greedily on the building with the best income-to-cost ratio. CalculateOptions
 * rebuilds the shared, sorted options list that CheckBuildings reads, so it must run before every
 * purchase pass. A recurring sleep window pauses country purchases, army growth and building.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class Simulator : MonoBehaviour {

	public List<SimCountry> playerCountries;
	//Input
	public float unitShare;
	public int simulationLength;
	public float simDelay;
	public float cmdMiss;

	public int firstSleep;
	public int sleepLength;
	//Helper Variables
	public int cmd;
	public long cash;
	public long income;
	public long army;
	public int hour;

	public UnitData[] unitTypes;

	/// <summary>
	/// Candidate purchases, best ROI first, rebuilt on every CalculateOptions call; building 0 is
	/// offered for every country, so the list is non-empty while a country exists.
	/// </summary>
	private List<BuildOption> options;
    private string csvFile;

    private bool inSleep;
    private int countSleep;


	// Use this for initialization
	void Start () {
		playerCountries = new List<SimCountry>();
		SimCountry newCountry = new SimCountry();
		playerCountries.Add(newCountry);

		StartCoroutine(Simulate());
	}

	IEnumerator Simulate(){
        csvFile = "Time;Income;Army;Countries";
        hour = 0;
		// Each pass is one simulated hour; the run ends when simulationLength reaches zero or 43
		// countries exist.
		while(simulationLength > 0 && playerCountries.Count < 43){

			//Get Cash
			for(int i = 0;i<3;i++){
				if(Random.Range(0f, 1f) > cmdMiss){
					if(cmd < 20){
						cmd++;
					}
				}
			}
			// At most one country is bought per hour, even if 18 or more points are stored.
			if(cmd >= 9 && !inSleep){
				cmd = cmd - 9;
				SimCountry newCountry = new SimCountry();
				playerCountries.Add(newCountry);
			}

			income = 0;

			//Calculate Income
			for (int i = 0; i < playerCountries.Count; i++) {
				// Slot 0 pays into the country's permanent income, which is never reset, and the
				// later slots shift down one hour.
				playerCountries [i].income += playerCountries [i].incNextHours [0];
				playerCountries [i].incNextHours [0] = playerCountries [i].incNextHours [1];
				playerCountries [i].incNextHours [1] = playerCountries [i].incNextHours [2];
				playerCountries [i].incNextHours [2] = 0;
				income += playerCountries[i].income;
			}

            // With income 100 and unitShare 0.5, cash grows by 150 and, while awake, army by
            // round(33) = 33.
            cash += Mathf.RoundToInt(3 * income * (1 - unitShare));

            if (!inSleep){
                army += Mathf.RoundToInt(3 * income * unitShare * 0.22f);
            }


            csvFile += "\n"+hour+";"+income+";"+army+";"+playerCountries.Count;

            CalculateOptions();

            if (!inSleep) {
                CheckBuildings();
            }

            yield return new WaitForSeconds(simDelay);

            // With firstSleep 16 and sleepLength 8, hours 16 to 23 are asleep: countSleep reaches
            // 8 after hour 23, and the next sleep begins at hour 40.
            if (inSleep)
            {
                countSleep++;
            }
            if (countSleep == sleepLength)
            {
                inSleep = false;
                countSleep = 0;
            }

            simulationLength--;
            hour++;

            if (hour == firstSleep)
            {
                inSleep = true;
            }

            if (hour > firstSleep && (hour-firstSleep) % 24 == 0)
            {
                inSleep = true;
            }

        }
        SaveCSV();
	}

	/// <summary>
	/// Sorts in descending order of ROI, so options[0] is the purchase with the highest income per
	/// unit of cost.
	/// </summary>
	public static int CompareOptions(BuildOption b1, BuildOption b2){
		if(b1.ROI == b2.ROI){
			return 0;
		}else if(b1.ROI > b2.ROI){
			return -1;
		}else if(b1.ROI < b2.ROI){
			return 1;
		}
		return 0;
	}

	void CalculateOptions(){
		options = new List<BuildOption>();

		for (int i = 0; i < playerCountries.Count; i++) {
			BuildOption newOption = new BuildOption();
			newOption.countryID = i;
			// Cost grows exponentially with the number already built; a base cost of 100 with 2
			// owned gives round(100^1.2) = 251.
			newOption.cost = Mathf.RoundToInt(Mathf.Pow(unitTypes[0].cost, 1f + 0.1f * playerCountries[i].buildings[0]));
			newOption.ROI = (float)unitTypes[0].income / newOption.cost;
			newOption.buildID  = 0;
			options.Add (newOption);

			// Building 1 unlocks after three of building 0 in the same country, and building 2
			// after three of building 1.
			if (playerCountries[i].buildings[0] >= 3) {
				newOption = new BuildOption ();
				newOption.countryID = i;
				newOption.cost = Mathf.RoundToInt(Mathf.Pow(unitTypes [1].cost, 1f + 0.1f * playerCountries [i].buildings [1]));
				newOption.ROI = (float)unitTypes [1].income / newOption.cost;
				newOption.buildID = 1;
				options.Add (newOption);
			}

			if(playerCountries[i].buildings[1] >= 3){
				newOption = new BuildOption();
				newOption.countryID = i;
				newOption.cost = Mathf.RoundToInt(Mathf.Pow(unitTypes[2].cost, 1f + 0.1f * playerCountries[i].buildings[2]));
				newOption.ROI = (float)unitTypes[2].income / newOption.cost;
				newOption.buildID = 2;
				options.Add (newOption);
			}
		}

		options.Sort (CompareOptions);
	}

	//Check BuildOptions
	void CheckBuildings(){
		//Get Money for expansion
		long localCash = cash;
		// Buys while cash strictly exceeds the top cost; options are rebuilt after each buy
		// because the bought type's cost has risen.
		while(localCash > options[0].cost){
			playerCountries[options[0].countryID].buildings[options[0].buildID]++;
			// Building 0 pays from the next hour's total; building 1 goes into slot 0 and pays one
			// hour later; building 2 goes into slot 2 and pays three hours later.
			if(options[0].buildID == 0){
				playerCountries[options[0].countryID].income += unitTypes[options[0].buildID].income;
			}
			if(options[0].buildID == 1){
				playerCountries[options[0].countryID].incNextHours[0] += unitTypes[options[0].buildID].income;
			}
			if(options[0].buildID == 2){
				playerCountries[options[0].countryID].incNextHours[2] += unitTypes[options[0].buildID].income;
			}
			localCash -= options[0].cost;
			Debug.Log("spent: "+options[0].cost+" for: "+options[0].ROI);
			CalculateOptions();
		}
		cash = localCash;
	}

    void SaveCSV()
    {
        // StreamWriter with only a path replaces any existing simresult.csv.
        using (StreamWriter fileWriter = new StreamWriter(Application.persistentDataPath + "/simresult.csv"))
        {
            fileWriter.Write(csvFile);
        }
    }

	void Update () {
		
	}
}
