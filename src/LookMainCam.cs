/*
 * Turns the object to face the main camera around the vertical axis only, once on enable and then
 * every frame.
 */
using UnityEngine;

public class LookMainCam : MonoBehaviour
{
    private void OnEnable()
    {
        Update();
    }

    private void Update()
    {
        Vector3 dirToCam = Camera.main.transform.position - transform.position;
        dirToCam.y = 0;
        transform.rotation = Quaternion.LookRotation(dirToCam);
    }
}
