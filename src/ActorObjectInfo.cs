/*
 * Sits on a unit model and links touches and damage feedback back to the owning Actor. search
 * walks up from the touched object to find it. setDamage flashes the meshes' _TintColor white for
 * 0.1 s, and SetDead sets the tint to black for good. m_isDead blocks touches and flashes until
 * Init clears it.
 */
using System.Collections;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// アクターのモデル（見た目）に付く情報。タッチされたオブジェクトから持ち主のアクターを引き、
	/// モデルのメッシュ、アニメーション、NavMeshObstacleの大きさを持つ。
	/// </summary>
	public class ActorObjectInfo : MonoBehaviour
	{
		/// <summary>持ち主のアクター</summary>
		public Actor actor;
		/// <summary>モデルの種類（扉はアクターとしては城の扱い）</summary>
		public ACTORTYPE actorType;

		[Header("Model")]
		public GameObject[] meshObjects;
		public GameObject unitModelObject;
		public Animation unitModelAnim;
		public Animator animator;
		public SoldierCustomComponent unitSoldierCustom;
		public CanvasGroup m_canvasGroup;

		/// <summary>移動先として狙う位置</summary>
		public Vector3 hitPosition;

		[Header("Obstacle")]
		public bool m_useObstacle;
		public Vector3 m_obstacleSize;
		public Vector3 m_obstacleCenter;

		private bool m_isDead;
		private Coroutine m_flashCoroutine;

		/// <summary>
		/// タッチしたオブジェクト（モデルかその子）からモデル情報を探す。なければnull。
		/// </summary>
		public static ActorObjectInfo search(GameObject hitObject)
		{
			if (hitObject == null)
			{
				return null;
			}
			// GetComponentInParent checks the hit object itself first and then its ancestors, so
			// touching any child mesh resolves to the model.
			return hitObject.GetComponentInParent<ActorObjectInfo>();
		}

		public void Init()
		{
			// Init must run before reuse after SetDead, because otherwise touches and flashes stay
			// blocked.
			m_isDead = false;
		}

		/// <summary>
		/// モデルを持つアクターのオブジェクト
		/// </summary>
		public GameObject getParentObject()
		{
			// This assumes the model has a parent transform.
			return transform.parent.gameObject;
		}

		public bool isTouchEvent()
		{
			if (m_isDead || actor == null)
			{
				return false;
			}
			return actor.isTouchEvent();
		}

		public void setTouchEvent()
		{
			if (actor != null)
			{
				actor.setTouchEvent();
			}
		}

		/// <summary>
		/// 被弾時にメッシュを白く光らせる。続けて当たった時は光り直す。
		/// </summary>
		public void setDamage()
		{
			if (m_isDead)
			{
				return;
			}
			if (m_flashCoroutine != null)
			{
				// A hit during a running flash stops it and starts again, so a fast series of hits
				// keeps the mesh white until 0.1 s after the last one.
				StopCoroutine(m_flashCoroutine);
			}
			m_flashCoroutine = StartCoroutine(flashMeshes());
		}

		/// <summary>
		/// 破壊された：光りとアニメーションを止め、タッチを受けなくなる
		/// </summary>
		public void SetDead()
		{
			m_isDead = true;
			if (m_flashCoroutine != null)
			{
				StopCoroutine(m_flashCoroutine);
				m_flashCoroutine = null;
			}
			// Black is the resting tint that flashMeshes also restores, so a dead model ends in
			// its normal state.
			setTintColor(Color.black);
			if (unitModelAnim != null)
			{
				unitModelAnim.Stop();
			}
		}

		private IEnumerator flashMeshes()
		{
			setTintColor(Color.white);
			yield return new WaitForSeconds(0.1f);
			setTintColor(Color.black);
			// Clearing the handle here lets setDamage and SetDead tell that no flash is running.
			m_flashCoroutine = null;
		}

		private void setTintColor(Color color)
		{
			// Every entry in meshObjects must be non-null. Entries without a MeshRenderer are
			// skipped.
			for (int i = 0; i < meshObjects.Length; i++)
			{
				MeshRenderer mesh = meshObjects[i].GetComponent<MeshRenderer>();
				if (mesh != null && mesh.material != null)
				{
					mesh.material.SetColor("_TintColor", color);
				}
			}
		}
	}
}
