/*
 * Boots the testing scene or the menu to check four things. The console spawns units through the
 * testing controller, and the gameplay camera has a fixed pitch, aim and pan limit. The testing
 * scene's camera responds to free-fly W and to arrow keys.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The developers' testing scene and the cameras.
public class TestingSceneTests : GameTest
{
    [Fact]
    public void ConsoleSpawnsAUnitThroughTestingMainControllerAndRunsItsEntry()
    {
        UnityPlayer.Boot("testing");
        Play("type ConsoleField SPAWN 2 2 4", "key Return", "wait 1");

        // Single() fails unless exactly one unit exists after the spawn.
        WelbevexCharacterController unit = UnityPlayer.Live<WelbevexCharacterController>().Single();
        Assert.Equal((4, 100), (unit.CharacterId, unit.Faction));
        Assert.Equal(new GridPosition(2, 2), unit.GetGridPosition());
        Assert.Equal(Occupant.Character, PathfindingController.Instance.GetOccupantOnGridPrimitive(new GridPosition(2, 2)));
        Assert.Equal(1, unit.EntryCount);

        // A second spawn on the now occupied cell still empties the console field.
        Play("type ConsoleField SPAWN 2 2 4", "key Return", "wait 0.1");
        Assert.Contains("ConsoleField=\"\"", UnityPlayer.Show());
    }

    [Fact]
    public void GameplayCameraLooksAtTheBoardAndPansWithinItsDrift()
    {
        UnityPlayer.Boot("menu");
        Play("join", "join");

        // 8x8 cells of size 2: the middle is 7,7; GridController places the camera 1 nearer (z offset -1).
        Transform camera = Camera.main.transform;
        // Follows the camera's forward ray down to the plane y = 0. The distance along the ray is
        // the height divided by the downward part of forward.
        Vector3 ground = camera.position + camera.forward * (camera.position.y / -camera.forward.y);
        Assert.Equal(45f, camera.eulerAngles.x, 3);
        Assert.Equal(0f, Vector3.Distance(new Vector3(7f, 0f, 6f), ground), 3);

        // A hundred right-arrow presses push the camera to its limit: x stops at 7 + 8 × 0.8 =
        // 13.4, with height 10 and z -4.
        Play(Enumerable.Repeat("key RightArrow", 100).ToArray());
        Assert.Equal(0f, Vector3.Distance(new Vector3(7f + 8 * 0.8f, 10f, -4f), camera.position), 3);
    }

    [Fact]
    public void FreeFlyCameraMovesForwardWithW()
    {
        UnityPlayer.Boot("testing");
        Transform camera = Camera.main.transform;
        Vector3 start = camera.position;

        Play("key W", "wait 0.02");
        // The expected displacement is forward × 0.02 after the 0.02 s wait, and the 45° pitch is
        // unchanged.
        Assert.Equal(0f, Vector3.Distance(start + camera.forward * 0.02f, camera.position), 4);
        Assert.Equal(45f, camera.eulerAngles.x, 3);
    }

    [Fact]
    public void ArrowKeyMovesTheTestingCameraAStepFromItsPlace()
    {
        UnityPlayer.Boot("testing");
        Transform camera = Camera.main.transform;
        Vector3 start = camera.position;

        Play("key UpArrow");
        // An up-arrow press moves only z, by a step between 0.01 and 0.5.
        Assert.Equal((start.x, start.y), (camera.position.x, camera.position.y));
        Assert.InRange(camera.position.z - start.z, 0.01f, 0.5f);
    }
}
