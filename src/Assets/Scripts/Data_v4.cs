using System;

// The save format of version 1.3: kept with BinaryFormatter in the local file and with JsonUtility in the cloud
// (the events travel apart as EventData, JsonUtility cannot keep their subclasses).
[Serializable]
public class Data_v4 : Data
{
    public Player_Data_v2 playerD;
    public Country_Data[] countryD;
    public Card_Data cardD;
    /// <summary>
    /// Play time as TimeSpan ticks of 100 ns each, so one hour is 36,000,000,000.
    /// </summary>
    public long playedTicks;
    public long playedIndex;

    // kept in ticks: JsonUtility (the cloud save) writes no TimeSpan
    public TimeSpan playedTime { get { return new TimeSpan(playedTicks); } set { playedTicks = value.Ticks; } }

    public Data_v4()
    {
        version = 1.3f;
    }

    // An older Data_v4 keeps its content under the new version. A bare Data holds nothing but its version:
    // the cast throws and the loader reports the save as broken.
    public void UpdateVersion(Data old)
    {
        Data_v4 older = (Data_v4)old;
        playerD = older.playerD;
        countryD = older.countryD;
        cardD = older.cardD;
        playedTime = older.playedTime;
        playedIndex = older.playedIndex;
        version = 1.3f;
    }
}
