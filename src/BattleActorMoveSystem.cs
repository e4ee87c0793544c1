/*
 * Holds an actor's movement path as corner points and answers which way the actor should head; it
 * never moves the transform itself. Paths come from NavMesh.CalculatePath toward a target or from
 * a caller's point list. Assigning a path also builds the cumulative distances used by
 * getPointerByMoveDistance. UpdateMovePointer advances the corner index as each corner is reached
 * and clears _isMoving after the last corner. For NINJA actors, CheckMovedPointer switches to a
 * straight jump along z on one navmesh area, and switches back when the jump end is reached or
 * passed.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace Lambda
{
    /// <summary>
    /// 캐릭터 네비메시 이동
    /// </summary>
    [Serializable]
    public class BattleActorMoveSystem
    {
        private Actor _ownerActor;
        [SerializeField] private MOVETYPE _moveType; // 이동 방식은 목표물 추적 or 커스텀
        /// <summary>
        /// Index of the corner being walked to; corner 0 is the start position, so new paths begin
        /// at 1 and getOldTargetPointer reads index minus 1.
        /// </summary>
        [SerializeField] private int _nowIndex;

        private Vector3[] _tmpMovePointerList;
        /// <summary>
        /// Cumulative path length up to each corner: entry 0 stays 0, and entry i sums the segments
        /// from corner 0 to corner i. For corners (0,0,0), (3,0,0) and (3,0,4) it holds 0, 3 and 7.
        /// </summary>
        private float[] _movePointerDistanceList;

        [SerializeField] private float _checkDistance = 0.15f; // 목표한 포인트까지의 도착거리
        [SerializeField] private Vector3 _targetPosition;

        [SerializeField] private bool _isJumping;
        [SerializeField] private Vector3 jumpTargetPos;
        [SerializeField] private Vector3 jumpTargetDir = new Vector3(0, 0, 1);

        [SerializeField] private bool _isMoving; // 길 찾기 상관없이 아예 이동 기능을 끔, fasle이면 절대 동작 안함.

        [Header("DEBUG")] public System.Collections.Generic.List<GameObject> debugTargets;

        public BattleActorMoveSystem(Actor owner, BattleActorInfo info)
        {
            _ownerActor = owner;
        }

        #region property

        public MOVETYPE moveType => _moveType;

        public int MovePathNowIndex
        {
            get => _nowIndex;
            set => _nowIndex = value;
        }


        /// <summary>
        /// Every assignment, including setPath and ResetMovedPointer, rebuilds
        /// _movePointerDistanceList, so the two arrays always have the same length.
        /// </summary>
        [SerializeField]
        private Vector3[] _movePointerList // 각 캐릭터의 목표다
        {
            get => _tmpMovePointerList;
            set
            {
                _tmpMovePointerList = value;
                if (_tmpMovePointerList != null)
                {
                    _movePointerDistanceList = new float[_tmpMovePointerList.Length];
                    float totalDistance = 0f;
                    for (int i = 1; i < _tmpMovePointerList.Length; i++)
                    {
                        float tmpDistance = (_tmpMovePointerList[i] - _tmpMovePointerList[i - 1]).magnitude;
                        totalDistance += tmpDistance;
                        _movePointerDistanceList[i] = totalDistance;
                    }
                }
                else
                {
                    _movePointerDistanceList = null;
                }
            }
        }

        public bool isJumping
        {
            get => _isJumping;
            set => _isJumping = value;
        }

        public bool isMoving
        {
            get => _isMoving;
            set => _isMoving = value;
        }

        public bool hasPath => _movePointerList != null && _movePointerList.Length > 0;

        public Vector3[] getPath => _movePointerList;

        public void setPath(Vector3[] pPath) => _movePointerList = pPath;

        #endregion

        #region method

        /// <summary>
        /// 방향 벡터.
        /// </summary>
        /// <returns></returns>
        public Vector3 getMoveDirection()
        {
            if (_isJumping)
            {
                return jumpTargetDir;
            }

            Vector3 dir = getNowTargetPointer() - _ownerActor.gameObject.transform.position;
            return dir.normalized;
        }
        
        
        public Vector3 getPathMoveDirection()
        {
            // Direction of the current path segment, from the previous corner to the current one,
            // regardless of where the actor stands; needs _nowIndex of at least 1.
            Vector3 dir = getNowTargetPointer() - getOldTargetPointer();
            return dir.normalized;
        }


        public bool UpdateMovePointer()
        {
            // Returns true only when the current corner was reached and the index moved to a next
            // corner. It returns false when the corner is not yet reached, and also right after
            // the last corner is passed; in that case the index is clamped back and _isMoving
            // cleared. For 3 corners at index 2, reaching corner 2 makes the index 3, which clamps
            // to 2.
            if (checkMoveTarget())
            {
                if (_nowIndex < _movePointerList.Length)
                {
                    _nowIndex++;
                    if (_nowIndex >= _movePointerList.Length)
                    {
                        _isMoving = false;
                        _nowIndex = _movePointerList.Length - 1;
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// 타겟을 대상으로 이동.
        /// </summary>
        public void SetDestination(Vector3 targetPos)
        {
            int mask = GetAreaMask();

            NavMeshPath path = new NavMeshPath();
            if (NavMesh.CalculatePath(_ownerActor.gameObject.transform.position, targetPos, mask, path))
            {
                _movePointerList = path.corners;
                _moveType = MOVETYPE.TARGET;
                _nowIndex = 1;
                _isMoving = true;
            }
            else
            {
                // If no path is found, the target is nudged 0.1 units toward the actor and snapped
                // to the nearest navmesh point within 10 units in any area, and the path is tried
                // once more. If that also fails, the previous path and flags stay unchanged.
                Vector3 dir = (_ownerActor.transform.position - targetPos).normalized;
                targetPos += dir * 0.1f;
                if (NavMesh.SamplePosition(targetPos, out NavMeshHit hit, 10.0f, NavMesh.AllAreas))
                {
                    if (NavMesh.CalculatePath(_ownerActor.gameObject.transform.position, hit.position, mask, path))
                    {
                        _movePointerList = path.corners;
                        _moveType = MOVETYPE.TARGET;
                        _nowIndex = 1;
                        _isMoving = true;
                    }
                }
            }
        }

        /// <summary>
        /// 커스텀 길찾기로 이동
        /// </summary>
        public void SetDestination(Vector3[] paths)
        {
            // The caller's first point is skipped by starting at index 1, so the list is expected
            // to begin at the actor's position.
            _moveType = MOVETYPE.MANUAL;
            _movePointerList = paths;
            _nowIndex = 1;
            _isMoving = true;
        }

        /// <summary>
        /// 현재 길찾기 목표 포인트.
        /// </summary>
        /// <returns></returns>
        public Vector3 getNowTargetPointer()
        {
            // An out-of-range index or a missing path is caught and logged with the index and
            // path. The owner's own position is returned, which makes getMoveDirection yield a
            // zero vector.
            try
            {
                return _movePointerList[_nowIndex];
            }
            catch (Exception)
            {
                if (_ownerActor != null)
                {
                    Debug.LogError($"_ownerActor {_ownerActor.actorInfo.guid} position = {_ownerActor.transform.position} | _nowIndex{_nowIndex}| path ={SerializeUtil.GetVectorArrayString(_movePointerList, ",")}");
                }
                else
                {
                    Debug.LogError($"_ownerActor is null | _nowIndex{_nowIndex}| path ={SerializeUtil.GetVectorArrayString(_movePointerList, ",")}");
                }

                return _ownerActor.transform.position;
            }
        }

        /// <summary>
        /// 이전 길찾기 목표 포인트.
        /// </summary>
        /// <returns></returns>
        public Vector3 getOldTargetPointer()
        {
            return _movePointerList[_nowIndex - 1];
        }


        /// <summary>
        /// Only a negative moveDistance is handled, with distances counted from the previous
        /// corner. Adding the negative amount gives how far point i lies past the target, so the
        /// walk runs forward along the path.
        /// </summary>
        public Vector3 getPointerByMoveDistance(float moveDistance, Vector3 currentPos, out bool isOverflow)
        {
            isOverflow = false;
            // Example: cumulative distances 0, 2, 7 with _nowIndex 1 and moveDistance -3 give -3
            // at corner 0 and -1 at corner 1, both skipped. Corner 2 then gives 2, so the result
            // is corner 2 stepped back 2 units toward corner 1, which is 3 units along the path
            // from corner 0. A moveDistance of -10 runs out of corners, so it returns the last
            // corner with isOverflow set.
            if (moveDistance < 0f && _movePointerDistanceList != null)
            {
                float distanceFromFirstNode = 0f;
                for (int i = _nowIndex - 1; i < _tmpMovePointerList.Length; ++i) // 현재 목표 위치 부터 체크
                {
                    if (i == (_nowIndex - 1))
                    {
                        distanceFromFirstNode = _movePointerDistanceList[i]; // 첫번째 한계점 기준으로 이동 거리 계산
                    }

                    float distance = (_movePointerDistanceList[i] - distanceFromFirstNode) + moveDistance;

                    if (distance < 0f)
                    {
                        if (i == (_tmpMovePointerList.Length - 1)) // 마지막 이면
                        {
                            isOverflow = true;
                            return _tmpMovePointerList[i];
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else if (distance == 0f)
                    {
                        return _tmpMovePointerList[i];
                    }
                    else
                    {
                        Vector3 tmpDir = (_tmpMovePointerList[i] - _tmpMovePointerList[i - 1]).normalized;
                        // Steps back from point i by how far it lies past the target.
                        return _tmpMovePointerList[i] - tmpDir * distance;
                    }
                }
            }

            // Non-negative distances and a null path fall through to here: the caller's position
            // comes back with isOverflow set.
            isOverflow = true;
            return currentPos;
        }

        public bool checkMoveTarget()
        {
            Vector3 tmpMoveTaget = getNowTargetPointer();
            tmpMoveTaget.y = _ownerActor.gameObject.transform.position.y; // y값 통일
            float distance = Vector3.Distance(_ownerActor.gameObject.transform.position, tmpMoveTaget);
            if (distance < _checkDistance)
            {
                return true;
            }

            return false;
        }

        public bool CheckMovedPointer()
        {
            // An index of 0, as after ResetMovedPointer, returns early and skips the jump checks
            // unless a jump is in progress; every path through the method returns true.
            if (_isJumping == false)
            {
                if (_nowIndex - 1 < 0)
                {
                    return true;
                }
            }

            if (_ownerActor.actorInfo.jobType == JOBTYPE.NINJA)
            {
                // Starts a jump when the area mask sampled under the actor is 4. A jump in
                // progress ends once the direction to its end point no longer matches
                // jumpTargetDir.
                if (_isJumping == false && GetNowAreaIndex() == 4)
                {
                    ChangeStateJumping();
                }
                else if (_isJumping == true && CheckJumpDir() == true)
                {
                    ChangeStateMoving();
                }
            }

            return true;
        }


        public int GetNowAreaIndex()
        {
            // Returns NavMeshHit.mask of the nearest navmesh point within 5 units, or -1 when none
            // is found; this bit mask is the value CheckMovedPointer compares.
            if (NavMesh.SamplePosition(this._ownerActor.transform.position, out NavMeshHit hit, 5.0f, NavMesh.AllAreas))
            {
                return hit.mask;
            }

            return -1;
        }


        /// <summary>
        /// The owner must be an ActorSquad, because it is cast to one to play the jump animation.
        /// </summary>
        public void ChangeStateJumping()
        {
            _isJumping = true;
            Vector3 nowPosition = _ownerActor.transform.position; // 도약 객체의 현재 위치

            // With x fixed at 0, these distances reduce to the z gap to each jump edge. For
            // jumpPosZ (2, 6) and actor z 2.3, the actor snaps to z 2 and the end is z 6 with
            // direction +z; at z 5.8 it snaps to 6 and heads for 2 along -z.
            float distance01 = Vector2.Distance(new Vector2(0, GameManager.getInstance.battleManager.battleGroundSetting.jumpPosZ.x), new Vector2(0, nowPosition.z));
            float distance02 = Vector2.Distance(new Vector2(0, GameManager.getInstance.battleManager.battleGroundSetting.jumpPosZ.y), new Vector2(0, nowPosition.z));

            // 도약 객체의 위치는 지면에 닿아있으므로 y 값 조작은 필요없으며, 끝지점 위치를 구한다.
            float orgPositionZ;
            float jumpPositionZ;

            if (distance01 < distance02)
            {
                orgPositionZ = GameManager.getInstance.battleManager.battleGroundSetting.jumpPosZ.x;
                jumpPositionZ = GameManager.getInstance.battleManager.battleGroundSetting.jumpPosZ.y;
                jumpTargetDir = new Vector3(0, 0, 1);
            }
            else
            {
                orgPositionZ = GameManager.getInstance.battleManager.battleGroundSetting.jumpPosZ.y;
                jumpPositionZ = GameManager.getInstance.battleManager.battleGroundSetting.jumpPosZ.x;
                _ownerActor.transform.position = nowPosition;
                jumpTargetDir = new Vector3(0, 0, -1);
            }

            nowPosition.z = orgPositionZ;
            _ownerActor.transform.position = nowPosition;

            jumpTargetPos = new Vector3(nowPosition.x, nowPosition.y, jumpPositionZ);

            ((ActorSquad) _ownerActor).setSoldierAnimation(SoldierController.ANIMATION.JUMP);
        }

        public bool CheckJumpDir()
        {
            // The normalized direction flips once the actor passes the end and becomes zero
            // exactly at it, and both cases differ from jumpTargetDir, so both return true.
            Vector3 dir = (this.jumpTargetPos - this._ownerActor.gameObject.transform.position).normalized;

            if (dir != jumpTargetDir)
            {
                return true;
            }

            return false;
        }

        public void ChangeStateMoving()
        {
            _isJumping = false;
            ResetMovedPointer();
        }

        public void ResetMovedPointer()
        {
            _isMoving = false;
            _movePointerList = new Vector3[0];
            _nowIndex = 0;
        }


        public int GetAreaMask()
        {
            // A NINJA whose target stands outside the area boundary may path through every area;
            // all other cases return mask 1, which allows the first area only.
            if (_ownerActor.actorInfo.jobType == JOBTYPE.NINJA)
            {
                if (CheckTargetActorIsOtherSide())
                {
                    return NavMesh.AllAreas;
                }
            }

            return 1;
        }

        public bool CheckTargetActorIsOtherSide()
        {
            // The target counts as being on the other side when its z lies outside the
            // areaBoundary range x to y; with no target the result is false.
            if (((ActorSquad) _ownerActor).targetSystem.target != null)
            {
                Actor target = ((ActorSquad) _ownerActor).targetSystem.target;
                Vector2 stopBoundary = GameManager.getInstance.battleManager.battleGroundSetting.areaBoundary;
                if (target.transform.position.z < stopBoundary.x || stopBoundary.y < target.transform.position.z)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region debug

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
                paths[i].y = _ownerActor.gameObject.transform.position.y;
            }

            SetDestination(paths);
        }

        #endregion
    }
}
