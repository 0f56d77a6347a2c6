using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class CardTests : GameTest
{
    private readonly ITestOutputHelper output;
    public CardTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void Scratch()
    {
        StartLocalMatch();
        var me = Controller(1);
        me.ServerSidePlayerDeck.Insert(0, 1);
        Play("key Z", "wait 0.5");
        int index = 5;
        Play($"press Hand{me.PlayerCardHandPositions[index]}");
        var lit = UnityPlayer.Live<GridCell>().Where(c => c.GetComponentInChildren<MeshRenderer>().material.name != "null").ToList();
        output.WriteLine("lit " + lit.Count + " " + string.Join(" ", lit.Select(c => c.transform.position)));
        Play("click 3 3", "wait 1");
        output.WriteLine(string.Join(",", me.PlayerHand.ToArray()) + " stamina " + me.CurrentStamina);
        var unit = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(new GridPosition(3, 3)).WelbevexCharacterController;
        output.WriteLine("unit " + unit?.Name + " faction " + unit?.Faction + " " + unit?.MovementBlockedCharacter + unit?.AttackBlockedCharacter);
        Play("click 3 3");
        output.WriteLine(UnityPlayer.Show());
        Play("press EndTurn", "wait 1", "as 2 end", "wait 1");
        output.WriteLine("unit " + unit?.Name + " faction " + unit?.Faction + " " + unit?.MovementBlockedCharacter + unit?.AttackBlockedCharacter);
        Play("click 3 3", "click 3 4", "wait 2");
        output.WriteLine(UnityPlayer.Show());
    }
}
