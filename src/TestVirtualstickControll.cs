/*
 * Pushes m_controller with the joystick direction turned into camera space and flattened onto the
 * ground plane.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TestVirtualstickControll : MonoBehaviour
{
	public Camera m_mcamera;
	public Transform m_camTransform;
	public VirtualJoystick m_joystick;
	public Rigidbody m_controller;
	public Vector3 m_loockOffset = new Vector3(0.0f, 1.0f, 0.0f);
	public float m_distance = 5.0f;
	public float m_cameraSpeed = 8.0f;

	private void Update()
	{
		Vector3 input = Vector3.zero;
		if (m_joystick.InputDirection != Vector3.zero)
		{
			input = m_joystick.InputDirection;
		}

		Vector3 movedAmount = m_camTransform.TransformDirection(input);
		movedAmount = new Vector3(movedAmount.x, 0.0f, movedAmount.z);
		// Renormalising keeps the stick's strength after y is dropped. With the camera pitched 30°
		// down, input (0, 0, 1) becomes (0, -0.5, 0.87), then (0, 0, 1), giving a force of (0, 0,
		// 10).
		movedAmount = movedAmount.normalized * input.magnitude;
		m_controller.AddForce(movedAmount * 10.0f);
	}
}
