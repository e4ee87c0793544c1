using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Lambda
{
    /// <summary>
    /// 맵에 표시되는 건물.
    /// </summary>
    public class ActorMapBuilding : ActorMap
    {
        /// <summary>	
		/// 건물 종류
		/// </summary>
		[Header("Building")]
        [SerializeField]
        private MAPBUILDING m_buildingType;


        /// <summary>
        /// 점령당했는지여부
        /// </summary>
        [SerializeField]
        private bool m_isLoss;

        /// <summary>
        /// office 의경우 얼마나 남았는지
        /// </summary>
        [SerializeField]
        private float m_lossTime;

        /// <summary>
        /// Hud Position;
        /// </summary>
        Vector2 m_hudPosition;

        /// <summary>
		/// 생성자
		/// </summary>
		public ActorMapBuilding()
        {

        }

        /// <summary>
        /// 맵에 존재하는 건물을 생성하여 좌표에 배치시킴.
        /// </summary>
        /// <param name="actorType"></param>
        /// <param name="buildingtype"></param>
        /// <param name="kind"></param>
        /// <param name="pos"></param>
        public static void createActorMapBuilding(ACTORTYPE actorType, MAPBUILDING buildingtype, int kind, Vector3 pos, Transform parent, System.Action<Actor> createCallback )
        {
            GameObject loadActorBase = (GameObject)LoadManager.load("Prefabs/Actor/Map/ActorMapBuilding");
            GameObject ActorMap_Base = MonoBehaviour.Instantiate(loadActorBase) as GameObject;
            // Parented with worldPositionStays false, and the world position is set afterwards, so
            // pos is the final world position whatever the parent's transform is.
            ActorMap_Base.transform.SetParent( parent, false);
            ActorMap_Base.name = loadActorBase.name;

            ActorMap_Base.transform.position = pos;

            ActorMapBuilding actorMapBuilding = ActorMap_Base.GetComponent<ActorMapBuilding>();

            // The icon is created before setMapActorInfo, so the building type is not yet stored
            // when the icon is chosen.
            string path = actorMapBuilding.getPathIcon(buildingtype,  kind);
            GameObject obj = actorMapBuilding.createIcon(path);
            actorMapBuilding.setIconObject(obj);

            actorMapBuilding.setMapActorInfo(actorType, buildingtype);

            // createAfter runs last, once the icon and actor info are in place, and the callback
            // comes after it.
            actorMapBuilding.createAfter();

            if ( createCallback != null )
            {
                createCallback(actorMapBuilding);
            }
        }

        
        /// <summary>
        /// 현재 건물에 해당되는 아이콘 경로값 리턴 _ 추후에 케릭터 ID값이던 어던 형태로든 건물에 맞는 새로운 값이 들어올 수 있다고 파라미터 추가.
        /// </summary>
        /// <param name="buildingType">해당되는 건물</param>
        /// <param name="kind">건물 종류</param>
        /// <returns></returns>
        public string getPathIcon(MAPBUILDING buildingType, int kind)
        {
            // Every building type currently maps to the castle icon; kind is not used.
            string iconPath = "Prefabs/Actor/Map/MapIconCastle";

            switch (buildingType)
            {
                case MAPBUILDING.STRONGHOLD:
                    {
                        iconPath = "Prefabs/Actor/Map/MapIconCastle";
                    }
                    break;
            }

            return iconPath;
        }


        /// <summary>
        ///초기화
        /// </summary>
        public override void init()
        {
            base.init();
		 
        }
        /// <summary>
        /// 초기화설정
        /// </summary>
        void Start()
        {
            init();

            // The icon is placed before it is shown, so it does not appear for one frame at the
            // HUD origin.
            if (m_hudObject != null)
            {        //OnDraw 는 안쓰기로 해서 Start로 강입함. 건물은 바뀔일이 없음.
                onDrawIconPosition();
                // Assumes the icon's ActorObjectInfo has a CanvasGroup set.
                m_actorObjectInfo.m_canvasGroup.alpha = 1;
            }
               
            enableTouchEvent(true);
        }


        /// <summary>
        /// 건물종류
        /// </summary>
        /// <param name="actorType"></param>
        /// <param name="buildingtype"></param>
        public void setMapActorInfo(ACTORTYPE actorType, MAPBUILDING buildingtype)
        {
            this.m_actorCategory = ACTORTCATEGORY.MAP;
            this.m_actorType = actorType;
            this.m_buildingType = buildingtype;
        }
        /// <summary>
        /// 건물 터치이벤트 오버라이드..
        /// </summary>
        public override void setTouchEvent()
        {
        }
        /// <summary>
        /// 후처리
        /// </summary>
        public override void createAfter()
        {
            base.createAfter();
        }

        /// <summary>
        /// 전략맵에서 해당 건물의 위치에따라 HUD 아이콘 위치 조정
        /// </summary>
        public void LateUpdate()
        {

            // Runs in LateUpdate so the icon follows the camera after it has moved this frame.
            onDrawIconPosition();
        }


        /// <summary>
        /// 아이콘 포지션 셋
        /// </summary>
        public void onDrawIconPosition()
        {
            if (m_hudObject == null)
                return;


            m_hudPosition = Vector2.zero;
            // The world point goes to the screen through the main camera, then into HUD-local
            // space through the UI camera. If these cameras are swapped, the icon drifts away from
            // the object.
            Vector2 m_screenPos = RectTransformUtility.WorldToScreenPoint(GameManager.getInstance.MainCamera, this.transform.position);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GameManager.getInstance.HudTransform, m_screenPos, GameManager.getInstance.UICamera, out m_hudPosition);
            m_hudObject.transform.localPosition = m_hudPosition;
        }


        /// <summary>
        /// 건물점령여부
        /// </summary>
        public bool isLoss { get { return m_isLoss; } set { m_isLoss = value; } }
        /// <summary>
        /// 오피스일경우 시간 얼마갔는지 측정
        /// </summary>
        public float lossTime { get { return m_lossTime; } set { m_lossTime = value; } }
    }

}
