using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Lambda
{
    /// <summary>
    /// 맵에 표시되는 아이템.
    /// </summary>
    public class ActorMapItem : ActorMap
    {
        /// <summary>	
		/// 아이템 종류
		/// </summary>
		[Header("Item")]
        [SerializeField]
        private MAPITEM m_itemType;


        /// <summary>
        /// 보상획득여부
        /// </summary>
        [SerializeField]
        private bool m_isLoss;

        /// <summary>
        /// 보상획득여부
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
		public ActorMapItem()
        {

        }
        /// <summary>
        /// 맵에 존재하는 아이템을 생성하여 좌표에 배치시킴.
        /// </summary>
        /// <param name="actorType">제작할 아이템 종류</param>
        /// <param name="itemtype">아이템타입</param>
        /// <param name="kind">Hud에 생성될 아이템 아이콘 종류</param>
        /// <param name="pos">배치될 좌표</param>
        /// <returns></returns>
        public static List<GameObject> createActorMapItem(ACTORTYPE actorType, MAPITEM itemtype, int kind, Vector3 pos, Transform parent,System.Action<Actor> createCallback)
        {
            GameObject loadActorBase = (GameObject)LoadManager.load("Prefabs/Actor/Map/ActorMapItem");
            GameObject ActorMap_Base = MonoBehaviour.Instantiate(loadActorBase) as GameObject;
            ActorMap_Base.transform.SetParent( parent, false);
            ActorMap_Base.name = loadActorBase.name;

            ActorMap_Base.transform.position = pos;

            ActorMapItem actorMapItem = ActorMap_Base.GetComponent<ActorMapItem>();

            // Unlike the building version, this icon lookup is static and does not need an
            // instance.
            string path = getPathIcon(itemtype, kind);
            GameObject obj = actorMapItem.createIcon(path);
            actorMapItem.setIconObject(obj);

            actorMapItem.setMapActorInfo(actorType, itemtype);

            actorMapItem.createAfter();

            if ( createCallback != null )
            {
                createCallback(actorMapItem);
            }

            List<GameObject> result = new List<GameObject>() { ActorMap_Base , obj };
            return result;
        }
        /// <summary>
        /// 현재 건물에 해당되는 아이콘 경로값 리턴 _ 추후에 케릭터 ID값이던 어던 형태로든 건물에 맞는 새로운 값이 들어올 수 있다고 파라미터 추가.
        /// </summary>
        /// <param name="itemType">건물 아이템에 맞는 아이콘</param>
        /// <param name="kind">아이템 종류</param>
        /// <returns></returns>
        public static string getPathIcon(MAPITEM itemType, int kind)
        {
            // Any item type not listed falls back to the box icon.
            string iconPath = "Prefabs/Actor/Map/MapIconBox";

            switch (itemType)
            {
                case MAPITEM.FOOD:
                    {
                        iconPath = "Prefabs/Actor/Map/MapIconFood";
                    }
                    break;

                case MAPITEM.MONEY:
                    {
                        iconPath = "Prefabs/Actor/Map/MapIconMoney";
                    }
                    break;

                case MAPITEM.GOLD:
                    {
                        iconPath = "Prefabs/Actor/Map/MapIconGold";
                    }
                    break;

                case MAPITEM.SOUL:
                    {     //영혼석의 경우 레어도에따라 아이콘좀 바꿔야함.
                        // kind picks the soul icon tier: 1, 2 and 3 map to their own icons, and
                        // any other value, such as 0 or 7, gets Soul0.
                        if (kind == 1)
                        {
                            iconPath = "Prefabs/Actor/Map/MapIconSoul1";
                        }
                        else if (kind == 2)
                        {
                            iconPath = "Prefabs/Actor/Map/MapIconSoul2";
                        }
                        else if (kind == 3)
                        {
                            iconPath = "Prefabs/Actor/Map/MapIconSoul3";
                        }
                        else
                        {
                            iconPath = "Prefabs/Actor/Map/MapIconSoul0";
                        }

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
            {
                onDrawIconPosition();
                m_actorObjectInfo.m_canvasGroup.alpha = 1;
            }

            enableTouchEvent(true);
        }


        /// <summary>
        /// 아이템종류
        /// </summary>
        /// <param name="actorType"></param>
        /// <param name="itemtype"></param>
        public void setMapActorInfo(ACTORTYPE actorType, MAPITEM itemtype)
        {
            this.m_actorCategory = ACTORTCATEGORY.MAP;
            this.m_actorType = actorType;
            this.m_itemType = itemtype;
        }
        /// <summary>
        /// 아이템 터치이벤트 오버라이드..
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
        /// 전략맵에서 해당 아이템의 위치에따라 HUD 아이콘 위치 조정
        /// </summary>
        public void LateUpdate()
        {

            // Updated every frame because the map camera can move; the cost grows with the number
            // of items on the map.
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
            // Same two-camera conversion as the building: the main camera gives the screen point,
            // and the UI camera maps it into HUD space.
            Vector2 m_screenPos = RectTransformUtility.WorldToScreenPoint(GameManager.getInstance.MainCamera, this.transform.position);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GameManager.getInstance.HudTransform, m_screenPos, GameManager.getInstance.UICamera, out m_hudPosition);
            m_hudObject.transform.localPosition = m_hudPosition;
        }


        /// <summary>
        /// 보상획득여부
        /// </summary>
        public bool isLoss { get { return m_isLoss; } set { m_isLoss = value; } }

        /// <summary>
        /// 오피스일경우 시간 획득.
        /// </summary>
        public float lossTime { get { return m_lossTime; } set { m_lossTime = value; } }
    }
}
