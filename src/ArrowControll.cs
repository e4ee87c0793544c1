/*
 * Plays an arrow particle effect along a ballistic arc from this object to a target. SetParameter
 * sets the shooter, target and launch angle. ShotArrow then calls CalculateVelocity for the launch
 * velocity, which also writes flightDuration. It feeds both into the particle system's
 * velocity-over-lifetime and main modules, then plays it. A call made while the particles are
 * still playing is ignored.
 */
using System;
using UnityEngine;

namespace Lambda
{
    public class ArrowControll : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("射出するオブジェクトをここに割り当てる")]
        private GameObject ThrowingObject;
        [SerializeField]
        [Tooltip("標的のオブジェクトをここに割り当てる")]
        private GameObject TargetObject;
        [SerializeField]
        [Tooltip("射出する角度")]
        [Range(1f, 89f)]
        private float ThrowingAngle;
        [SerializeField]
        [Tooltip("ArrowParticle")]
        private ParticleSystem arrow;

        /// <summary> 飛行時間 </summary> 
        public float flightDuration;
        public Vector3 calcStartPos;
        public Vector3 targetPos;
        public float setFlightTime = 1f;

        private void Start()
        {
        }
        public void SetParameter(GameObject target, float angle = 30f)
        {
            TargetObject = target;
            // The shooter is always this object, so the arc starts from this transform's position
            // at the time of the shot.
            ThrowingObject = this.gameObject;
            ThrowingAngle = angle;
        }

        public void ShotArrow()
        {
            if (arrow == null)
            {
                // With no particle system assigned in the inspector, one on the same GameObject is
                // used.
                arrow = this.GetComponent<ParticleSystem>();
            }
            // Ignoring a call while playing keeps a running flight from being restarted with new
            // velocities.
            if (arrow.isPlaying)
            {
                return;
            }
            if (ThrowingObject != null && TargetObject != null)
            {
                Vector3 targetPos = TargetObject.transform.position;
                this.targetPos = targetPos;
                // アークの角度を取得
                float ang = ThrowingAngle;
                // This call must come before the main-module settings below, because it is what
                // writes flightDuration.
                var v = CalculateVelocity(ThrowingObject.transform.position, targetPos, ang);
                calcStartPos = ThrowingObject.transform.position;
                // 初期の回転をリセットしておく
                ThrowingObject.transform.rotation = Quaternion.identity;

                var pivx = arrow.velocityOverLifetime;
                pivx.x = v.x;
                pivx.y = v.y;
                pivx.z = v.z;

                var main = arrow.main;
                // The simulation runs flightDuration / setFlightTime times faster, and particles
                // live half the flight duration. For example, a flightDuration of 2 and a
                // setFlightTime of 1 gives a simulation speed of 2 and a start lifetime of 1.
                main.simulationSpeed = flightDuration / setFlightTime;
                main.startLifetime = (flightDuration / 2f);

                arrow.Play();
            }
            else
            {
                // The object is destroyed before the exception is thrown, so callers catching it
                // no longer have this arrow.
                Destroy(this.gameObject);
                throw new Exception("射出するオブジェクトまたは標的のオブジェクトが未設定です。");
            }
        }

        // A地点，B地点，B時点の角度を指定して初速を求める
        // θ = 射出角 なので-90～90度で与える
        private Vector3 CalculateVelocity(Vector3 pointA, Vector3 pointB, float angle)
        {
            // Converts degrees to radians, the same conversion as Mathf.Deg2Rad used below.
            float rad = angle * Mathf.PI / 180;

            //水平方向の距離
            float x = Vector2.Distance(new Vector2(pointA.x, pointA.z), new Vector2(pointB.x, pointB.z));
            //垂直方向の距離
            float y = pointA.y - pointB.y;

            // Projectile launch speed is v = sqrt(g·x² / (2·cos²θ·(x·tanθ + y))), with y = start
            // height minus target height; Physics.gravity.y is negative, so its negation is
            // positive. When x·tanθ + y is negative, the angle cannot reach the target and the
            // square root yields NaN.
            float speed = Mathf.Sqrt(-Physics.gravity.y * Mathf.Pow(x, 2) / (2 * Mathf.Pow(Mathf.Cos(rad), 2) * (x * Mathf.Tan(rad) + y)));

            // This is the horizontal speed component, so x / vz is the time needed to cover the
            // horizontal distance. flightDuration is assigned before the NaN check, so it also
            // holds NaN when the target is unreachable.
            float vz = speed * Mathf.Cos(angle * Mathf.Deg2Rad);

            flightDuration = x / vz;

            if (float.IsNaN(speed))
            {
                return Vector3.zero;
            }
            else
            {
                // The direction takes the horizontal offset as its XZ part and x·tanθ as its rise,
                // so its elevation equals the launch angle. For example, x = 10 at 45° gives a
                // rise of 10. It is then normalized and scaled to the computed speed.
                return (new Vector3(pointB.x - pointA.x, x * Mathf.Tan(rad), pointB.z - pointA.z)).normalized * speed;
            }
        }

    }
}
