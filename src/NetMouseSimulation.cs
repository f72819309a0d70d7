/*
 * Tab toggles a desktop look mode that locks the cursor and rotates this transform from the
 * Horizontal and Vertical axes.
 */
using UnityEngine;

public class NetMouseSimulation : MonoBehaviour {

    public bool simulate;
    public float sensitivity = 5f;

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Tab))
        {
            simulate = !simulate;
            Cursor.lockState = simulate ? CursorLockMode.Locked : CursorLockMode.None;
        }

        if (simulate)
        {
            float x = Input.GetAxis("Horizontal");
            float y = -Input.GetAxis("Vertical");
            // unscaledDeltaTime keeps looking working while Time.timeScale is 0.
            transform.Rotate(new Vector3(y, x, 0) * sensitivity * Time.unscaledDeltaTime);
            // Rebuilding the rotation with Z zeroed strips the roll that builds up from combined
            // pitch and yaw.
            var temp = transform.rotation.eulerAngles;
            transform.rotation = Quaternion.Euler(new Vector3(temp.x, temp.y, 0));
        }
    }
}
