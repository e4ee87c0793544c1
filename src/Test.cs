/*
 * Scene bootstrap that waits for the front UI to initialise, then runs initialize and waits on
 * m_bInitComp. Once that is done it starts the UI scene and resets the battle state and game state
 * to NONE.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Lambda
{
	public class Test : MonoBehaviour
	{
		private bool m_bInitComp;

		private void Start()
		{
			GameManager.getInstance.UI.initScene(null);
			StartCoroutine(startMain());
		}

		private IEnumerator startMain()
		{
			while (!GameManager.getInstance.UI.isFrontInitialize)
			{
				yield return null;
			}

			m_bInitComp = false;
			StartCoroutine(initialize());

			while (!m_bInitComp)
			{
				yield return null;
			}

			GameManager.getInstance.UI.startScene(null);
			GameManager.getInstance.state.setBattleState(StateManager.BATTLESTATE.NONE);
			GameManager.getInstance.state.setState(StateManager.STATE.NONE);
		}

		/// <summary>
		/// Sets the completion flag before its first yield, so startMain moves on the next frame.
		/// </summary>
		private IEnumerator initialize()
		{
			m_bInitComp = true;
			yield return null;
		}


		private void Update()
		{
		}


	}
}
