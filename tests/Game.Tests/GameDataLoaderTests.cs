/*
 * Checks two loader paths: reading a named table's JSON from the project's Assets folder into a
 * list of row objects, where an unknown table leaves its list empty, and copying a dictionary's
 * entries onto a new object, converting number types and answering null for null input.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameDataLoaderTests
{
    [Fact]
    public void ATableFileMapsOntoItsRowClassAndAMissingTableAddsNothing()
    {
        // Climbs five parent folders from the test assembly's folder to reach Assets; this must be
        // set before any load runs.
        Application.dataPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(GameDataLoaderTests).Assembly.Location), "..", "..", "..", "..", "..", "Assets");
        GameDataLoader loader = new GameDataLoader();
        List<unitData> units = new List<unitData>();
        List<unitData> none = new List<unitData>();

        // Stepping the returned enumerator to its end with MoveNext runs the whole load at once,
        // with no engine driving it.
        for (var e = loader.LoadAssetBundleJSONFile("unitData", units); e.MoveNext();) { }
        for (var e = loader.LoadAssetBundleJSONFile("noSuchTable", none); e.MoveNext();) { }

        unitData hero = units.Find(u => u.uniqueID == "ud_0_03");
        Assert.Equal("Hero", hero.cardType);
        Assert.Contains(units, u => u.uniqueID == "ud_1_01");
        Assert.Empty(none);
    }

    [Fact]
    public void ADictionaryMapsOntoAnObjectConvertingItsNumbers()
    {
        // The numbers arrive as double, long and int; for example 3.0 must land as level 3.
        var data = new Dictionary<string, object>
        {
            { "uniqueID", "ud_1_01" }, { "level", 3.0 }, { "owned", 12L }, { "skinIndex", 1 }
        };

        CardCollectionInfo card = GameDataLoader.DictionaryToObject<CardCollectionInfo>(data);

        Assert.Equal(3, card.level);
        Assert.Equal(12, card.owned);
        Assert.Equal("ud_1_01", card.uniqueID);
        Assert.Null(GameDataLoader.DictionaryToObject<CardCollectionInfo>(null));
    }
}
