/*
 * Contract that holds an aura both as an id and as an Aura object.
 */
using UnityEngine;

public interface IAuraSystem {
    public int CurrentAuraId { get; set; }
    public Aura CurrentAura { get; set; }

    public bool HasAura();
}
