/*
 * Registers Map and Map_ObstaclePositions as the default Realm schema types.
 */
using Realms.Schema;

internal class RealmModuleInitializer
{
    [Realms.Preserve]
    public static void Initialize()
    {
       RealmSchema.AddDefaultTypes(new[] { typeof(Map), typeof(Map_ObstaclePositions) });
    }
}
