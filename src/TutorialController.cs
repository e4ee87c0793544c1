using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lambda.Net;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// Shows the tutorial masks (highlights over the button to tap next) and slides (picture pages)
	/// of tutorials the user has not finished, and saves tutorial steps.
	/// A tutorial is unfinished while its status is zero or above; finished statuses are negative.
	/// </summary>
	public class TutorialController : MonoBehaviour
	{
		const string MaskBundle = "tutorial/mask";

		static TutorialController s_instance;

		List<GameObject> m_masks = new List<GameObject>();

		/// <summary>
		/// Made on first use, on an overlay canvas of its own that lives across scenes.
		/// </summary>
		public static TutorialController instance
		{
			get
			{
				if (s_instance == null)
				{
					var obj = new GameObject("TutorialController");
					DontDestroyOnLoad(obj);
					Canvas canvas = obj.AddComponent<Canvas>();
					canvas.renderMode = RenderMode.ScreenSpaceOverlay;
					canvas.sortingOrder = short.MaxValue - 1;
					s_instance = obj.AddComponent<TutorialController>();
				}
				return s_instance;
			}
		}

		static bool isActive(TUTORIAL pTutorialKey)
		{
			return GameManager.getInstance.user.TutorialStatus(pTutorialKey) >= 0;
		}

		/// <summary>
		/// Shows the mask of the given tutorial step, records the step as the user's status, then
		/// hands the mask to pActiveCollider. The mask stays until hideTutorialMask.
		/// </summary>
		public IEnumerator showTutorialMask(TUTORIAL pTutorialKey, int pPlusSize, Action<GameObject> pActiveCollider = null)
		{
			if (!isActive(pTutorialKey))
			{
				// The callers turn their input off before asking for a mask and back on in pActiveCollider: with the
				// tutorial done it runs at once, with no mask.
				if (pActiveCollider != null)
				{
					pActiveCollider(null);
				}
				yield break;
			}
			string maskName = string.Format("{0}_{1}", pTutorialKey, pPlusSize);
			ResourceOperation ro = ResourceManager.load<GameObject>(MaskBundle, maskName);
			while (!ro.isDone)
			{
				yield return null;
			}
			GameObject prefab = ro.isError ? null : ro.asset<GameObject>();
			GameObject mask = prefab != null ? Instantiate(prefab, transform, false) : new GameObject(maskName);
			mask.transform.SetParent(transform, false);
			m_masks.Add(mask);
			GameManager.getInstance.user.setTutorialStatus(pTutorialKey, pPlusSize);
			if (pActiveCollider != null)
			{
				pActiveCollider(mask);
			}
		}

		public void hideTutorialMask()
		{
			foreach (GameObject mask in m_masks)
			{
				if (mask != null)
				{
					Destroy(mask);
				}
			}
			m_masks.Clear();
		}

		/// <summary>
		/// Shows the slide pages of the given tutorial step and waits until the player closes them;
		/// pEndAction runs then, or at once when the step has no slide. Closing the slide of the
		/// tutorial's last step (the highest of its TUTORIAL_*_STEP values) finishes the tutorial.
		/// </summary>
		public IEnumerator showTutorialSlide(TUTORIAL pTutorialKey, int pPlusWidth = 0, Action pEndAction = null)
		{
			bool isClosed = false;
			TutorialImageObject slide = null;
			if (isActive(pTutorialKey))
			{
				slide = TutorialImageObject.create(transform, pTutorialKey, pPlusWidth, () => { isClosed = true; });
			}
			while (slide != null && !isClosed)
			{
				yield return null;
			}
			Type steps = typeof(TUTORIAL).Assembly.GetType("Lambda.TUTORIAL_" + pTutorialKey + "_STEP");
			if (isClosed && steps != null && pPlusWidth == Enum.GetValues(steps).Cast<int>().Max())
			{
				saveTutorialStep(pTutorialKey, -1);
			}
			if (pEndAction != null)
			{
				pEndAction();
			}
		}

		/// <summary>
		/// Keeps the step in the user's tutorial status and sends it to the server.
		/// </summary>
		public void saveTutorialStep(TUTORIAL pTutorialKey, int step)
		{
			GameManager.getInstance.user.setTutorialStatus(pTutorialKey, step);
			StartCoroutine(APICall.SetTutorialStatus(null, pTutorialKey, step));
		}
	}
}
