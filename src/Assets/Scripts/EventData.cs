using System;
using System.Collections.Generic;

// The player's events on their own, for the cloud save (BinaryFormatter keeps the event subclasses).
[Serializable]
public class EventData
{
    public List<BaseEvent> events;
}
