using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Lambda
{
    /// <summary>
    /// 맵 오브젝트.
    /// </summary>
    public class ActorMap : Actor
    {  /// <summary>	
		/// Map Object Info
		/// </summary>
		[Header("Map Object Info")]
        [SerializeField]
        private MapUtility.LatLon m_LatLon;                        //Map에서의 좌표

      



        /// <summary>
		/// 생성자
		/// </summary>
		public ActorMap()
        {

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
            // Touch is enabled only after init, so a tap cannot reach an actor that is not set up
            // yet.
            init();
            enableTouchEvent(true);
            
        }

        /// <summary>
        /// 후처리
        /// </summary>
        public override void createAfter()
        {
            base.createAfter();
        }

        /// <summary>
		/// 해당 경로문으로 부터 HUD에 아이콘 객체를 만들고  아이콘 오브젝트를 돌려줌
		/// </summary>
		/// <param name="path">LoadManager에서 불러 올 수 있는 경로</param>
		public GameObject createIcon(string path)
        {
            // With no HUD transform, no icon is made and null is returned. setIconObject would
            // then throw on that null.
            if (GameManager.getInstance.HudTransform == null)
            {
                return null;
            }

            GameObject IconEf = (GameObject)LoadManager.load(path);
            this.m_hudObject = MonoBehaviour.Instantiate(IconEf) as GameObject;
            this.m_hudObject.transform.SetParent(GameManager.getInstance.HudTransform, false);
            // The "(Clone)" suffix is dropped so the icon keeps its prefab name.
            m_hudObject.name = IconEf.name;

            return this.m_hudObject;

            
        }



        /// <summary>
        /// 외부에서 인식할 수 있는 아이콘 오브젝트를 설정
        /// </summary>
        /// <param name="obj">전달할 아이콘 게임 오브젝트</param>
        public void setIconObject(GameObject obj)
        {
            // The icon prefab must carry an ActorObjectInfo; linking it back to this actor lets a
            // tap on the icon find the map object.
            ActorObjectInfo obj_Info = obj.GetComponent<ActorObjectInfo>();
            m_actorObjectInfo = obj_Info;
            m_actorObjectInfo.actor = this;
        }

        

        /// <summary>
        /// 좌표
        /// </summary>
        public MapUtility.LatLon LatLon { get { return m_LatLon; } set { m_LatLon = value; } }

        
        
    }
}
