namespace Lambda.UGUILibrary
{
	using System;
	using System.Collections;
	using UnityEngine;

	/// <summary>
	/// Base of the popups: a popup is made from its prefab under a parent, scales up after its
	/// ready coroutine, and on close scales down, then is destroyed (isAutoDestroy) or hidden for
	/// Reopen.
	/// </summary>
	public class UIPopupBase : MonoBehaviour
	{
		const float AnimTime = 0.15f;
		const float HiddenScale = 0.01f;

		/// <summary>
		/// Destroy the popup when it closes instead of hiding it.
		/// </summary>
		public bool isAutoDestroy = false;

		Action m_onCloseCompleteCallback = null;
		Action m_onShowFinished = null;
		bool m_isClosing = false;

		public static T CreatePopup<T>(string prefabPath, Transform parent, int siblingIndex = 0, Vector3 localPos = default(Vector3), bool autoSetSiblingIndex = true, bool setParentLayer = false)
			where T : UIPopupBase
		{
			GameObject prefab = Resources.Load<GameObject>(prefabPath);
			T popup = InstantiatePref<T>(prefab, parent, localPos, Vector3.one * HiddenScale, Vector3.zero, setParentLayer);
			if (autoSetSiblingIndex)
			{
				popup.transform.SetAsLastSibling();
			}
			else
			{
				popup.transform.SetSiblingIndex(siblingIndex);
			}
			return popup;
		}

		protected static T InstantiatePref<T>(GameObject prefab, Transform parent, Vector3 localPos, Vector3 localScale, Vector3 localEulerAngles, bool setParentLayer)
			where T : UIPopupBase
		{
			GameObject obj = Instantiate(prefab, parent, false);
			obj.transform.localPosition = localPos;
			obj.transform.localScale = localScale;
			obj.transform.localEulerAngles = localEulerAngles;
			if (setParentLayer && parent != null)
			{
				foreach (Transform t in obj.GetComponentsInChildren<Transform>(true))
				{
					t.gameObject.layer = parent.gameObject.layer;
				}
			}
			return obj.GetComponent<T>();
		}

		IEnumerator Start()
		{
			yield return OnStartReadyCR();
			yield return show();
		}

		/// <summary>
		/// Runs before the popup is shown; subclasses set up their parts here.
		/// </summary>
		public virtual IEnumerator OnStartReadyCR()
		{
			yield break;
		}

		IEnumerator show()
		{
			yield return scaleAnimation(Vector3.one);
			OnShowFinished_Default();
		}

		protected virtual void OnShowFinished_Default()
		{
			if (m_onShowFinished != null)
			{
				Action onShowFinished = m_onShowFinished;
				m_onShowFinished = null;
				onShowFinished();
			}
		}

		public virtual void OnClose(GameObject button = null)
		{
			if (m_isClosing)
			{
				return;
			}
			m_isClosing = true;
			StartCoroutine(close());
		}

		IEnumerator close()
		{
			yield return scaleAnimation(Vector3.one * HiddenScale);
			m_isClosing = false;
			if (isAutoDestroy)
			{
				Destroy(gameObject);
			}
			else
			{
				gameObject.SetActive(false);
			}
			if (m_onCloseCompleteCallback != null)
			{
				m_onCloseCompleteCallback();
			}
		}

		/// <summary>
		/// Shows a closed (hidden) popup again: pReinitAction runs first, pOnShowFinished after the
		/// show animation.
		/// </summary>
		public virtual void Reopen(Action pReinitAction = null, Action pOnShowFinished = null)
		{
			gameObject.SetActive(true);
			if (pReinitAction != null)
			{
				pReinitAction();
			}
			m_onShowFinished = pOnShowFinished;
			StartCoroutine(show());
		}

		public virtual void setOnCloseCompleteCallback(Action onCloseCompleteCallback)
		{
			m_onCloseCompleteCallback = onCloseCompleteCallback;
		}

		IEnumerator scaleAnimation(Vector3 to)
		{
			Vector3 from = transform.localScale;
			for (float t = 0f; t < AnimTime; t += Time.unscaledDeltaTime)
			{
				transform.localScale = Vector3.Lerp(from, to, t / AnimTime);
				yield return null;
			}
			transform.localScale = to;
		}
	}
}
