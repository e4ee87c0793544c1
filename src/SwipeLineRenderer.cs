/*
 * Shows a swipe gesture as a LineRenderer drawn through the points collected so far. InitSwipe
 * starts a new point list, UpdateSwipe adds a point or moves the last one, EndSwipe adds the final
 * point, and each of them redraws. ResetSwipeLine empties the list and hides the line. A list with
 * one point or none is drawn as a 5-unit vertical stub, so a single touch still shows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Lambda
{
    public class SwipeLineRenderer : MonoBehaviour
    {
        
        [SerializeField] List<Vector3> _movePointerList;
        [SerializeField] LineRenderer m_line;

        public SwipeLineRenderer() 
        {
            
        }
       
        
        void Start()
        {
            // The list is created here, so the swipe calls rely on Start having run.
            _movePointerList = new List<Vector3>();
        }

        public void InitSwipe(Vector3 position)
        {
            _movePointerList.Clear();
            _movePointerList.Add( position);
        }

        /// <summary>
        /// lastPointUpdate replaces the newest point instead of adding one, so the line's end moves
        /// without the list growing. It needs at least one point, from InitSwipe.
        /// </summary>
        public void UpdateSwipe(Vector3 position, bool lastPointUpdate = false)
        {
            if (!m_line.gameObject.activeSelf)
            {
                m_line.gameObject.SetActive(true);
            }
            
            if (lastPointUpdate)
            {
                _movePointerList[_movePointerList.Count - 1] = position;
            }
            else
            {
                _movePointerList.Add( position);
            }

            drawNavMeshPath();
        }

        public void EndSwipe(Vector3 position)
        {
            _movePointerList.Add( position);
            drawNavMeshPath();
        }

        public void ResetSwipeLine()
        {
            _movePointerList.Clear();
            m_line.positionCount = 0;
            m_line.gameObject.SetActive(false);
        }

        public void DrawSwipeLine(List<Vector3> positionList)
        {
            // Stores the caller's list itself, so later clears in this class also empty that list.
            _movePointerList = positionList;

            if (!m_line.gameObject.activeSelf)
            {
                m_line.gameObject.SetActive(true);
            }
            
            drawNavMeshPath();
        }


        /// <summary>
        /// Every call in this class passes no arguments, so the line is always drawn blue.
        /// </summary>
        private void drawNavMeshPath(Vector3? targetPosition = null, bool redColor = false)
        {
            m_line.startColor = redColor ? Color.red : Color.blue;
            m_line.endColor = redColor ? Color.red : Color.blue;
            if (_movePointerList != null && _movePointerList.Count != 0)
            {
                int cnt = _movePointerList.Count;
                // One point becomes that point plus a second point 5 units above it, so
                // positionCount is 2.
                if (cnt == 1)
                {
                    Vector3[] path = new Vector3[]{
                        _movePointerList[0], 
                        new Vector3(_movePointerList[0].x, _movePointerList[0].y + 5f, _movePointerList[0].z) 
                    }; 
                    m_line.positionCount = _movePointerList.Count + 1;
                    m_line.SetPositions(path);
                }
                else 
                {
                    m_line.positionCount = _movePointerList.Count;
                    m_line.SetPositions(_movePointerList.ToArray()); 
                }
                return;
            }
            // With no points, the stub starts at this object's own position.
            Vector3 pos = this.gameObject.transform.position;
            Vector3[] path2 = new Vector3[]{
                pos, 
                new Vector3(pos.x, pos.y + 5f, pos.z) 
            };
            m_line.positionCount = path2.Length;
            m_line.SetPositions(path2);
            
            
        }
        
    }
}
