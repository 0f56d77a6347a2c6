/*
 * Contract for a player's networked name and player-level flags that block movement, attack,
 * special and player actions, plus a countered flag.
 */
using Fusion;

public interface IPlayer {
    public NetworkString<_32> PlayerName { get; set; }
    public NetworkBool MovementBlockedPlayer { get; set; }
    public NetworkBool AttackBlockedPlayer { get; set; }
    public NetworkBool SpecialBlockedPlayer { get; set; }
    public NetworkBool PlayerActionBlockedPlayer { get; set; }
    public NetworkBool PlayerActionCounteredPlayer { get; set; }
}
