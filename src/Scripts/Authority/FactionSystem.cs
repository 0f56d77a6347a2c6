/// <summary>
/// Contract that exposes one settable integer faction value.
/// </summary>
public interface IFactionSystem {
    public int Faction { get; set; }
}
