using System.Collections.Generic;
using Fusion;

public static class FusionServerCustomProperties
{
    /// <summary>
    /// The session properties a dedicated server starts with: it is idle.
    /// </summary>
    public static Dictionary<string, SessionProperty> GetDefaultServerProperties()
    {
        return new Dictionary<string, SessionProperty>()
        {
            { ServerPropertyDictionaryKeys.ServerIdleStatus, 0 }
        };
    }
}
