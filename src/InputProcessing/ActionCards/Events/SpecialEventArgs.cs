/*
 * Event data for special actions; carries no values.
 */
using System;
using Fusion;

public class SpecialEventArgs : EventArgs
{
    public SpecialEventArgs()
    {
    }
}
