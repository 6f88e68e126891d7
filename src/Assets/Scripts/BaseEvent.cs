/*
 * Serializable event records that share a type tag and a timestamp. Each subclass sets its own
 * type string in its constructor and adds the ids or flags that event carries, so a serialized
 * instance names its subclass through the type field.
 */
using System;

[Serializable]
public class BaseEvent
{
    /// <summary>
    /// Assigned by each subclass constructor; a plain BaseEvent leaves it null.
    /// </summary>
    public string type;
    /// <summary>
    /// Not set by any constructor here, so it stays 0 until a caller assigns it.
    /// </summary>
    public long timeStamp;
}

[Serializable]
public class AIAttackEvent : BaseEvent
{
    public AIAttackEvent()
    {
        type = "aiattack";
    }
    public int attackerID;
    public bool postponed;
}

[Serializable]
public class BonusCMDEvent : BaseEvent
{
    public BonusCMDEvent()
    {
        type = "bonusCMD";
    }
    public int countryID;
}

[Serializable]
public class BuildEvent : BaseEvent
{
    public BuildEvent()
    {
        type = "build";
    }
    public int unitID;
    public int countryID;
    public bool building;
}


[Serializable]
public class CMDEvent : BaseEvent
{
    public CMDEvent()
    {
        type = "cmd";
    }
    public int addPoints;
}

[Serializable]
public class DevelopmentEvent : BaseEvent
{
    public DevelopmentEvent()
    {
        type = "develop";
    }
    public int countryID;
}

[Serializable]
public class SpyEvent : BaseEvent
{
    public SpyEvent()
    {
        type = "spy";
    }
    public int id;
}

[Serializable]
public class StartArmyEvent : BaseEvent
{
    public StartArmyEvent()
    {
        type = "startarmy";
    }
    public int countryID;
}

[Serializable]
public class TroopLossEvent : BaseEvent
{
    public TroopLossEvent()
    {
        type = "trooploss";
    }
    public int countryID;
}
