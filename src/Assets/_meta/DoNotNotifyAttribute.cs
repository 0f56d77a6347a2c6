/*
 * An empty, sealed marker attribute visible only inside its assembly.
 */
using System;

namespace PropertyChanged
{
    internal sealed class DoNotNotifyAttribute : Attribute
    {
    }
}
