/*
 * Moves the main camera between three modes by easing its position and rotation over m_changeTime
 * in unscaled time, and keeps the HUD icon scale in step with the camera's height. The mode 1 pose
 * is the base for modes 2 and 3. The mode in use before ceiling view is remembered so the camera
 * can return to it. The camera can also recentre on a ground point and widen its view on screens
 * narrower than the design aspect.
 */
using System.Collections;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// 戦闘と地図のメインカメラ。GameManager.cameraControllerとして登録される。
	/// カメラモード：1 通常、2 引き（高い位置）、3 真上から（天井視点、HUDを隠す）。
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class CameraController : MonoBehaviour
	{
		/// <summary>天井視点のモード</summary>
		public const int CEILING_MODE = 3;

		/// <summary>設計時の画面の縦横比（540x960）</summary>
		private const float DESIGN_ASPECT = 540f / 960f;

		[Header("Mode")]
		/// <summary>引きのモードで上げる高さ</summary>
		public float m_zoomOutHeight = 10f;
		/// <summary>天井視点の高さ</summary>
		public float m_ceilingHeight = 60f;
		/// <summary>モード切り替えにかかる秒</summary>
		public float m_changeTime = 0.5f;

		[Header("Icon")]
		/// <summary>アイコンの大きさが1になるカメラの高さ</summary>
		public float m_iconScaleHeight = 20f;
		public float m_iconScaleMin = 0.5f;
		public float m_iconScaleMax = 1.5f;
		public Vector3 m_uiIconScale = Vector3.one;

		[Header("State")]
		public bool m_isCeiling;
		[SerializeField] private int m_cameraMode = 1;
		/// <summary>
		/// Stays set for the whole ease. setCameraMode ignores requests while it is set, so a call
		/// made during a change is dropped, not queued.
		/// </summary>
		[SerializeField] private bool m_isChangeMode;

		private Camera m_camera;
		private float m_baseFieldOfView;
		private float m_baseOrthographicSize;
		private Vector3 m_normalPosition;
		private Quaternion m_normalRotation;
		private int m_prevMode = 1;

		void Awake()
		{
			m_camera = GetComponent<Camera>();
			m_baseFieldOfView = m_camera.fieldOfView;
			m_baseOrthographicSize = m_camera.orthographicSize;
			GameManager.getInstance.cameraController = this;
		}

		void OnDestroy()
		{
			// Clears the registration only if it still points here, so a controller registered
			// later stays in place.
			if (GameManager.getInstance.cameraController == this)
			{
				GameManager.getInstance.cameraController = null;
			}
		}

		/// <summary>
		/// カメラモードを切り替える。切り替え中とモードが同じ時は何もしない。
		/// </summary>
		public void setCameraMode(int mode)
		{
			if (m_isChangeMode || mode == m_cameraMode)
			{
				return;
			}
			// The normal pose is captured only while in mode 1. From other modes, the last saved
			// normal pose is reused as the base.
			if (m_cameraMode == 1)
			{
				m_normalPosition = transform.position;
				m_normalRotation = transform.rotation;
			}
			if (mode == CEILING_MODE)
			{
				m_prevMode = m_cameraMode;
			}

			Vector3 position = m_normalPosition;
			Quaternion rotation = m_normalRotation;
			if (mode == 2)
			{
				// Zoom-out keeps the normal rotation and raises the normal height. With the
				// default 10, a normal y of 20 becomes 30.
				position.y += m_zoomOutHeight;
			}
			else if (mode == CEILING_MODE)
			{
				position.y = m_ceilingHeight;
				// Looks straight down but keeps the normal yaw, so the map stays turned the same
				// way as in normal view.
				rotation = Quaternion.Euler(90f, m_normalRotation.eulerAngles.y, 0f);
			}
			StartCoroutine(changeMode(mode, position, rotation));
		}

		private IEnumerator changeMode(int mode, Vector3 position, Quaternion rotation)
		{
			m_isChangeMode = true;
			Vector3 startPosition = transform.position;
			Quaternion startRotation = transform.rotation;
			float time = 0f;
			while (time < m_changeTime)
			{
				float rate = time / m_changeTime;
				transform.position = Vector3.Lerp(startPosition, position, rate);
				transform.rotation = Quaternion.Lerp(startRotation, rotation, rate);
				updateFaceIconScale();
				yield return null;
				time += Time.unscaledDeltaTime;
			}
			// Snaps to the exact target because the loop ends before the rate reaches 1. The mode
			// and ceiling flag change only at this point.
			transform.position = position;
			transform.rotation = rotation;
			m_cameraMode = mode;
			m_isCeiling = (mode == CEILING_MODE);
			m_isChangeMode = false;
			updateFaceIconScale();
		}

		/// <summary>
		/// 天井視点から前のモードに戻る
		/// </summary>
		public void viewReturnFromCeiling()
		{
			if (!m_isCeiling)
			{
				return;
			}
			setCameraMode(m_prevMode);
		}

		/// <summary>
		/// ピンチでのズーム：カメラの高さを変える
		/// </summary>
		public void calcCameraZoom(float height)
		{
			Vector3 position = transform.position;
			position.y = height;
			transform.position = position;
			updateFaceIconScale();
		}

		/// <summary>
		/// 画面の中心が地面の位置targetに来るようにカメラを平行移動する
		/// </summary>
		public void lookupTarget(Vector3 target, bool immediate)
		{
			// Adds the current camera-to-centre offset to the target. Camera at (0,20,-10) looking
			// at ground (0,0,0) with target (5,0,5) gives (5,20,-5).
			Vector3 position = target + (transform.position - getViewCenter(target.y));
			if (immediate)
			{
				transform.position = position;
				return;
			}
			StartCoroutine(moveTo(position));
		}

		private Vector3 getViewCenter(float groundHeight)
		{
			Vector3 forward = transform.forward;
			// A nearly level forward direction never meets the ground plane, so the point straight
			// below the camera is used instead.
			if (Mathf.Abs(forward.y) < 0.0001f)
			{
				return new Vector3(transform.position.x, groundHeight, transform.position.z);
			}
			// Ray length down to the ground plane: a height difference of -20 and forward.y of
			// -0.5 give a distance of 40.
			float distance = (groundHeight - transform.position.y) / forward.y;
			return transform.position + forward * distance;
		}

		private IEnumerator moveTo(Vector3 position)
		{
			Vector3 startPosition = transform.position;
			float time = 0f;
			while (time < m_changeTime)
			{
				transform.position = Vector3.Lerp(startPosition, position, time / m_changeTime);
				yield return null;
				time += Time.unscaledDeltaTime;
			}
			transform.position = position;
		}

		/// <summary>
		/// カメラの高さからHUDアイコンの大きさを決める（高いほど小さい）
		/// </summary>
		public void updateFaceIconScale()
		{
			// Floors the height at 0.01 so the division never uses zero or a negative height.
			float height = Mathf.Max(transform.position.y, 0.01f);
			// With the defaults, height 40 gives 0.5, and height 10 gives 2, which is clamped to
			// 1.5.
			float scale = Mathf.Clamp(m_iconScaleHeight / height, m_iconScaleMin, m_iconScaleMax);
			m_uiIconScale = new Vector3(scale, scale, scale);
		}

		/// <summary>
		/// 設計より細長い画面では横の見える幅を保つように正射影の大きさを広げる
		/// </summary>
		public void SetScreenAspect_OrthographicSize()
		{
			m_camera.orthographicSize = m_baseOrthographicSize * getNarrowRate();
		}

		/// <summary>
		/// 設計より細長い画面では横の視野を保つように縦の視野角を広げる
		/// </summary>
		public void SetScreenAspect_Perspective()
		{
			float halfTan = Mathf.Tan(m_baseFieldOfView * 0.5f * Mathf.Deg2Rad) * getNarrowRate();
			// Scales the tangent of the half angle rather than the angle itself, so the visible
			// extent grows linearly with the rate.
			m_camera.fieldOfView = (float)System.Math.Atan(halfTan) * 2f * Mathf.Rad2Deg;
		}

		private float getNarrowRate()
		{
			float aspect = m_camera.aspect;
			// Screens wider than the design, and a non-positive aspect, keep the base size.
			if (aspect <= 0f || aspect >= DESIGN_ASPECT)
			{
				return 1f;
			}
			// A 9:19.5 screen has an aspect of about 0.4615, which gives a rate of about 1.22.
			return DESIGN_ASPECT / aspect;
		}

		public int cameraMode { get { return m_cameraMode; } }
		public bool isChangeMode { get { return m_isChangeMode; } }
	}
}
