/*
 * Contract that pairs entry and encore ids with lookups for their action objects.
 */
using UnityEngine;

public interface IEntryEncoreSystem {
    public int EntryId { get; set; }
    public int EncoreId { get; set; }

    public IEntry GetEntryAction();
    public IEncore GetEncoreAction();
}
