// A remote player's client: `as PLAYER ready|end|draw|card SLOT X,Y…|move X,Y X,Y|attack X,Y X,Y|special X,Y [X,Y]`
// sends the RPC that FusionGameplayPlayerController sends for the local player.
using System.Linq;
using Fusion;
using UnityEngine;

public static class RemotePlayer
{
    public static void Send(int player, string[] words)
    {
        MainGameplayController game = MainGameplayController.Instance;
        GridPositionFusion[] cells = words.Skip(words[0] == "card" ? 2 : 1).Select(Cell).ToArray();
        GridPositionFusion[] targets = cells.Skip(1).ToArray();
        switch (words[0])
        {
            case "ready":
                game.RPC_PlayerControllerReadyCheck(player);
                break;
            case "end":
                game.RPC_EndTurn(player);
                break;
            case "draw":
                game.RPC_DrawCard(player);
                break;
            case "card":
                game.RPC_PlayCard(player, cells, int.Parse(words[1]));
                break;
            case "move":
                game.RPC_MoveUnit(Unit(cells[0]), targets, player);
                break;
            case "attack":
                game.RPC_AttackUnit(Unit(cells[0]), targets, player);
                break;
            case "special":
                game.RPC_SpecialUnit(Unit(cells[0]), targets, player);
                break;
            default:
                Debug.LogError("Unknown remote command: " + string.Join(' ', words));
                break;
        }
    }

    private static GridPositionFusion Cell(string xy)
    {
        string[] parts = xy.Split(',');
        return new GridPositionFusion(int.Parse(parts[0]), int.Parse(parts[1]));
    }

    // The unit the player picked: its NetworkObject, as the local client passes the selected character's Object.
    private static NetworkObject Unit(GridPositionFusion at)
    {
        return PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(new GridPosition(at)).NetworkObjectReference;
    }
}
