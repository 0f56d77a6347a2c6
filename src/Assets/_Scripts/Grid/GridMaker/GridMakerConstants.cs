/// <summary>
/// Shared sizes for grid cells and camera height, plus the button labels that other code compares
/// against.
/// </summary>
public class GridMakerConstants
{
    // Map/Cell Sizing
    public const int cellSize = 2;
    public const int cameraControllerHeight = 10;
    public const float floorLevel = 1.5f;
    
    // UI Updates
    public const string save = "SAVE";
	public const string publish = "PUBLISH";
    public const string edit = "EDIT";
}
