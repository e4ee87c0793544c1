using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
	/// <summary>
	/// Full-screen black fader. It starts opaque: a scene fades in when it starts and out before it
	/// changes.
	/// </summary>
	public class Fade : MonoBehaviour
	{
		const float DefaultTime = 0.5f;

		Image m_image;
		Coroutine m_running;

		/// <summary>
		/// Makes the fader under the given canvas, or as a canvas of its own when there is none.
		/// </summary>
		public static Fade init(Canvas parent)
		{
			var obj = new GameObject("Fade");
			if (parent != null)
			{
				obj.transform.SetParent(parent.transform, false);
				obj.transform.SetAsLastSibling();
			}
			else
			{
				Canvas canvas = obj.AddComponent<Canvas>();
				canvas.renderMode = RenderMode.ScreenSpaceOverlay;
				canvas.sortingOrder = short.MaxValue;
			}
			Fade fade = obj.AddComponent<Fade>();
			fade.m_image = obj.AddComponent<Image>();
			fade.m_image.rectTransform.anchorMin = Vector2.zero;
			fade.m_image.rectTransform.anchorMax = Vector2.one;
			fade.m_image.rectTransform.offsetMin = Vector2.zero;
			fade.m_image.rectTransform.offsetMax = Vector2.zero;
			fade.m_image.color = Color.black;
			return fade;
		}

		/// <summary>
		/// Darkens the screen over time seconds (a negative time takes the default), then calls callback.
		/// </summary>
		public void fadeout(Action callback, float time = -1f)
		{
			run(1f, callback, time);
		}

		/// <summary>
		/// Clears the screen over time seconds (a negative time takes the default), then calls callback.
		/// </summary>
		public void fadein(Action callback, float time = -1f)
		{
			run(0f, callback, time);
		}

		void run(float alpha, Action callback, float time)
		{
			gameObject.SetActive(true);
			if (m_running != null)
			{
				StopCoroutine(m_running);
			}
			m_running = StartCoroutine(fadeCR(alpha, callback, time < 0f ? DefaultTime : time));
		}

		IEnumerator fadeCR(float alpha, Action callback, float time)
		{
			float from = m_image.color.a;
			m_image.raycastTarget = true;
			for (float t = 0f; t < time; t += Time.unscaledDeltaTime)
			{
				setAlpha(Mathf.Lerp(from, alpha, t / time));
				yield return null;
			}
			setAlpha(alpha);
			m_image.raycastTarget = alpha > 0f;
			m_running = null;
			if (callback != null)
			{
				callback();
			}
		}

		void setAlpha(float alpha)
		{
			Color color = m_image.color;
			color.a = alpha;
			m_image.color = color;
		}
	}
}
