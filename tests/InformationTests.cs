using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Boomlagoon.JSON;
using UnityEngine;
using VRKeys;
using Xunit;

// Information is static: its tests must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests the static Information class on the stub engine, so each test sets or resets the state it
/// relies on. The constructor points Application.persistentDataPath at a fresh temporary directory,
/// so backups and images land there, and Dispose deletes it. LoadContext supplies a two-station
/// palace, and the helpers build a Browser, write images as file: URIs, and read a cube's texture
/// bytes back.
/// </summary>
public class InformationTests : IDisposable
{
    public InformationTests()
    {
        // xUnit builds a new instance for every test, so each test starts with an empty directory.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
    }

    public void Dispose()
    {
        Directory.Delete(Application.persistentDataPath, true);
    }

    private static void LoadContext()
    {
        Information.Initialize();
        // Members keep document order: "Hall" is station 1 and "Library" is station 2.
        Information.Context = JSONObject.Parse("{\"title\": \"My Palace\", \"etbr\": {\"Hall\": \"The hall\", \"Library\": \"Books\"}}");
    }

    [Fact]
    public void InitializeResetsStateAndFindsPalace()
    {
        GameObject palace = new GameObject("Palace");
        LoadContext();
        // Gives Initialize something to clear, which the last assertion checks.
        Information.AddCubeOnEtbr(new GameObject("cube"), "u", 1);
        Information.State = "playing";
        Information.Initialize();
        Assert.Equal("menu", Information.State);
        Assert.Same(palace, Information.Palace);
        Assert.Equal(0, Information.NumberEtbr);
        Assert.Equal(0, Information.NumberCubeForIndex(1));
    }

    [Fact]
    public void ContextCountsStationsAndNamesPalace()
    {
        LoadContext();
        Assert.Equal(2, Information.NumberEtbr);
        // The space in the title becomes an underscore.
        Assert.Equal("My_Palace", Information.PalaceName);
        Information.Context = JSONObject.Parse("{\"title\": \"x\", \"etbr\": {\"Hall\": \"The hall\"}}");
        Assert.Equal(1, Information.NumberEtbr);
        Information.Initialize();
        // Without a Context after Initialize, the name is empty.
        Assert.Equal("", Information.PalaceName);
    }

    [Fact]
    public void StationsAreNumberedFromOneInJsonOrder()
    {
        LoadContext();
        Assert.Equal("Library", Information.GetName(2));
        Assert.Equal("Books", Information.GetDescription(2));
        // Indexes past the count, index 0 and an empty etbr object each give their own error
        // string.
        Assert.Equal("Error", Information.GetName(3));
        Assert.Equal("Error 03.1", Information.GetDescription(0));
        Information.Context = JSONObject.Parse("{\"title\": \"x\", \"etbr\": {}}");
        Assert.Equal("Error 03.2", Information.GetDescription(1));
    }

    [Fact]
    public void CubesAndUrlsStayAlignedPerStation()
    {
        LoadContext();
        GameObject first = new GameObject("a"), second = new GameObject("b");
        // Station 3 is beyond the two in the context, yet it still gets a container.
        Assert.Equal("Etbr3Cube1", Information.AddCubeOnEtbr(first, "u1", 3));
        Information.CurrentIndex = 3;
        Assert.Equal("Etbr3Cube2", Information.AddCubeOnCurrentEtbr(second, "u2"));
        Assert.Equal(2, Information.NumberCubeForCurrentIndex());
        Assert.Equal(0, Information.NumberCubeForIndex(1));
        // Cubes and URLs are appended in the same order, so index n of one matches index n of the
        // other.
        Assert.Equal(new[] { first, second }, Information.CubeContainer["EtbrCubeContainer3"]);
        Assert.Equal(new[] { "u1", "u2" }, Information.CubesUrls["EtbrCubeContainer3"]);
    }

    [Fact]
    public void HideAndShowAllCubes()
    {
        LoadContext();
        GameObject first = new GameObject("a"), second = new GameObject("b");
        Information.AddCubeOnEtbr(first, "u1", 1);
        Information.AddCubeOnEtbr(second, "u2", 2);
        Information.DesactivateAllCubes();
        Assert.False(first.activeSelf || second.activeSelf);
        Information.ActivateAllCubes();
        Assert.True(first.activeSelf && second.activeSelf);
    }

    [Fact]
    public void TeleportOnlyWithMenuAndBrowserClosed()
    {
        // Both flags are set explicitly because static values persist from earlier tests, and they
        // are reset at the end.
        Information.MenuOpen = false;
        Information.BrowserOpen = false;
        Assert.True(Information.CanTeleport);
        Information.MenuOpen = true;
        Assert.False(Information.CanTeleport);
        Information.MenuOpen = false;
        Information.BrowserOpen = true;
        Assert.False(Information.CanTeleport);
        Information.BrowserOpen = false;
    }

