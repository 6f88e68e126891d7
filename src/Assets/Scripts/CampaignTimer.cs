/*
 * Shows how long the campaign has run as eight sprite digits: days, hours, minutes and seconds,
 * two digits each. Start stores the start time on first use, and Update redraws once per second
 * from the stored tick count.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignTimer : MonoBehaviour
{
    public Sprite[] numbers;
    public Image[] digits;


    float delay;
    DataManager dm;

    private void Start()
    {
        dm = GlobalVars.dm;
        if(dm.data.playerD.campaignStarted == 0)
        {
            // Zero marks a campaign with no start time yet, so the first run stamps it with the
            // current ticks.
            dm.data.playerD.campaignStarted = System.DateTime.Now.Ticks;
        }
    }

    private void OnEnable()
    {
        // Makes the first Update after enabling redraw at once.
        delay = 0f;
    }

    // Update is called once per frame
    void Update()
    {
        if (gameObject.activeSelf)
        {
            delay -= Time.deltaTime;
            if (delay <= 0)
            {

                // Ticks are 100-nanosecond units, so dividing by 1000 and then by 10000 gives
                // whole seconds.
                int seconds = Mathf.RoundToInt((System.DateTime.Now.Ticks - dm.data.playerD.campaignStarted) / 1000 / 10000);

                // Example: 93784 seconds splits into 1 day, 2 hours, 3 minutes and 4 seconds,
                // drawn as 01020304.
                int day = Mathf.FloorToInt(seconds / 86400);
                seconds -= day * 86400;
                int hour = Mathf.FloorToInt(seconds / 3600);
                seconds -= hour * 3600;
                int min = Mathf.FloorToInt(seconds / 60);
                seconds -= min * 60;

                string content = day.ToString("00") + hour.ToString("00") + min.ToString("00") + seconds.ToString("00");
                for (int i = 0; i < 8; i++)
                {
                    // Each character picks the sprite at the same index in numbers, which
                    // therefore needs entries 0 to 9.
                    switch (content[i])
                    {
                        case '0':
                            digits[i].sprite = numbers[0];
                            break;
                        case '1':
                            digits[i].sprite = numbers[1];
                            break;
                        case '2':
                            digits[i].sprite = numbers[2];
                            break;
                        case '3':
                            digits[i].sprite = numbers[3];
                            break;
                        case '4':
                            digits[i].sprite = numbers[4];
                            break;
                        case '5':
                            digits[i].sprite = numbers[5];
                            break;
                        case '6':
                            digits[i].sprite = numbers[6];
                            break;
                        case '7':
                            digits[i].sprite = numbers[7];
                            break;
                        case '8':
                            digits[i].sprite = numbers[8];
                            break;
                        case '9':
                            digits[i].sprite = numbers[9];
                            break;
                    }
                }
                // Adding 1 instead of resetting to 1 keeps the one-second rhythm when a frame
                // overshoots.
                delay += 1f;
            }
        }
    }
}
