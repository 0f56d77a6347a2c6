/*
 * Drives the main menu with scripted Play commands and checks three behaviours. A typed name is
 * stored in PlayerInformation and still appears after a player-loop reset and a fresh boot. An
 * empty name is replaced by Welbevex followed by digits. Animations queued on
 * MainGameplayController run one after another, each starting only once the previous coroutine
 * ends.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void TypedNameEntersTheLobbyMenuAndIsThereNextStart()
    {
        UnityPlayer.Boot("menu");
        Play("type PlayerNameField Alice", "press EnterLobby");

        Assert.Equal("Alice", PlayerInformation.PlayerName);
        Assert.Equal("lobbyMenu", SceneManager.GetActiveScene().name);

        Play("press Back");
        Assert.Equal("menuScreen", SceneManager.GetActiveScene().name);
        // Resetting the loop and booting the menu again shows that the stored name is put back
        // into the only live input field on a fresh start.
        PlayerLoop.Reset();
        UnityPlayer.Boot("menu");
        Assert.Equal("Alice", UnityPlayer.Live<TMP_InputField>().Single().text);
    }

    [Fact]
    public void EmptyNameGetsAGeneratedName()
    {
        UnityPlayer.Boot("menu");
        Play("press EnterLobby");

        Assert.Matches("^Welbevex[0-9]+$", PlayerInformation.PlayerName);
    }

    /// <summary>
    /// Waits in game time, then records Time.time, so the test can measure when each queued
    /// animation finished.
    /// </summary>
    private static IEnumerator Mark(float seconds, System.Collections.Generic.List<float> at)
    {
        yield return new WaitForSeconds(seconds);
        at.Add(Time.time);
    }

    [Fact]
    public void QueuedAnimationsRunOneAfterAnotherInGameTime()
    {
        UnityPlayer.Boot("menu");
        Play("join", "join", "as 1 ready", "as 2 ready", "wait 1");
        var done = new System.Collections.Generic.List<float>();
        float start = Time.time;

        MainGameplayController.Instance.EnqueueSequentialAnimation(Mark(1f, done));
        MainGameplayController.Instance.EnqueueSequentialAnimation(Mark(0.5f, done));
        // At 0.9 s the 1 s mark has not fired yet. After another second both have, the second
        // about 0.5 s after the first, so it began only when the first ended.
        UnityPlayer.Wait(0.9f);
        Assert.Empty(done);
        UnityPlayer.Wait(1f);

        Assert.Equal(2, done.Count);
        Assert.InRange(done[0] - start, 1f, 1.2f);
        Assert.InRange(done[1] - done[0], 0.5f, 0.7f);
    }
}
