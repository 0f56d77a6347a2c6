/*
 * Drives the grid maker and the lobby's map list through the menu, checking the result from three
 * sides: the cells standing in the scene, the labels and sliders, and the maps kept through
 * MongoMapApi. Cells reads a cell's grid coordinate back from its world position and tells walls
 * from floor by height, while Board lists every coordinate a board of the given size should have.
 * Both sort the same way, so a test compares them as plain arrays. OpenMaker stores maps before
 * the maker opens, so they are in its list from the start.
 */
using System.Collections.Generic;
using System.Linq;
using Realms;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests : GameTest
{
    /// <summary>
    /// Single fails when no label or more than one label has this name.
    /// </summary>
    private static string Label(string name) => UnityPlayer.Live<TMP_Text>().Single(t => t.gameObject.name == name).text;

    private static string[] Labels(string name) => UnityPlayer.Live<TMP_Text>().Where(t => t.gameObject.name == name).Select(t => t.text).ToArray();

    // The cells standing on the board (floor, y 0) or on it (walls), as "x,y".
    private static string[] Cells(bool walls) => UnityPlayer.Live<GridCell>()
        .Where(c => c.GetType() == typeof(GridCell) && c.transform.position.y > 1 == walls)
        .Select(c => $"{c.transform.position.x / GridMakerConstants.cellSize},{c.transform.position.z / GridMakerConstants.cellSize}")
        .OrderBy(p => p).ToArray();

    /// <summary>
    /// Board(2, 2) gives "0,0", "0,1", "1,0", "1,1".
    /// </summary>
    private static string[] Board(int width, int height) =>
        (from x in Enumerable.Range(0, width) from y in Enumerable.Range(0, height) select $"{x},{y}").OrderBy(p => p).ToArray();

    // Menu, then maps stored through the game's MongoMapApi before the grid maker opens.
    private static void OpenMaker(params MapModel[] maps)
    {
        UnityPlayer.Boot("menu");
        foreach (MapModel map in maps)
        {
            MongoMapApi.Instance.WriteToMapsCollection(map.ToGridMap());
        }
        Play("press CustomizeMap", "wait 0.1");
    }

    /// <summary>
    /// Six wide and five high, with walls at 1,1 and 4,2.
    /// </summary>
    private static MapModel Arena() => new MapModel("", "Arena", 6, 5, new List<GridPosition> { new GridPosition(1, 1), new GridPosition(4, 2) });

    [Fact]
    public void NewGridFollowsTheSliders()
    {
        OpenMaker();
        Play("press NewMap");
        // A new map starts as a 4 by 4 board with no walls.
        Assert.Equal(Board(4, 4), Cells(false));

        Play("slide Width 6", "slide Height 3");
        Assert.Equal(Board(6, 3), Cells(false));
        Assert.Equal("WIDTH: 6", Label("WidthLabel"));
    }

    [Fact]
    public void ClicksAddAndRemoveWallsWhichKeepToTheBoard()
    {
        OpenMaker();
        Play("press NewMap", "click 1 1", "click 3 2", "click 0 3");
        Assert.Equal(new[] { "0,3", "1,1", "3,2" }, Cells(true));
        Assert.Contains("ClearWalls", UnityPlayer.Show());

        // The second click on 1,1 removes that wall; lowering the height to 3 drops the wall at
        // 0,3, now off the board, from the scene and from the controller's obstacles alike.
        Play("click 1 1", "slide Height 3");
        Assert.Equal(new[] { "3,2" }, Cells(true));
        Assert.Equal(new[] { new GridPosition(3, 2) }, GridMakerController.Instance.GetObstacles());

        Play("press ClearWalls");
        Assert.Empty(Cells(true));
        // The ClearWalls button is shown only while there are walls.
        Assert.DoesNotContain("ClearWalls", UnityPlayer.Show());
    }

    [Fact]
    public void PublishedMapIsStoredListedAndThereAfterARestart()
    {
        OpenMaker();
        Play("press Back", "press CustomizeMap", "wait 0.1");
        Play("press NewMap", "slide Width 6", "slide Height 5", "click 1 1", "type MapName Arena", "press Publish");

        Map stored = MongoMapApi.Instance.GetMaps().Single();
        Assert.Equal(("Arena", 6, 5), (stored.MapName, stored.Width, stored.Height));
        Assert.Equal((1, 1), (stored.ObstaclePositions.Single().X, stored.ObstaclePositions.Single().Y));
        Assert.Equal(GridMakerConstants.save, Label("PublishLabel"));
        Assert.Equal(new[] { "6 x 5" }, Labels("ExistingMapSize"));

        // The state is reset while the persistent data folder stays, so the map listed next comes
        // from what was stored.
        PlayerLoop.Reset();
        Realm.Reset();
        OpenMaker();
        Assert.Equal(new[] { "Arena" }, Labels("ExistingMapName"));
        Assert.Equal(new[] { "6 x 5" }, Labels("ExistingMapSize"));
    }

    [Fact]
    public void EditedMapIsOnTheGridAndItsChangesAreSaved()
    {
        OpenMaker(Arena());
        Play("press EditArena");
        Assert.Equal(Board(6, 5), Cells(false));
        Assert.Equal(new[] { "1,1", "4,2" }, Cells(true));
        Assert.Equal("Arena", UnityPlayer.Live<TMP_InputField>().Single().text);
        Assert.Equal(GridMakerConstants.save, Label("PublishLabel"));

        Play("click 1 1", "click 0 4", "press Publish");
        Map stored = MongoMapApi.Instance.GetMaps().Single();
        // 1,1 is removed and 0,4 added, so the stored walls are 4,2 then 0,4.
        Assert.Equal(new int?[] { 4, 0 }, stored.ObstaclePositions.Select(p => p.X));

        // The wall at 5,0 is not published, yet opening the map again stores it, giving three
        // walls.
        Play("wait 0.1", "click 5 0", "press EditArena");
        Assert.Equal(3, MongoMapApi.Instance.GetMaps().Single().ObstaclePositions.Count);
    }

    [Fact]
    public void EditedMapSetsTheSlidersSoClearedWallsKeepItsSize()
    {
        OpenMaker(Arena());
        Play("press EditArena");
        // Editing sets the sliders to the map's size, so clearing its walls and publishing still
        // stores 6 by 5.
        Assert.Equal(new[] { 6f, 5f }, UnityPlayer.Live<Slider>().Select(s => s.value));

        Play("press ClearWalls", "press Publish");
        Map stored = MongoMapApi.Instance.GetMaps().Single();
        Assert.Equal((6, 5, 0), (stored.Width, stored.Height, stored.ObstaclePositions.Count));
    }

    [Fact]
    public void DeletedMapLeavesTheListAndResetsTheEditorIfEdited()
    {
        OpenMaker(Arena(), new MapModel("", "Pit", 3, 3, new List<GridPosition>()));
        // Deleting a map other than the one being edited leaves the editor on Arena.
        Play("press EditArena", "press DeletePit", "wait 0.1");
        Assert.Equal(new[] { "Arena" }, Labels("ExistingMapName"));
        Assert.Equal("Arena", UnityPlayer.Live<TMP_InputField>().Single().text);

        // Deleting the edited map resets the maker to an empty 4 by 4 board, an empty name and the
        // publish label.
        Play("press DeleteArena", "wait 0.1");
        Assert.Empty(MongoMapApi.Instance.GetMaps());
        Assert.Empty(Labels("ExistingMapName"));
        Assert.Equal(Board(4, 4), Cells(false));
        Assert.Empty(Cells(true));
        Assert.Equal(("", GridMakerConstants.publish), (UnityPlayer.Live<TMP_InputField>().Single().text, Label("PublishLabel")));
        Assert.Equal(new[] { 4f, 4f }, UnityPlayer.Live<Slider>().Select(s => s.value));
    }

    [Fact]
    public void LobbySettingsListTheStoredMapsAndATileSelectsOne()
    {
        UnityPlayer.Boot("menu");
        MongoMapApi.Instance.WriteToMapsCollection(Arena().ToGridMap());
        MongoMapApi.Instance.WriteToMapsCollection(new MapModel("", "Pit", 3, 3, new List<GridPosition>()).ToGridMap());
        Play("press EnterLobby", "press Host", "press Maps");
        Assert.Equal(new[] { "Arena", "Pit" }, Labels("MapTileName"));
        Assert.Equal(new[] { "6 x 5", "3 x 3" }, Labels("MapTileSize"));
        // The first stored map is selected before any tile is pressed.
        Assert.Equal("Selected: Arena", Label("SelectedMap"));

        Play("press MapTilePit");
        Assert.Equal("Selected: Pit", Label("SelectedMap"));
        Play("press HostLobby", "wait 0.1");
        // Hosting the lobby closes the map list, so no tiles remain.
        Assert.Empty(UnityPlayer.Live<MapListTileController>());
    }
}
