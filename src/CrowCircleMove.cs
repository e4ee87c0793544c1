/*
 * Each frame spins this object about Y by an angle that grows by rotateSpeed degrees per frame,
 * and places m_crow at local X = distance.
 */
using UnityEngine;

public class CrowCircleMove : MonoBehaviour
{


    // Start is called before the first frame update

    public float angle = 0.0f;
    public GameObject m_crow;
    public float distance = 0f;
    [Range(-180, 180)]
    public float rotateSpeed = 0.0f;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        angle += rotateSpeed;

        m_crow.transform.localPosition = new Vector3(distance, m_crow.transform.localPosition.y, m_crow.transform.localPosition.z);
        transform.rotation = Quaternion.Euler(0f, angle, 0f);
        // Rotate adds angle on top of the Euler rotation just set, so the yaw is twice angle;
        // angle 30 gives 60 degrees.
        transform.Rotate(Vector3.up, angle);

        if (angle > 360)
        {
            angle = angle - 360;
        }
        else if(angle < -360)
        {
            angle = angle + 360;
        }
    }
}
