// Plays the engine's part: sets up what a scene would hold, then calls Information the way the game's
// scripts do. Arguments: the palace JSON file, an image (a path or a URL) and the map name.
using System;
using System.IO;
using Boomlagoon.JSON;
using UnityEngine;
using VRKeys;

// Must exist before Information.Initialize, which looks the palace object up by this name.
new GameObject("Palace");
GameObject prefab = new GameObject("Cube");
// The clones made below copy this Renderer, and each gets a Material of its own, so every cube
// keeps its own texture.
prefab.AddComponent<Renderer>();
Browser browser = new GameObject("Browser").AddComponent<Browser>();
browser.browserCube = prefab;

Information.Initialize();
// Set after Initialize, which would otherwise clear it: NumberEtbr and PalaceName come from this
// Context.
Information.Context = JSONObject.Parse(File.ReadAllText(args[0]));
Information.etbrUrl = args[0];
Information.palaceMapName = args[2];
// Read now because Initialize later empties it; it also names the backup file, so a title "My
// Palace" gives "My_Palace".
string name = Information.PalaceName;
Console.WriteLine("Palace " + name + ", " + Information.NumberEtbr + " stations");
for (int i = 1; i <= Information.NumberEtbr; i++)
{
    Console.WriteLine(i + ". " + Information.GetName(i) + ": " + Information.GetDescription(i));
    // AddCubeOnCurrentEtbr files the cube under this station, returning names like "Etbr2Cube1".
    Information.CurrentIndex = i;
    GameObject cube = (GameObject)MonoBehaviour.Instantiate(prefab, new Vector3(i, 1, 2), new Quaternion(0, 0, 0, 1));
    // The stub coroutine runs synchronously, so the texture is on the cube before it is stored.
    browser.SetTextureOnCube(new object[] { args[1], cube });
    Console.WriteLine("   placed " + Information.AddCubeOnCurrentEtbr(cube, args[1]));
}
Console.WriteLine("CanTeleport, menu closed: " + Information.CanTeleport);
Information.MenuOpen = true;
Console.WriteLine("CanTeleport, menu open: " + Information.CanTeleport);
Information.MenuOpen = false;
Information.DesactivateAllCubes();
Console.WriteLine("Active cubes after hiding: " + CountActive());
Information.ActivateAllCubes();
Console.WriteLine("Active cubes after showing: " + CountActive());
Information.SavePalaceInformation();
Console.WriteLine("Saved " + Application.persistentDataPath + "/backup/" + name);

// Clears every station so that the load below rebuilds them from the backup alone.
Information.Initialize();
Console.WriteLine("Loaded map: " + Information.LoadPalaceInformation(name, browser));
for (int i = 1; i <= Information.NumberEtbr; i++)
{
    // Index 0 exists because the first loop put exactly one cube on each station.
    GameObject cube = Information.CubeContainer["EtbrCubeContainer" + i][0];
    Texture2D texture = (Texture2D)cube.GetComponent<Renderer>().material.mainTexture;
    Console.WriteLine("Station " + i + ": " + Information.NumberCubeForIndex(i) + " cube(s), texture of "
        + texture.GetRawTextureData().Length + " bytes");
}

static int CountActive()
{
    int active = 0;
    foreach (var entry in Information.CubeContainer)
    {
        foreach (var cube in entry.Value)
        {
            if (cube.activeSelf)
            {
                active++;
            }
        }
    }
    return active;
}
