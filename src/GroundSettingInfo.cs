/*
 * Scene component that references the marker GameObjects of a battle ground: first spawn points
 * for each side, the two bases, forts, doors, other objects, waypoints, and camera start and end
 * points for each side. GetCastlePoint picks a side's base. It uses the mapping as authored in
 * offline battles and on the host, and swaps the two bases on any other machine.
 * OnDrawGizmosSelected draws the markers in the editor, colour-coded by group, and skips null
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    public class GroundSettingInfo : MonoBehaviour
    {
        public GameObject filedPoint;
        public List<GameObject> allyFirstSpawnPoints;
        public List<GameObject> enemyFirstSpawnPoints;

        [Header("Building")]
        public GameObject allyBasePoint;
        public GameObject enemyBasePoint;
        public List<GameObject> fortPoints;
        public List<GameObject> doorPoints;
        public List<GameObject> ObjectPoints;
        public List<GameObject> wayPoints;

        [Header("Camera Position")]
        public GameObject allyCameraStartPoint;
        public GameObject allyCameraEndPoint;
        public GameObject enemyCameraStartPoint;
        public GameObject enemyCameraEndPoint;

        [Header("Area Boundary")]
        [SerializeField] private Vector2 _areaBoundaryZ;    // エリア境界線（Z値）の上限(x)と下限(y)   // areaBoundaryと同じ値を入れるが、MonoBehaviourのクラスで変数にしていないと{get ; set;}で処理できない

        /// <summary>
        /// Offline battles and the host map ALLY to allyBasePoint and every other ARMY to
        /// enemyBasePoint. Elsewhere, ALLY gets enemyBasePoint and every other ARMY, NONE included,
        /// gets allyBasePoint.
        /// </summary>
        public GameObject GetCastlePoint(ARMY army)
        {
            if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE)
            {
                return army == ARMY.ALLY ? this.allyBasePoint : this.enemyBasePoint;
            }
            // BattleNetworkSystem is consulted only when the battle type is not OFFLINE.
            bool isHost = BattleNetworkSystem.getInstance.isHost;
            if (isHost)
            {
                return army == ARMY.ALLY ? this.allyBasePoint : this.enemyBasePoint;
            }
            return army == ARMY.ALLY ? this.enemyBasePoint : this.allyBasePoint;
        }
        /// <summary>
        /// Colours: ally spawns blue, enemy spawns red, waypoints yellow, bases, forts and doors
        /// green, camera points magenta. Every marker is a sphere of radius 0.2. ObjectPoints are
        /// not drawn.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            float s = 0.2f;
            if (allyFirstSpawnPoints != null)
            {
                Gizmos.color = Color.blue;
                for (int i = 0; i < allyFirstSpawnPoints.Count; i++)
                {
                    if (allyFirstSpawnPoints[i] != null)
                    {
                        Gizmos.DrawSphere(allyFirstSpawnPoints[i].transform.position, s);
                    }
                }
            }

            if (enemyFirstSpawnPoints != null)
            {
                Gizmos.color = Color.red;
                for (int i = 0; i < enemyFirstSpawnPoints.Count; i++)
                {
                    if (enemyFirstSpawnPoints[i] != null)
                    {
                        Gizmos.DrawSphere(enemyFirstSpawnPoints[i].transform.position, s);
                    }
                }
            }

            if (wayPoints != null)
            {
                Gizmos.color = Color.yellow;
                for (int i = 0; i < wayPoints.Count; i++)
                {
                    if (wayPoints[i] != null)
                    {
                        Gizmos.DrawSphere(wayPoints[i].transform.position, s);
                    }
                }
            }

            // Green is set once and shared by the bases, forts and doors, which is why those
            // blocks set no colour of their own.
            Gizmos.color = Color.green;
            if (allyBasePoint != null)
            {
                Gizmos.DrawSphere(allyBasePoint.transform.position, s);
            }
            if (enemyBasePoint != null)
            {
                Gizmos.DrawSphere(enemyBasePoint.transform.position, s);
            }
            if (fortPoints != null)
            {
                for (int i = 0; i < fortPoints.Count; i++)
                {
                    if (fortPoints[i] != null)
                    {
                        Gizmos.DrawSphere(fortPoints[i].transform.position, s);
                    }
                }
            }
            if (doorPoints != null)
            {
                for (int i = 0; i < doorPoints.Count; i++)
                {
                    if (doorPoints[i] != null)
                    {
                        Gizmos.DrawSphere(doorPoints[i].transform.position, s);
                    }
                }
            }

            // Ally and enemy camera points share magenta, so only their positions tell them apart.
            Gizmos.color = Color.magenta;
            if (allyCameraStartPoint != null)
            {
                Gizmos.DrawSphere(allyCameraStartPoint.transform.position, s);
            }
            if (allyCameraEndPoint != null)
            {
                Gizmos.DrawSphere(allyCameraEndPoint.transform.position, s);
            }

            if (enemyCameraStartPoint != null)
            {
                Gizmos.DrawSphere(enemyCameraStartPoint.transform.position, s);
            }
            if (enemyCameraEndPoint != null)
            {
                Gizmos.DrawSphere(enemyCameraEndPoint.transform.position, s);
            }
        }
    }
}
