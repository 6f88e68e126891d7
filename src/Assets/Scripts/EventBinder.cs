using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

// The event data that the server hands back builds only what SerializeEvents writes: EventData, its list and the events.
public class EventBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        // List<BaseEvent> does not come from the game's assembly, so the GetType lookup below
        // would not find it.
        if (typeName == typeof(List<BaseEvent>).FullName)
        {
            return typeof(List<BaseEvent>);
        }
        // An unknown name gives null here, which passes neither check and throws.
        Type type = typeof(EventData).Assembly.GetType(typeName);
        if (type == typeof(EventData) || typeof(BaseEvent).IsAssignableFrom(type))
        {
            return type;
        }
        throw new SerializationException("Not an event type: " + typeName);
    }
}
