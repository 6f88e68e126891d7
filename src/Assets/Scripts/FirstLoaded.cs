/*
 * A ScriptableObject whose constructor registers each new instance as GlobalVars.fl.
 */
using UnityEngine;

public class FirstLoaded : ScriptableObject
{
    public FirstLoaded()
    {
        GlobalVars.fl = this;
    }
}
