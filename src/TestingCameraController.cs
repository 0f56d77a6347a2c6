using UnityEngine;

/// <summary>
/// A free-fly camera: WASD moves it, Space and C move it up and down, right mouse rotates, and left
/// shift halves planar speed.
/// </summary>
public class TestingCameraController : MonoBehaviour
{
    [SerializeField] private float mouseSensitivity = 1.0f;
    [SerializeField] private float cameraSpeed = 1.0f;
    [SerializeField] private Transform mainTransform;
    private float xMouseRot = 0.0f;
    private float yMouseRot = 0.0f;

    private InputSpace userInput;
    
    
    private void Awake() 
    {
        //Sets the mouse rotation values with the default rotation of the camera when it readys
        xMouseRot = transform.eulerAngles.y;
        // Pitch is rotation about X, so it feeds the first Euler argument when it is applied in
        // FixedUpdate.
        yMouseRot = transform.eulerAngles.x;
        
        //sets up the input to the class
        userInput = new InputSpace();
    }
    
    private void Update() 
    {

        //fetches input from keys
        if(Input.GetKey(KeyCode.W)){
            userInput.w = 1.0f;
        }
        if(Input.GetKey(KeyCode.A)){
            userInput.a = -1.0f;
        }
        if(Input.GetKey(KeyCode.S)){
            userInput.s = -1.0f;
        }
        if(Input.GetKey(KeyCode.D)){
            userInput.d = 1.0f;
        }

        if(Input.GetKey(KeyCode.Space))
        {
            userInput.up = 1.0f;
        }

        if(Input.GetKey(KeyCode.C))
        {
            userInput.down = -1.0f;
        }

        #region Movement Logic
        //When the right mouse button is held, given mouse movement rotate the camera
        if(Input.GetKey(KeyCode.Mouse1)){
            // The rotation is scaled by deltaTime, so mouseSensitivity is in degrees per second
            // per unit of axis input.
            xMouseRot += Input.GetAxis("Mouse X") * mouseSensitivity * Time.deltaTime;
            yMouseRot += -Input.GetAxis("Mouse Y") * mouseSensitivity * Time.deltaTime;
        }
        #endregion

        //When the left shift button is pressed, speed modifier is applied
        if(Input.GetKey(KeyCode.LeftShift))
            userInput.InputMultiplier(0.5f);
        
    }
    /// <summary>
    /// Input is consumed and cleared here. If several fixed steps run in one frame, only the first
    /// moves the camera. Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
    /// </summary>
    private void FixedUpdate() 
    {
        //does calculations for movement
        float front = userInput.w + userInput.s;
        float sideways = userInput.a + userInput.d;
        float vertical = userInput.up + userInput.down;

        //applies them to the game view.
        mainTransform.position += mainTransform.forward * front * Time.deltaTime * cameraSpeed;
        mainTransform.position += mainTransform.right * sideways * Time.deltaTime * cameraSpeed;
        mainTransform.position += mainTransform.up * vertical * Time.deltaTime * cameraSpeed;
        mainTransform.rotation = Quaternion.Euler(yMouseRot, xMouseRot, 0);
        // Clearing here means held keys must be re-read by Update before the next fixed step.
        userInput.ResetInput();
    }

}
/// <summary>
/// a, s and down store negative values, so summing each pair gives the direction.
/// </summary>
internal class InputSpace
{
    public float w;
    public float a;
    public float s;
    public float d;
    public float up;
    public float down;
    

    public void ResetInput()
    {
        w = 0;
        a = 0;
        s = 0;
        d = 0;
        up = 0;
        down = 0;
    }

    /// <summary>
    /// Scales only the planar keys; up and down keep full speed.
    /// </summary>
    public void InputMultiplier(float value)
    {
        w *= value;
        a *= value;
        s *= value;
        d *= value;
    }
}
