/*
 * Scene component that holds the placement data for one battle: a battle ID, a ground ID and path,
 * arrangement entries for actors and cameras, spawn areas, and the Z limits of the area where
 * characters can fight. Lookups by unit ID scan the arrangement list or the spawn area array in
 * order and return the first match, or null when nothing matches. When the object is selected in
 * the editor, each arrangement position is drawn as a gizmo.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// バトルグラウンドのオブジェクト設定を行う
    /// </summary>
    public class BattleGroundSetting : MonoBehaviour
    {
        public enum CONFIGTYPE
        {
            POSITION = 0,
            CAMPOS = 1,
        }

        /// <summary>
        /// One unit ID with every position it may appear at. getSpawnArea returns the whole entry,
        /// not a single position.
        /// </summary>
        [System.Serializable]
        public class SpawnArea
        {
            public string unitID;
            public Vector3[] positions;
        }

        /// <summary>
        /// One placed object. Its type field decides whether position and eulerAngle describe an
        /// actor placement or a camera setting.
        /// </summary>
        [System.Serializable]
        public class ArrangementInfo
        {
            public ARMY army;                   // 陣営
            public ACTORTYPE actorType;   // キャラ、アイテム(0,1)
            public CONFIGTYPE type;    // 位置(0)かカメラ(1)設定
            public string unitID;            // ユニットID
            public Vector3 position;         // 設定位置
            public Vector3 eulerAngle;       // 設定 x:カメラ回転(pitch), y:回転(yaw)
            public int objectID;
            public string objectPath;
        }

        public string battleID;         // バトルID（戦闘で一つしかない）
        [Header("Ground")]
        public int groundID;
        public string groundPath;
        [Header("Arrangement")]
        public List<ArrangementInfo> arrangements;

        [Header("SpawnArea")]
        public SpawnArea[] spawnAreas;

        #region バトルエリア（キャラが戦闘できるエリア領域指定関連）

        /// <summary>
        /// Both Z limits are read back through areaBoundary. areaBoundarySize is the distance
        /// between them, which equals |x - y|; for example, limits 10 and -5 give 15 whichever
        /// limit is larger.
        /// </summary>
        [Header("Area Boundary")]
        [SerializeField] private Vector2 _areaBoundaryZ;    // エリア境界線（Z値）の上限(x)と下限(y)   // areaBoundaryと同じ値を入れるが、MonoBehaviourのクラスで変数にしていないと{get ; set;}で処理できない
        [SerializeField] private Vector2 _jumpPosZ;         // エリア内を昼夜移動する時のジャンプ位置(x:上限、y:下限)

        // エリア境界線（Z値）の上限(x)と下限(y)
        // areaBoundaryと同じ値を入れるが、MonoBehaviourのクラスで変数にしていないと{get ; set;}で処理できない
        public Vector2 areaBoundary { get { return _areaBoundaryZ; } }

        // エリア内を昼夜移動する時のジャンプ位置(x:上限、y:下限)
        public Vector2 jumpPosZ { get { return _jumpPosZ; } }

        // エリアの境界線のサイズを取得
        public float areaBoundarySize { get { return Vector2.Distance(new Vector2(0f, this._areaBoundaryZ.x), new Vector2(0f, this._areaBoundaryZ.y)); } }

        #endregion

        /// <summary>
        /// 指定のIDとタイプの情報を返す
        /// </summary>
        /// <param name="unitID"></param>
        /// <returns></returns>
        public ArrangementInfo getInfo(string unitID)
        {
            // A null list, meaning nothing was serialized, returns null instead of throwing.
            if(arrangements == null)
            {
                return null;
            }
            // Matches on unitID alone, even though the summary mentions a type. With duplicate IDs
            // the first entry wins.
            for (int i = 0; i < arrangements.Count; ++i)
            {
                if (arrangements[i].unitID == unitID)
                {
                    return arrangements[i];
                }
            }
            return null;
        }


        /// <summary>
        /// ユニットが出陣する時、出現位置を割り当てる
        /// </summary>
        /// <param name="unitID"></param>
        /// <returns></returns>
        public SpawnArea getSpawnArea(string unitID)
        {
            // A null array returns null. Otherwise this uses the same first-match search as
            // getInfo.
            if (this.spawnAreas == null)
            {
                return null;
            }
            for(int i = 0; i < this.spawnAreas.Length; ++i)
            {
                if(this.spawnAreas[i].unitID == unitID)
                {
                    return this.spawnAreas[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Editor-only drawing while the object is selected: ACTOR entries are yellow cubes and
        /// every other actor type is a blue sphere, both sized 0.2.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            float s = 0.2f;
            if (arrangements != null)
            {
                for (int i = 0; i < arrangements.Count; i++)
                {
                    // The colour is reset to blue on every pass because the ACTOR branch below
                    // switches it to yellow.
                    Gizmos.color = Color.blue;
                    if (this.arrangements[i].actorType != ACTORTYPE.ACTOR)
                    {
                        Gizmos.DrawSphere(this.arrangements[i].position, s);
                    }
                    else
                    {
                        Gizmos.color = Color.yellow;
                        Gizmos.DrawCube(this.arrangements[i].position, new Vector3(s, s, s));
                    }                
                }
            }
        }
    }
}
