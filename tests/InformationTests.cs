using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

// Information is static: its tests must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class InformationTests
{
    private static void LoadContext()
    {
        Information.Initialize();
        Information.Context = JSONObject.Parse("{\"title\": \"My Palace\", \"etbr\": {\"Hall\": \"The hall\", \"Library\": \"Books\"}}");
    }

    [Fact]
    public void InitializeResetsStateAndFindsPalace()
    {
        GameObject palace = new GameObject("Palace");
        LoadContext();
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
        Assert.Equal("My_Palace", Information.PalaceName);
        Information.Context = JSONObject.Parse("{\"title\": \"x\", \"etbr\": {\"Hall\": \"The hall\"}}");
        Assert.Equal(1, Information.NumberEtbr);
        Information.Initialize();
        Assert.Equal("", Information.PalaceName);
    }

    [Fact]
    public void StationsAreNumberedFromOneInJsonOrder()
    {
        LoadContext();
        Assert.Equal("Library", Information.GetName(2));
        Assert.Equal("Books", Information.GetDescription(2));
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
        Assert.Equal("Etbr3Cube1", Information.AddCubeOnEtbr(first, "u1", 3));
        Information.CurrentIndex = 3;
        Assert.Equal("Etbr3Cube2", Information.AddCubeOnCurrentEtbr(second, "u2"));
        Assert.Equal(2, Information.NumberCubeForCurrentIndex());
        Assert.Equal(0, Information.NumberCubeForIndex(1));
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
}
