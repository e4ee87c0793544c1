/*
 * Tracks whether the title screen accepts a tap, which becomes true when Timeline control stops,
 * and hides the tap prompt on request when it is set to be shown.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace Lambda
{
	public class TitleTapStartController : MonoBehaviour, ITimeControl
	{
		public bool m_tapOK;

		[SerializeField]
		private GameObject _titleTapTextObject;

		[SerializeField]
		private bool _isViewTapText;

		public bool IsTapOK
		{
			get
			{
				return m_tapOK;
			}
			set
			{
				m_tapOK = value;
			}
		}

		public bool isViewTapText
		{
			set
			{
				_isViewTapText = value;
			}
		}

		private void Start()
		{
			m_tapOK = false;
		}

		private void Update()
		{
		}

		public void SetTime(double time)
		{
		}

		public void OnControlTimeStart()
		{
		}

		/// <summary>
		/// Timeline calls this when the controlling clip ends, so taps are accepted from then on.
		/// </summary>
		public void OnControlTimeStop()
		{
			m_tapOK = true;
		}

		public void HideTitleTapText()
		{
			if (_isViewTapText && _titleTapTextObject != null)
			{
				_titleTapTextObject.SetActive(false);
			}
		}
	}
}
