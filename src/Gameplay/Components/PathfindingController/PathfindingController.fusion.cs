/*
 * Declares the controller's networked state: a 512-slot cell array, a 16-slot player slot array
 * with a change callback, and the map width and height. CopyBackingFieldsToState and
 * CopyStateToBackingFields move values between this state and plain backing fields. The
 * DefaultForProperty offsets place the arrays and integers at 0 to 511, 512 to 527, 528 and 529,
 * which is 530 slots in all.
 */
using Fusion;

[NetworkBehaviourWeaved(530)]
public partial class PathfindingController : NetworkBehaviour {
  /// <summary>
  /// The local A* node grid is not networked. It is filled only by Setup on the peer that calls it.
  /// </summary>
  private GridObject[,] pathNodeList;
  
  /// <summary>
  /// Flat cell array indexed x * mapHeight + y, so mapWidth * mapHeight must not exceed 512.
  /// </summary>
  [Networked, Capacity(512)]
  private NetworkArray<PathNodeFusion> pathNodeFusionList { get; }
  
  /// <summary>
  /// 16 player slots. Any change to them calls OnPlayerNodeListChange.
  /// </summary>
  [Networked(OnChanged = nameof(OnPlayerNodeListChange)), Capacity(8 * 2)]
  private NetworkArray<PathNodeFusion> pathNodeFusionPlayerReservedList { get; }
  
  [Networked]
  private int mapWidth { get; set; }
  
  [Networked]
  private int mapHeight { get; set; }
  
  /// <summary>
  /// Loads the plain backing fields into networked state, initializing both arrays by name.
  /// </summary>
  public override void CopyBackingFieldsToState(bool firstTime) {
    Fusion.NetworkBehaviourUtils.InitializeNetworkArray(pathNodeFusionList, _pathNodeFusionList, nameof(pathNodeFusionList));
    Fusion.NetworkBehaviourUtils.InitializeNetworkArray(pathNodeFusionPlayerReservedList, _pathNodeFusionPlayerReservedList, nameof(pathNodeFusionPlayerReservedList));
    mapWidth = _mapWidth;
    mapHeight = _mapHeight;
  }
  
  /// <summary>
  /// Copies the current networked state back into the plain backing fields, the reverse of
  /// CopyBackingFieldsToState.
  /// </summary>
  public override void CopyStateToBackingFields() {
    Fusion.NetworkBehaviourUtils.CopyFromNetworkArray(pathNodeFusionList, ref _pathNodeFusionList);
    Fusion.NetworkBehaviourUtils.CopyFromNetworkArray(pathNodeFusionPlayerReservedList, ref _pathNodeFusionPlayerReservedList);
    _mapWidth = mapWidth;
    _mapHeight = mapHeight;
  }
  
  /// <summary>
  /// Occupies offsets 0 to 511, directly followed by the 16 player slots at 512.
  /// </summary>
  [DefaultForProperty("pathNodeFusionList", 0, 512)]
  private PathNodeFusion[] _pathNodeFusionList;
  
  [DefaultForProperty("pathNodeFusionPlayerReservedList", 512, 16)]
  private PathNodeFusion[] _pathNodeFusionPlayerReservedList;
  
  [DefaultForProperty("mapWidth", 528, 1)]
  private int _mapWidth;
  
  [DefaultForProperty("mapHeight", 529, 1)]
  private int _mapHeight;
}
