using UnityEngine;

/// <summary>
/// Singleton that pans the main camera with the arrow keys. Movement stays within a square of
/// maxDrift around the position recorded by PlaceCamera.
/// </summary>
public class CameraController : MonoBehaviour
{
    [SerializeField] private float camSpeedMult = 4f;
    public static CameraController Instance { get; set; }
    private Camera maincam = null;
    protected Vector3 basePos = Vector3.zero;
    protected float maxDrift = 0f;

    private void Awake()
    {
        // Only the first instance survives. Later copies destroy their own GameObject, so Instance
        // and maincam always come from the first one.
        if (Instance != null)
        {
            Debug.Log("More that one MainGameplayController");
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            maincam = Camera.main;
        }
    }

    private void Update() { }

    private void FixedUpdate()
    {
        // Only allowing arrow keys movement for now, using legacy input system
        float hMove = Input.GetAxisRaw("Horizontal");
        float vMove = Input.GetAxisRaw("Vertical");
        // With no key held the camera is left exactly where it is.
        if (hMove == 0.0f && vMove == 0.0f) {
            return;
        }

        // Apply new camera position with some mouse controller drift
        Vector3 prevCamPos = maincam.transform.position;
        // Inside FixedUpdate, Time.deltaTime is the fixed timestep, so the speed is camSpeedMult
        // units per second. For example, 4 * 0.02 gives 0.08 units per step.
        float newX = prevCamPos.x + (hMove * camSpeedMult * Time.deltaTime);
        float newZ = prevCamPos.z + (vMove * camSpeedMult * Time.deltaTime);

        // clamp the x and z positions but keep the y the same.
        float clampedX = Mathf.Clamp(newX, basePos.x - maxDrift, basePos.x + maxDrift);
        float clampedZ = Mathf.Clamp(newZ, basePos.z - maxDrift, basePos.z + maxDrift);

        // Y is taken from basePos, not from the previous position. Until PlaceCamera runs, basePos
        // and maxDrift are zero, so any movement lands on the origin.
        maincam.transform.position = new Vector3(clampedX, basePos.y, clampedZ);
    }

    public virtual void PlaceCamera(int width, int height, int padding, float xOffset, float zOffset)
    {
        // We want to position the camera 10 units vertically above 
        float yPosition = GridMakerConstants.cameraControllerHeight;

        // center of the board in 's' unlike above's centerbaord in its
        float halfWidth = ((width - 1) * GridMakerConstants.cellSize) / 2.0f;
        // The centre of cells 0..n-1 spaced cellSize apart. For example, width 8 and cellSize 2
        // give (7 * 2) / 2 = 7.
        float halfHeight = ((height - 1) * GridMakerConstants.cellSize) / 2.0f;

        // Pythag to find camera's z distance from the center of the grid
        float camZDist = yPosition / Mathf.Sin(Mathf.PI/4);

        // we are making a sqaure, we just need one height and one size
        float zPosition = halfHeight - Mathf.Sqrt(Mathf.Pow(camZDist, 2) - Mathf.Pow(yPosition, 2));

        // Set the transform here
        maincam.transform.SetPositionAndRotation(new Vector3(halfWidth + xOffset, yPosition, zPosition + zOffset), Quaternion.Euler(45.0f, 0, 0));

        // finally, set the orthographicSize to the longest axis
        float bestSize = Mathf.Max(width, height);

        // Padding so that objects on the screen don't touch inner walls
        Camera.main.orthographicSize = bestSize + padding;

        // Set drifting positions for the camera
        basePos = transform.position;
        // For example, an 8x6 board gives max(6.4, 4.8) = 6.4 units of drift each way.
        maxDrift = Mathf.Max(width * 0.8f, height * 0.8f);
    }
}
