/*
 * Orbits m_camera around m_lookAt. While the joystick is pressed, its x input adds to yaw and its
 * z input adds to pitch, and LateUpdate places the camera m_distance behind that rotation. At zero
 * angles the camera sits at the target plus (0, 0, -10).
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TestFreeCameraControll : MonoBehaviour
{
	public VirtualJoystick m_cameraJoystick;
	public Camera m_camera;
	public Transform m_lookAt;

	private float m_currentX;
	private float m_currentY;

	public float m_distance = 10.0f;
	private float m_sensivityX = 3.0f;
	private float m_sensivityY = 1f;

	void Update()
	{
		if (m_cameraJoystick.isPointer)
		{
			m_currentX += m_cameraJoystick.InputDirection.x * m_sensivityX;
			m_currentY += m_cameraJoystick.InputDirection.z * m_sensivityY;
		}
		else
		{

		}
	}

	void LateUpdate()
	{
		Vector3 dir = new Vector3(0, 0, -m_distance);
		Quaternion rotation = Quaternion.Euler(m_currentY, m_currentX, 0);
		m_camera.transform.position = m_lookAt.position + rotation * dir;
		m_camera.transform.LookAt(m_lookAt);
	}
}