    private static Browser MakeBrowser()
    {
        Browser browser = new GameObject("Browser").AddComponent<Browser>();
        browser.browserCube = new GameObject("Cube");
        browser.browserCube.AddComponent<Renderer>();
        return browser;
    }

    private static string WriteImage(string name, byte[] bytes)
    {
        string path = Path.Combine(Application.persistentDataPath, name);
        File.WriteAllBytes(path, bytes);
        // The WWW stub downloads this file: URI with WebClient.
        return new Uri(path).AbsoluteUri;
    }

    private static byte[] TextureOf(GameObject cube)
    {
        return ((Texture2D)cube.GetComponent<Renderer>().material.mainTexture).GetRawTextureData();
    }

    [Fact]
    public void SetTextureOnCubePutsImageOnCube()
    {
        string url = WriteImage("image.png", new byte[] { 1, 2, 3 });
        GameObject cube = new GameObject("cube");
        cube.AddComponent<Renderer>();
        // Parameters go as URL, then cube; the texture is loaded once this call returns.
        MakeBrowser().SetTextureOnCube(new object[] { url, cube });
        Assert.Equal(new byte[] { 1, 2, 3 }, TextureOf(cube));
    }

    [Fact]
    public void SaveThenLoadRestoresPalace()
    {
        // One-byte images, 1 and 2, show which file a loaded texture came from.
        string first = WriteImage("a.png", new byte[] { 1 });
        string second = WriteImage("b.png", new byte[] { 2 });
        LoadContext();
        Information.etbrUrl = "palace.json";
        Information.palaceMapName = "Map";
        // Each cube's transform depends on i, so a misplaced restore fails the comparison.
        GameObject[] cubes = { new GameObject("a"), new GameObject("b"), new GameObject("c") };
        for (int i = 0; i < cubes.Length; i++)
        {
            cubes[i].transform.localPosition = new Vector3(i, 2, 3);
            cubes[i].transform.localScale = new Vector3(1, i + 2, 1);
            cubes[i].transform.rotation = new Quaternion(0, 0, i, 1);
        }
        Information.AddCubeOnEtbr(cubes[0], first, 1);
        Information.AddCubeOnEtbr(cubes[1], second, 2);
        Information.AddCubeOnEtbr(cubes[2], first, 2);
        Information.SavePalaceInformation();

        Information.Initialize();
        // Cleared so that the assertions show the values come back from the backup.
        Information.etbrUrl = Information.palaceMapName = null;
        Browser browser = MakeBrowser();
        Assert.Equal("Map", Information.LoadPalaceInformation("My_Palace", browser));
        Assert.Equal(2, Information.NumberEtbr);
        Assert.Equal("palace.json", Information.etbrUrl);
        Assert.Equal(new[] { first }, Information.CubesUrls["EtbrCubeContainer1"]);
        Assert.Equal(new[] { second, first }, Information.CubesUrls["EtbrCubeContainer2"]);
        // Station 1 followed by station 2 reproduces the add order a, b, c, matching cubes[i].
        List<GameObject> loaded = new List<GameObject>(Information.CubeContainer["EtbrCubeContainer1"]);
        loaded.AddRange(Information.CubeContainer["EtbrCubeContainer2"]);
        Assert.Equal(3, loaded.Count);
        for (int i = 0; i < cubes.Length; i++)
        {
            Assert.Equal(cubes[i].transform.localPosition, loaded[i].transform.localPosition);
            Assert.Equal(cubes[i].transform.localScale, loaded[i].transform.localScale);
            Assert.Equal(cubes[i].transform.rotation, loaded[i].transform.rotation);
            // i % 2 + 1 gives 1, 2, 1: cubes a and c used the first image and b used the second.
            Assert.Equal(new byte[] { (byte)(i % 2 + 1) }, TextureOf(loaded[i]));
        }
        // A name with no backup file gives "Error".
        Assert.Equal("Error", Information.LoadPalaceInformation("Other_Palace", browser));
    }

    [Fact]
    public void BackupOfAnotherTypeIsRefused()
    {
        Directory.CreateDirectory(Application.persistentDataPath + "/backup");
        using (FileStream file = File.Create(Application.persistentDataPath + "/backup/Other"))
        {
            // A backup holding a Dictionary instead of a SavedPalace makes the load throw
            // SerializationException rather than return "Error".
            new BinaryFormatter().Serialize(file, new Dictionary<string, string> { { "a", "b" } });
        }
        Information.Initialize();
        Assert.Throws<SerializationException>(() => Information.LoadPalaceInformation("Other", MakeBrowser()));
    }
}
