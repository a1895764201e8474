// Stand-in for the MouseLook script of Unity's Standard Assets: turns its transform around y with the mouse.
using UnityEngine;

public class MouseLook : MonoBehaviour
{
    public float sensitivityX = 15F;

    void Update()
    {
        transform.yAngle += Input.GetAxis("Mouse X") * sensitivityX;
    }
}
