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
		List<KeyValuePair<TUTORIAL, int>> m_maskSteps = new List<KeyValuePair<TUTORIAL, int>>();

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
		/// The value after step in the tutorial's TUTORIAL_*_STEP enum; -1 (finished) after its last.
		/// </summary>
		static int nextStep(TUTORIAL pTutorialKey, int step)
		{
			Type steps = typeof(TUTORIAL).Assembly.GetType("Lambda.TUTORIAL_" + pTutorialKey + "_STEP");
			return steps == null ? step : Enum.GetValues(steps).Cast<int>().Where(v => v > step).DefaultIfEmpty(-1).Min();
		}

		/// <summary>
		/// A tutorial at the given step goes on to its next step; past its last step it ends, saved as -1.
		/// </summary>
		void moveOn(TUTORIAL pTutorialKey, int step)
		{
			if (GameManager.getInstance.user.TutorialStatus(pTutorialKey) != step)
			{
				return;
			}
			int next = nextStep(pTutorialKey, step);
			if (next < 0)
			{
				saveTutorialStep(pTutorialKey, -1);
			}
			else
			{
				GameManager.getInstance.user.setTutorialStatus(pTutorialKey, next);
			}
		}

		/// <summary>
		/// Shows the mask of the given tutorial step if the tutorial is at that step, then hands the
		/// mask to pActiveCollider. The mask stays until hideTutorialMask.
		/// </summary>
		public IEnumerator showTutorialMask(TUTORIAL pTutorialKey, int pPlusSize, Action<GameObject> pActiveCollider = null)
		{
			if (GameManager.getInstance.user.TutorialStatus(pTutorialKey) != pPlusSize)
			{
				// The callers turn their input off before asking for a mask and back on in pActiveCollider: with the
				// tutorial elsewhere or done it runs at once, with no mask.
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
			m_maskSteps.Add(new KeyValuePair<TUTORIAL, int>(pTutorialKey, pPlusSize));
			if (pActiveCollider != null)
			{
				pActiveCollider(mask);
			}
		}

		/// <summary>
		/// Called by the handler of what the masks point at: the player has tapped through them, so
		/// their tutorials go on from the steps they showed.
		/// </summary>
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
			foreach (KeyValuePair<TUTORIAL, int> shown in m_maskSteps)
			{
				moveOn(shown.Key, shown.Value);
			}
			m_maskSteps.Clear();
		}

		/// <summary>
		/// Shows the slide pages of the given tutorial step and waits until the player closes them;
		/// pEndAction runs then, or at once when the step has no slide. Closing it moves the tutorial
		/// on from that step; the slide of the tutorial's last step (the highest of its TUTORIAL_*_STEP
		/// values) finishes the tutorial.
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
			if (isClosed && nextStep(pTutorialKey, pPlusWidth) < 0)
			{
				saveTutorialStep(pTutorialKey, -1);
			}
			else if (isClosed)
			{
				moveOn(pTutorialKey, pPlusWidth);
			}
			if (pEndAction != null)
			{
				pEndAction();
			}
		}

		/// <summary>
		/// Keeps the step in the user's tutorial status and sends it to the server; a finished
		/// tutorial (below 0) stays finished.
		/// </summary>
		public void saveTutorialStep(TUTORIAL pTutorialKey, int step)
		{
			if (!isActive(pTutorialKey))
			{
				return;
			}
			GameManager.getInstance.user.setTutorialStatus(pTutorialKey, step);
			StartCoroutine(APICall.SetTutorialStatus(null, pTutorialKey, step));
		}
	}
}
