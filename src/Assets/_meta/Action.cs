using System;


/// <summary>
/// Enum class for add, update, delete action in CRUD process
/// </summary>
public enum Action
{
    /// <summary>
    /// Values are implicit, so reordering members changes their numbers; DELETE is 0.
    /// </summary>
    DELETE,
    UPDATE, 
    ADD
}
