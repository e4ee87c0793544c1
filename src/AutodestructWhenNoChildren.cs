/*
 * Watches an effect parent every frame. Once it has no children, it runs the end callback once and
 * destroys itself. This happens even on the first Update if it starts empty.
 */
using System;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// エフェクトの親：子（パーティクル）がすべて消えたら終了コールバックを呼んで自分も消える
	/// </summary>
	public class AutodestructWhenNoChildren : MonoBehaviour
	{
		private Action m_endCallBack;

		public void SetEndCallBack(Action callback)
		{
			m_endCallBack = callback;
		}

		void Update()
		{
			if (transform.childCount > 0)
			{
				return;
			}
			Action callback = m_endCallBack;
			// The callback is cleared before it runs, because the Update calls that can still come
			// before Destroy takes effect must not call it again.
			m_endCallBack = null;
			if (callback != null)
			{
				callback();
			}
			Destroy(gameObject);
		}
	}
}
