/*
 * Moves its own transform along a list of corner points at a fixed speed each frame, using the
 * NavMeshAgent only as a source of paths, and draws the current path with a LineRenderer. A
 * destination comes from NavMesh.CalculatePath, from a caller's point list, or from the agent's
 * own path through UpdatePathPoint. Each of these resets the corner index, and Update walks the
 * index forward. Start must run before SetDestination or UpdatePathPoint, because it caches the
 * agent they use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Lambda
{
    /// <summary>
    /// 캐릭터 네비메시 이동
    /// </summary>
    public class BattleActorNavmesh : MonoBehaviour
    {
        [SerializeField] private MOVETYPE _moveType;
        [SerializeField] private NavMeshAgent _navMesh;

        [SerializeField] private int _nowIndex;

        [SerializeField] private Vector3[] _movePointerList; // 각 캐릭터의 목표다

        /// <summary>
        /// Arrival distance measured in full 3D, with height included.
        /// </summary>
        [SerializeField] private float _checkDistance = 0.1f;
        [SerializeField] private Vector3 _targetPosition;

        [SerializeField] private bool _isMoving;

        [SerializeField] private float _moveSpeed = 1.0f;


        [Header("DEBUG")] public List<GameObject> debugTargets;
        public LineRenderer m_line;

        void Start()
        {
            _navMesh = this.gameObject.GetComponent<NavMeshAgent>();
        }

        // Update is called once per frame
        void Update()
        {
            if (_isMoving == false)
            {
                return;
            }

            if (_movePointerList == null || _movePointerList.Length == 0)
            {
                return;
            }

            Vector3 dir = getMoveDirection();
            // The step is taken before the arrival check, so a corner counts as reached in the
            // same frame the object comes within _checkDistance.
            this.gameObject.transform.position += dir * _moveSpeed * BattleMain.deltaTime;


            if (checkMoveTarget())
            {
                if (_nowIndex < _movePointerList.Length)
                {
                    _nowIndex++;
                    // After the last corner, the index is clamped back to it and movement stops;
                    // with 3 corners, reaching index 2 makes 3, which clamps to 2.
                    if (_nowIndex >= _movePointerList.Length)
                    {
                        _isMoving = false;
                        _nowIndex = _movePointerList.Length - 1;
                    }
                }
            }


            // Drawn on every moving frame, so m_line must be assigned.
            drawNavMeshPath();
        }


        public Vector3 getMoveDirection()
        {
            Vector3 dir = getNowTargetPointer() - this.gameObject.transform.position;
            return dir.normalized;
        }

        /// <summary>
        /// 타겟을 대상으로 이동.
        /// </summary>
        public void SetDestination(Vector3 targetPos)
        {
            _navMesh.SetDestination(targetPos);
            NavMeshPath path = new NavMeshPath();
            // Besides setting the agent's destination, the stored corners come from this separate
            // query over all areas (-1). When the query finds no path, the corner list is empty
            // and Update returns early.
            NavMesh.CalculatePath(this.gameObject.transform.position, targetPos, -1, path);
            _movePointerList = path.corners;
            _moveType = MOVETYPE.TARGET;
            // Starts at 1 because corner 0 is the start position itself. A path with a single
            // corner starts at 0 instead.
            _nowIndex = path.corners.Length > 1 ? 1 : 0;
            _isMoving = true;
        }

        /// <summary>
        /// 커스텀 길찾기로 이동
        /// </summary>
        public void SetDestination(Vector3[] paths)
        {
            _moveType = MOVETYPE.MANUAL;
            _movePointerList = paths;
            // Same rule as the target overload: point 0 is treated as already reached, unless
            // it is the only point.
            _nowIndex = (paths != null && paths.Length > 1) ? 1 : 0;
            _isMoving = true;
        }


        /// <summary>
        /// Replaces the corners and restarts the index at the first corner after the start.
        /// </summary>
        public void UpdatePathPoint()
        {
            Vector3[] newPath = _navMesh.path.corners;
            _movePointerList = newPath;
            _nowIndex = newPath.Length > 1 ? 1 : 0;
        }

        /// <summary>
        /// 현재 길찾기 목표 포인트.
        /// </summary>
        /// <returns></returns>
        public Vector3 getNowTargetPointer()
        {
            // No bounds check here; the clamping in Update and the index rules of the setters keep
            // the index inside the array.
            return _movePointerList[_nowIndex];
        }

        public bool checkMoveTarget()
        {
            float distance = Vector3.Distance(this.gameObject.transform.position, getNowTargetPointer());
            if (distance < _checkDistance)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Inspector helpers: this one moves toward debugTargets[0], and the next builds a manual
        /// path through all debugTargets at the object's height.
        /// </summary>
        [ContextMenu("SetDestination_TARGET")]
        public void SetDestinationToTarget()
        {
            SetDestination(debugTargets[0].transform.position);
        }

        [ContextMenu("SetDestination_MANUAL")]
        public void SetDestinationToPaths()
        {
            Vector3[] paths = new Vector3[debugTargets.Count];
            for (int i = 0; i < paths.Length; i++)
            {
                paths[i] = debugTargets[i].transform.position;
                paths[i].y = this.gameObject.transform.position.y;
            }

            SetDestination(paths);
        }


        /// <summary>
        /// 이동 경로를 라인으로 표시.
        /// </summary>
        /// <param name="targetPosition"></param>
        /// <param name="redColor"></param>
        public void drawNavMeshPath(Vector3? targetPosition = null, bool redColor = false)
        {
            // The line is red only when redColor is true; Update passes no arguments, so the line
            // it draws is blue.
            m_line.startColor = redColor ? Color.red : Color.blue;
            m_line.endColor = redColor ? Color.red : Color.blue;


            if (_movePointerList != null && _movePointerList.Length != 0)
            {
                int cornersLength = _movePointerList.Length;
                // A single corner would draw no visible segment, so a vertical 5-unit marker
                // rising from it is drawn instead, with positionCount 2.
                if (cornersLength == 1)
                {
                    Vector3[] newArray =
                    {
                        _movePointerList[0],
                        new Vector3(_movePointerList[0].x, _movePointerList[0].y + 5.0f, _movePointerList[0].z)
                    };
                    m_line.positionCount = _movePointerList.Length + 1;
                    m_line.SetPositions(newArray);
                }
                else
                {
                    m_line.positionCount = _movePointerList.Length;
                    m_line.SetPositions(_movePointerList);
                }
            }
            else
            {
                // With no path, the same vertical marker is drawn at the object's own position.
                Vector3 tmpPosition = this.gameObject.transform.position;
                {
                    Vector3[] newArray =
                    {
                        tmpPosition, new Vector3(tmpPosition.x, tmpPosition.y + 5.0f, tmpPosition.z)
                    };
                    m_line.positionCount = newArray.Length;
                    m_line.SetPositions(newArray);
                }
            }
        }
    }
}
