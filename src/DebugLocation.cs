/*
 * Binds a debug panel to the LocationManager singleton. Two buttons start and stop location
 * updates, one toggle mirrors the fake-GPS confirmation flag, and a second toggle plus two input
 * fields drive a fake debug position. Each control is seeded from the manager before its listener
 * is attached, so the seeding writes nothing back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Lambda
{
	public class DebugLocation : MonoBehaviour
	{
		public Text m_isEnableByUser;
		public Text m_lat;
		public Text m_lon;
		public Text m_status;
		public Button m_getLocationButton;
		public Button m_startLocationButton;
		public Button m_stopLocationButton;

		public Toggle m_faleGPSToggle;
		public Toggle m_fakeLocationToggle;
		public InputField m_latitudeInputField;
		public InputField m_longitudeInputField;

		void Start()
		{
			m_startLocationButton.onClick.AddListener(() => { LocationManager.getInstance.StartLoaction();});
			m_stopLocationButton.onClick.AddListener(() => { LocationManager.getInstance.StopLocation();});

			m_faleGPSToggle.isOn = LocationManager.getInstance.IsFakeLocationConfirmationEnabled;
			m_faleGPSToggle.onValueChanged.AddListener((isOn) => 
			{ 
				if(LocationManager.getInstance.IsFakeLocationConfirmationEnabled != isOn)
				{
					LocationManager.getInstance.IsFakeLocationConfirmationEnabled = isOn;
				}
			});

			m_latitudeInputField.text = LocationManager.getInstance.DebugLatitude.ToString();
			m_longitudeInputField.text = LocationManager.getInstance.DebugLongitude.ToString();
			// Typed coordinates are applied only while fake-location debug mode is on. float.Parse
			// throws on text that is not a number for the current culture, including an empty
			// field.
			m_latitudeInputField.onEndEdit.AddListener((string text)=>
			{
				if(LocationManager.getInstance.IsFakeLocationDebugModeEnabled)
				{
					LocationManager.getInstance.DebugLatitude = float.Parse(text);
				}
			});
			m_longitudeInputField.onEndEdit.AddListener((string text)=>
			{
				if(LocationManager.getInstance.IsFakeLocationDebugModeEnabled)
				{
					LocationManager.getInstance.DebugLongitude = float.Parse(text);
				}
			});

			m_fakeLocationToggle.isOn = LocationManager.getInstance.IsFakeLocationDebugModeEnabled;
			m_fakeLocationToggle.onValueChanged.AddListener((bool isOn) => 
			{ 
				if(LocationManager.getInstance.IsFakeLocationDebugModeEnabled != isOn)
				{
					// Switching debug mode either way copies both fields into the manager, so a
					// position typed while the mode was off takes effect as soon as it is turned
					// on.
					LocationManager.getInstance.IsFakeLocationDebugModeEnabled = isOn;
					LocationManager.getInstance.DebugLatitude = float.Parse(m_latitudeInputField.text);
					LocationManager.getInstance.DebugLongitude = float.Parse(m_longitudeInputField.text);
				}
			});
		}

		void Update()
		{
		}
	}

}
