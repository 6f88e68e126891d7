using System;

// The base of every save format: the loader reads the version first.
[Serializable]
public class Data
{
    public float version;
}
