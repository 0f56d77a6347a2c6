/*
 * Moves the camera found by FetchCamera with the arrow keys at camSpeedMult units per second. Up
 * and left move along x, right and down along z. Only the first pressed key in the check order
 * applies each frame.
 */
using UnityEngine;

public class MainCameraController : MonoBehaviour
{
    private Camera mainCam = null;
    [SerializeField] private float camSpeedMult = 1f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing moves until FetchCamera has found a camera.
        if (mainCam == null)
        {
            return;
        }

        if (Input.GetKey(KeyCode.UpArrow))
        {
            Vector3 prevCamPos = mainCam.transform.position;
            mainCam.transform.position = new Vector3(prevCamPos.x + (camSpeedMult * Time.deltaTime), prevCamPos.y, prevCamPos.z);
        } else if (Input.GetKey(KeyCode.RightArrow))
        {
            Vector3 prevCamPos = mainCam.transform.position;
            mainCam.transform.position = new Vector3(prevCamPos.x , prevCamPos.y, prevCamPos.z + (camSpeedMult * Time.deltaTime));
        } else if (Input.GetKey(KeyCode.LeftArrow))
        {
            Vector3 prevCamPos = mainCam.transform.position;
            mainCam.transform.position = new Vector3(prevCamPos.x + (-camSpeedMult * Time.deltaTime), prevCamPos.y, prevCamPos.z);
        } else if (Input.GetKey(KeyCode.DownArrow))
        {
            Vector3 prevCamPos = mainCam.transform.position;
            mainCam.transform.position = new Vector3(prevCamPos.x , prevCamPos.y, prevCamPos.z + (-camSpeedMult * Time.deltaTime));
        }
    }

    public void FetchCamera()
    {
        // Takes the first Camera object Unity finds. If none exists, mainCam stays null and Update
        // does nothing.
        mainCam = FindFirstObjectByType<Camera>();
    }
}
