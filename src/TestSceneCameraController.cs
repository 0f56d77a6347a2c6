using UnityEngine;
using UnityEngine.EventSystems;

public class TestSceneCameraController : CameraController
{
    public override void PlaceCamera(int width, int height, int padding, float xOffset, float zOffset)
    {
        //positions camera pointing down at 45 degrees from a specific height at the center of the platform
        //Assumes that the parent is centered correctly     

        float Y = GridMakerConstants.cameraControllerHeight;
        // Centres on the middle cell rather than the edge; for example, width 5 and cellSize 2
        // give x = 4.
        float x = (width - 1) * GridMakerConstants.cellSize / 2f;
        float z = (height - 1) * GridMakerConstants.cellSize / 2f;

        // At 45 degrees, sqrt(r² − Y²) equals Y. For example, Y = 10 gives r ≈ 14.14, so the
        // camera sits 10 back from the centre.
        float r = Y / Mathf.Sin(45 * Mathf.Deg2Rad);
        float zVector = z - Mathf.Sqrt(Mathf.Pow(r, 2) - Mathf.Pow(Y, 2));

        Camera.main.transform.SetPositionAndRotation(
            new Vector3(x + xOffset, Y, zVector + zOffset),
            Quaternion.Euler(45, 0, 0)
            );

        // The larger grid side drives both the zoom and the drift limit.
        float N = Mathf.Max(width, height);

        Camera.main.orthographicSize = N + padding;

        basePos = transform.position;
        maxDrift = N * 0.8f;
    }   
}
