using System;
using System.Collections.Generic;

/// <summary>
/// What SavePalaceInformation writes to a palace's backup and LoadPalaceInformation reads back.
/// </summary>
[Serializable]
public class SavedPalace
{
    public String palaceName;
    public String etbrUrl;
    public String palaceMapName;
    public int numberEtbr;
    public List<SavedCube> cubeContainer = new List<SavedCube>();
}

/// <summary>
/// One cube: its transform, the URL of its image and the key of the station container it sits in.
/// </summary>
[Serializable]
public class SavedCube
{
    public List<float> position = new List<float>();
    public List<float> scale = new List<float>();
    public List<float> rotation = new List<float>();
    public String url;
    public String container;
}
