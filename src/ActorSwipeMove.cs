/*
 * Records a swipe as a list of ground points. Screen positions are raycast onto colliders on the
 * "BattleStage" layer, flattened to one fixed height, and mirrored to an optional
 * SwipeLineRenderer. InitSwipe must run first, because it creates the list that UpdateSwipe,
 * UpdateSwipe_Force and EndSwipe append to. UpdateSwipe drops points that are not farther than
 * _distance from the last one. When a new point continues the last segment almost straight,
 * UpdateSwipe moves the last point instead of adding one, so the list mostly holds the turns of
 * the gesture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Timeline;

namespace Lambda
{
    /// <summary>
    /// 스와이프에 대한 계산만 담당
    /// </summary>
    [System.Serializable]
    public class ActorSwipeMove
    {
        /// <summary>
        /// Height that the public swipe methods flatten every point to; Update stores raw hit
        /// points without it.
        /// </summary>
        private const float SwipePositionY = 0.08156729f;

        private SwipeLineRenderer _swipeLineRenderer;
        [SerializeField] private List<Vector3> _mousePosition;
        public Camera _camera;

        [SerializeField] private bool _swipeMode;
        /// <summary>
        /// Minimum spacing in world units; CheckDistance requires a gap strictly greater than this
        /// value.
        /// </summary>
        public float _distance = 0.5f;


        public ActorSwipeMove(Camera camera, SwipeLineRenderer renderer = null)
        {
            _camera = camera;
            _swipeLineRenderer = renderer;
        }

        /// <summary>
        /// Returns the live list, so callers see later additions; mousePosition below returns a
        /// separate array copy.
        /// </summary>
        public List<Vector3> mousePositionList
        {
            get
            {
                return _mousePosition;
            }
        }
        
        public Vector3[] mousePosition
        {
            get { return _mousePosition.ToArray(); }
        }

        public bool swipeMode
        {
            get { return _swipeMode; }
            set { _swipeMode = value; }
        }

        public void InitSwipe(Vector3 position)
        {
            position.y = SwipePositionY;
            _mousePosition = new List<Vector3>();
            _mousePosition.Add(position);

            if (_swipeLineRenderer != null)
            {
                _swipeLineRenderer.InitSwipe(position);
            }
        }

        /// <summary>
        /// Takes a world position rather than a screen position and appends it with no raycast and
        /// no spacing or angle filtering.
        /// </summary>
        public void UpdateSwipe_Force(Vector3 position)
        {
            position.y = SwipePositionY;
            _mousePosition.Add(position);

            if (_swipeLineRenderer != null)
            {
                _swipeLineRenderer.UpdateSwipe(position, false);
            }
        }
        
        
        public void UpdateSwipe(Vector3 position)
        {
            RaycastHit hit;
            // Only BattleStage colliders are hit; if the ray misses, the input is ignored and
            // nothing is recorded.
            Ray ray = _camera.ScreenPointToRay(position);
            if (Physics.Raycast(ray, out hit, float.MaxValue, LayerMask.GetMask("BattleStage")))
            {
                if (LayerMask.LayerToName(hit.collider.gameObject.layer).Equals("BattleStage"))
                {
                    Vector3 position2 = hit.point;
                    position2.y = SwipePositionY;

                    // Compared against the last stored point; with _distance 0.5, a hit 0.4 away
                    // is dropped and one 0.6 away is kept.
                    if (CheckDistance(_mousePosition[_mousePosition.Count - 1], position2))
                    {
                        if (_mousePosition.Count > 1)
                        {
                            // Example: stored points (0,y,0) and (1,y,0), then a hit at (2,y,0),
                            // make a 0-degree turn, so (1,y,0) is replaced by (2,y,0) and the
                            // renderer receives true. A hit at (2,y,1) turns 45 degrees instead,
                            // so it is appended and the renderer receives false.
                            if (CheckRotate(hit.point))
                            {
                                _mousePosition[_mousePosition.Count - 1] = position2;

                                if (_swipeLineRenderer != null)
                                {
                                    _swipeLineRenderer.UpdateSwipe(position2, true);
                                }
                            }
                            else
                            {
                                _mousePosition.Add(position2);
                                if (_swipeLineRenderer != null)
                                {
                                    _swipeLineRenderer.UpdateSwipe(position2, false);
                                }
                            }
                        }
                        else
                        {
                            // With a single point there is no previous segment to measure an angle
                            // against, so the point is always appended.
                            _mousePosition.Add(position2);
                            if (_swipeLineRenderer != null)
                            {
                                _swipeLineRenderer.UpdateSwipe(position2, false);
                            }
                        }
                    }
                }
            }
        }

        public void EndSwipe(Vector3 position)
        {
            RaycastHit hit;
            Ray ray = _camera.ScreenPointToRay(position);

            if (Physics.Raycast(ray, out hit, float.MaxValue, LayerMask.GetMask("BattleStage")))
            {
                if (LayerMask.LayerToName(hit.collider.gameObject.layer).Equals("BattleStage"))
                {
                    Vector3 position2 = hit.point;
                    position2.y = SwipePositionY;

                    // The final point skips the spacing check, so it can lie close to the previous
                    // point; if the ray misses, the swipe ends with no final point.
                    _mousePosition.Add(position2);

                    if (_swipeLineRenderer != null)
                    {
                        _swipeLineRenderer.EndSwipe(position2);
                    }
                }
            }
        }

        public void HideLine()
        {
            if (_swipeLineRenderer != null)
            {
                _swipeLineRenderer.ResetSwipeLine();
            }
        }

        /// <summary>
        /// Mouse-driven variant: pressing the button restarts the list at the hit, holding it
        /// appends hits farther than _distance, and releasing it appends the last hit. It does no
        /// angle merging and stores unflattened heights.
        /// </summary>
        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit hit;
                Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit, float.MaxValue, LayerMask.GetMask("BattleStage")))
                {
                    if (LayerMask.LayerToName(hit.collider.gameObject.layer).Equals("BattleStage"))
                    {
                        _mousePosition = new List<Vector3>();
                        _mousePosition.Add(hit.point);
                    }
                }
            }
            else if (Input.GetMouseButton(0))
            {
                RaycastHit hit;
                Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit, float.MaxValue, LayerMask.GetMask("BattleStage")))
                {
                    if (LayerMask.LayerToName(hit.collider.gameObject.layer).Equals("BattleStage"))
                    {
                        if (CheckDistance(_mousePosition[_mousePosition.Count - 1], hit.point))
                        {
                            _mousePosition.Add(hit.point);
                        }
                    }
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                RaycastHit hit;
                Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit, float.MaxValue, LayerMask.GetMask("BattleStage")))
                {
                    if (LayerMask.LayerToName(hit.collider.gameObject.layer).Equals("BattleStage"))
                    {
                        _mousePosition.Add(hit.point);
                    }
                }
            }
        }

        public bool CheckDistance(Vector3 position, Vector3 target)
        {
            float distance = Vector3.Distance(position, target);
            if (distance > _distance)
            {
                return true;
            }

            return false;
        }

        public bool CheckRotate(Vector3 newPosition)
        {
            // Angles are measured between path segments: the last segment and the one to the new
            // point.
            newPosition.y = SwipePositionY;
            Vector3 lastPosition = _mousePosition[_mousePosition.Count - 1];
            // Vector3.Angle gives degrees from 0 to 180, so the 0.5 limit accepts only
            // near-straight continuations; at least two stored points are needed.
            float distance = Vector3.Angle(lastPosition - _mousePosition[_mousePosition.Count - 2], newPosition - lastPosition);

            float limitAngle = 0.5f;
            if (Mathf.Abs(distance) > limitAngle)
            {
                // false means a real turn, which UpdateSwipe records as a new point.
                return false;
            }

            return true;
        }
    }
}
