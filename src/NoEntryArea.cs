/*
 * Keeps four wall objects around a target on the ground plane. Every frame, SetInfo resizes and
 * places the walls from the camera area's box size. CalculateCenterPosition then moves this object
 * to the target's flattened position relative to the camera. The walls are placed in local space,
 * so they follow this object.
 */
using UnityEngine;

namespace Lambda
{
    public class NoEntryArea : MonoBehaviour
    { 
        // 侵入不可エリア管理用クラス
        public CameraAreaSetting m_cameraAreaSetting;
        public Camera    m_camera;

        public GameObject m_target;

        public GameObject m_north;
        public GameObject m_south;
        public GameObject m_east;
        public GameObject m_west;

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            SetInfo();
            CalculateCenterPosition();
        }

        // 中心位置を計算
        public void CalculateCenterPosition()
        {
            // カメラの位置
            Vector3 cameraPosition = m_camera.transform.position;
            // Heights are zeroed so the result lies at y 0. With the target at (10,5,20) and the
            // camera at (4,30,-6), the center becomes (6,0,26).
            cameraPosition.y = 0;
            // ターゲットとの位置
            Vector3 targetPosition = m_target.transform.position;
            targetPosition.y = 0;
            // 座標を計算
            // ターゲットの座標からカメラを引いて動きを相殺させる
            Vector3 centerPosition = targetPosition - cameraPosition;
            transform.position = centerPosition;
        }

        // setup包囲範囲
        public void SetInfo()
        {
            // 大きさをパネルの半分で取得する

            // 北
            m_north.transform.localScale = new Vector3(m_cameraAreaSetting.m_boxSize.x, 0.1f, m_cameraAreaSetting.m_boxSize.z / 2);
            // With a box depth of 40, the north wall is 20 deep and centered at z 30, so its inner
            // edge sits at z 20, half the box depth. The other walls follow the same pattern on
            // their own side and axis.
            m_north.transform.localPosition = new Vector3(0, 0, m_cameraAreaSetting.m_boxSize.z / 2 * 1.5f);
            // 南
            m_south.transform.localScale = new Vector3(m_cameraAreaSetting.m_boxSize.x, 0.1f, -m_cameraAreaSetting.m_boxSize.z / 2);
            m_south.transform.localPosition = new Vector3(0, 0, -m_cameraAreaSetting.m_boxSize.z / 2 * 1.5f);
            // 東
            m_east.transform.localScale = new Vector3(m_cameraAreaSetting.m_boxSize.x / 2, 0.1f, -m_cameraAreaSetting.m_boxSize.z * 2);
            m_east.transform.localPosition = new Vector3(m_cameraAreaSetting.m_boxSize.x / 2 * 1.5f, 0, 0);
            // 西
            m_west.transform.localScale = new Vector3(-m_cameraAreaSetting.m_boxSize.x / 2, 0.1f, -m_cameraAreaSetting.m_boxSize.z * 2);
            m_west.transform.localPosition = new Vector3(-m_cameraAreaSetting.m_boxSize.x / 2 * 1.5f, 0, 0);
        }
    }
}
