/*
 * Connects the game to Google Play Games: it registers itself in GlobalVars on Awake, activates
 * the platform on Start and signs in depending on a stored "gplay" preference, and offers
 * achievement and leaderboard screens, sign-out and score posting. For scenario 0, PostScore
 * reports to the scenario board, then GetCurrentScore loads the player's previous entry on the
 * country board, PostScoreToGoogle reports the new score there, and a later callback hides the
 * spinner. GetScores fills two text fields with a country board's top ten. Every leaderboard call
 * is asynchronous and does its UI work inside callbacks.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using TMPro;

public class GooglePlayManager : MonoBehaviour
{
	/// <summary>
	/// Per-country leaderboard ids indexed by countryID, so every per-country call needs countryID
	/// to be a valid index.
	/// </summary>
	public string[] lbIDs;

    bool saveIntent;
    public Texture2D savedImage;
    public GameObject spinner;
	
	/// <summary>
	/// Registering in Awake makes GlobalVars.gpl available before other scripts' Start methods run.
	/// </summary>
	void Awake()
	{
		GlobalVars.gpl = this;
	}

	void Start () 
	{	
		// Requires GlobalVars.debugLoading to be assigned before this Start runs.
		GlobalVars.debugLoading.text= Loca.GetString("general.loading.step1");

        // The platform is initialized and activated before any Social call, because Activate makes
        // Play Games the Social implementation.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();

        // GetInt returns 0 when the key was never stored, so a first launch signs in, as does
        // stored value 2; the 3 written by SignOut, like any other value, skips sign-in.
        if (PlayerPrefs.GetInt("gplay") == 0)
        {
            Social.localUser.Authenticate((bool success) => {
            });
        }
        else if (PlayerPrefs.GetInt("gplay") == 2)
        {
            Social.localUser.Authenticate((bool success) => {
            });
        }		
	}

	public bool SignedIn()
	{
		// Checking Instance first means calling this before activation returns false instead of
		// throwing.
		return PlayGamesPlatform.Instance != null && PlayGamesPlatform.Instance.IsAuthenticated();
	}

	public void ShowAchievements()
	{
        Social.ShowAchievementsUI();
	}

	public void OpenLeaderboards()
	{
        Social.ShowLeaderboardUI();
	}

	public void SignOut()
	{
        // Acts as a toggle: a signed-in player is signed out and 3 is stored so Start skips
        // sign-in on the next launch; otherwise the platform is reactivated and sign-in starts.
        if (SignedIn())
        { 
            PlayGamesPlatform.Instance.SignOut();
            PlayerPrefs.SetInt("gplay", 3);
            GlobalVars.mm.UpdateLoginStatus(false);
        }
        else
        {
            PlayGamesPlatform.Activate();
            PlayGamesPlatform.Instance.localUser.Authenticate((bool success) => {
            });
        }
	}

	public void PostScore(long toPost, int countryID)
	{
		if(PlayGamesPlatform.Instance != null && PlayGamesPlatform.Instance.IsAuthenticated())
		{
            // The spinner is shown only for scenario 0, the one branch whose chain of callbacks
            // later hides it.
            spinner.SetActive(GlobalVars.dm.data.playerD.currentScenario == 0);
            if (GlobalVars.dm.data.playerD.currentScenario == 0)
            {
                // The score goes to the scenario-wide board here and to the country board through
                // GetCurrentScore.
                Social.ReportScore(toPost, "LEADERBOARD_ID_SCENARIO_0", (bool success) =>
                {
                });
                

                GetCurrentScore(countryID, toPost);
            }
            if (GlobalVars.dm.data.playerD.currentScenario == 1)
            {
                Social.ReportScore(toPost, "LEADERBOARD_ID_SCENARIO_1", (bool success) =>
                {
                });
            }
                
                
		}
	}

    /// <summary>
    /// Times rank lower-is-better: with an old score of 300 a new 250 passes the test and reloads
    /// the entry, while with an old 200 the spinner is simply hidden. The old value was loaded
    /// before this report, so it still reflects the previous best.
    /// </summary>
    void PostScoreToGoogle(long toPost, long oldScore, int countryID)
    {
        Social.ReportScore(toPost, lbIDs[countryID], (bool success) =>
        {
            if (toPost < oldScore || oldScore == 0) //only fetch playerScore+rank if new score is faster or has no old score
            {
                DisplayPlayerScore(countryID, toPost);
            }
            else
            {
                spinner.SetActive(false);
            }
        });
    }

    void GetCurrentScore(int countryID, long toPost)
    {
        if (PlayGamesPlatform.Instance != null && PlayGamesPlatform.Instance.IsAuthenticated())
        {
            // PlayerCentered with a single row fetches only the player's own entry, whose value
            // becomes oldScore.
            PlayGamesPlatform.Instance.LoadScores(lbIDs[countryID], LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (LeaderboardScoreData data) =>
            {
                if (data.Valid) // get old score
                {
                    PostScoreToGoogle(toPost, data.PlayerScore.value, countryID);
                }
                else // no old score
                {
                    // long.MaxValue is passed for a missing score, so any new time is below it and
                    // passes the improvement test.
                    PostScoreToGoogle(toPost, long.MaxValue, countryID);
                }
            });
        }
    }

    public void DisplayPlayerScore(int countryID, long newscore)
    {
        if (PlayGamesPlatform.Instance != null && PlayGamesPlatform.Instance.IsAuthenticated())
        {
            // Reloads the player's entry; valid or not, the callback hides the spinner and ends
            // the PostScore chain.
            PlayGamesPlatform.Instance.LoadScores(lbIDs[countryID], LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (LeaderboardScoreData data) =>
            {
                if (data.Valid)
                {
                    spinner.SetActive(false);
                }
                else
                {
                    spinner.SetActive(false);
                }
            });
        }
    }

    public void GetScores(int countryID, TextMeshProUGUI names, TextMeshProUGUI scores, GameObject panel)
	{
        if (PlayGamesPlatform.Instance != null && PlayGamesPlatform.Instance.IsAuthenticated())
        {
            // The panel opens whether or not the player is signed in; only the text it shows
            // differs.
            panel.SetActive(true);
            
            names.text = Loca.GetString("general.loadingscores");
            scores.text = string.Empty;
            string getNames = string.Empty;
            string getScores = string.Empty;
            List<string> userIds = new List<string>();
            
            // Declared outside the callback so the nested LoadUsers callback can walk the same
            // scores.
            IScore[] countryScores = null;

            // Load global leaderboards
            PlayGamesPlatform.Instance.LoadScores(lbIDs[countryID], LeaderboardStart.TopScores, 10, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (LeaderboardScoreData data) =>
            {
                if (data.Valid)
                {
                    countryScores = data.Scores;
                    foreach (IScore score in countryScores)
                    {
                        userIds.Add(score.userID);
                    }

                    if (userIds.Count == 0)
                    {
                        names.text = Loca.GetString("general.noscores");
                        
                    }
                    else
                    {
                        // User names come from a second asynchronous lookup, and both text fields
                        // are written only when it returns.
                        Social.LoadUsers(userIds.ToArray(), (users) =>
                        {
                            // users[i] is read by the score's position, so this relies on
                            // LoadUsers returning users in the order of the ids passed.
                            int i = 0;
                            foreach (IScore score in countryScores)
                            {
                                // Rows 0, 1 and 2 get the first, second and third sprites, later
                                // rows the rest sprite; each row adds one name line and one time
                                // line so the two columns stay aligned.
                                if (i < 11)
                                {
                                    if (i == 0)
                                    {
                                        getNames += "<sprite name=\":first:\"> " + users[i].userName + "\n";
                                    }
                                    if (i == 1)
                                    {
                                        getNames += "<sprite name=\":second:\"> " + users[i].userName + "\n";
                                    }
                                    if (i == 2)
                                    {
                                        getNames += "<sprite name=\":third:\"> " + users[i].userName + "\n";
                                    }
                                    if (i > 2 && i < 10)
                                    {
                                        getNames += "<sprite name=\":rest:\"> " + users[i].userName + "\n";
                                    }

                                    if (i == 10)
                                    {
                                        getNames += "<sprite name=\":rest:\"> " + users[i].userName;
                                        getScores += Utility.FormatSeconds((int)score.value);
                                    }

                                    if (i < 10)
                                    {
                                        getScores += Utility.FormatSeconds((int)score.value) + "\n";
                                    }

                                    i++;
                                }
                                
                            }
                            names.text = getNames;
                            scores.text = getScores;
                        });
                    }
                }
                else
                {
                    names.text = Loca.GetString("general.noscores");
                }
            });
        }
        else
        {
            panel.SetActive(true);
            names.text = Loca.GetString("general.noscores");
        }
	}
}
