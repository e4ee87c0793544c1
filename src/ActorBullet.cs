/*
 * Moves a projectile in a straight line from a start point to a fixed target point and applies its
 * damage when it arrives. Fire records both positions and the direction, MoveStart turns movement
 * on, Update steps the object each frame until it reaches or would pass the target, and End
 * resolves the hit. End damages either the single target actor or every opposing actor within the
 * explosion radius. Online battles send that damage as a network attack command; other battles
 * call receiveAttack directly. SetInit chooses between the single-target and area modes, and Fire
 * leaves the mode unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// 타워 포신에서 발싸되는 객체
    /// </summary>
    public class ActorBullet : MonoBehaviour
    {
        public const float DefaultSpeed = 3f;

        [SerializeField] private float _speed = DefaultSpeed;
        /// <summary>
        /// World-space radius searched around the impact point in range mode; every actor inside
        /// takes the full damage, with no falloff.
        /// </summary>
        [SerializeField] private float _explosionRadius = 3.0f;

        [SerializeField] private Vector3 _startPosition;
        [SerializeField] private Vector3 _targetPosition;
        /// <summary>
        /// Arrival tolerance checked in Update; when it is 0, only the overshoot test in Update
        /// ends the flight.
        /// </summary>
        [SerializeField] private float _radius;
        [SerializeField] private Vector3 _dir;

        [SerializeField] private bool _isActive = true;

        [SerializeField] private Actor _attackActor;
        [SerializeField] private Actor _targetActor;


        private int _damageTextType;
        [SerializeField] private float _inpactTime;

        [SerializeField] private bool _attackTypeIsRange;
        [SerializeField] private int _damage;

        [SerializeField] private bool _moveFlag;

        [SerializeField] private float startTime;
        private System.Action onDamagedCallback;

        /// <summary>
        /// Instantiates the shared bullet prefab held by battleActorManager at the given pose; the
        /// result is null if the new object has no ActorBullet component.
        /// </summary>
        public static ActorBullet Create(Vector3 pos, Quaternion rotate)
        {
            GameObject actor = GameObject.Instantiate(GameManager.getInstance.battleActorManager.actorBulletPref, pos, rotate);
            if (actor == null)
            {
                return null;
            }

            return actor.GetComponent<ActorBullet>();
        }

        public string _guid { get; private set; }
        
        public Actor attackActor
        {
            get { return _attackActor; }
            set { _attackActor = value; }
        }

        public Actor targetActor
        {
            get { return _targetActor; }
            set { _targetActor = value; }
        }

        public void SetGuid(string pGuid)
        {
            _guid = pGuid;
        }


        public bool isActive
        {
            get { return _isActive; }
        }

        /// <summary>
        /// 총알의 타입 정보를 할당하여 초기화시킬 수 있다.
        /// <param name="attackIsRange">원거리 공격인지 여부</param>
        /// </summary>
        public void SetInit(bool attackIsRange=false)
        {
            // Marks the bullet active again and stores the mode that End reads; Fire does not
            // touch the mode, so it carries over to later shots until this is called again.
            _isActive = true;
            _attackTypeIsRange = attackIsRange;
        }
        
        
        /// <summary>
        /// 총알을 발사합니다. 
        /// </summary>
        public void Fire(Actor start, Actor target, int damage)
        {
            // Builds an id from the shooter's guid and its own shot counter, then advances the
            // counter, so successive shots from one actor get distinct ids ending in _0, _1 and so
            // on.
            _guid = start.actorInfo.guid + "_" + start.fireBulletIndex;
            start.fireBulletIndex++;

            // Positions are copied once, so a target that moves after firing does not redirect the
            // bullet; it lands where the target stood.
            _startPosition = start.gameObject.transform.position;
            _targetPosition = target.gameObject.transform.position;

            _attackActor = start;
            _targetActor = target;

            _damageTextType = _attackActor.army == ARMY.ALLY ? (int) DamageTextGenerator.DamageTextType.AllyAttack : (int) DamageTextGenerator.DamageTextType.EnemyAttack;

            _dir = (_targetPosition - _startPosition).normalized;
            _damage = damage;
            this.gameObject.transform.position = _startPosition;
            MoveStart();
        }

        /// <summary>
        /// Position-only firing leaves the attacker, target and damage text type as they were, and
        /// End still uses them to deal damage.
        /// </summary>
        public void Fire(Vector3 start, Vector3 target, int damage)
        {
            _startPosition = start;
            _targetPosition = target;
            _dir = (_targetPosition - _startPosition).normalized;
            _damage = damage;
            this.gameObject.transform.position = _startPosition;
            MoveStart();
        }



        /// <summary>
        /// 날라가도록 설정합니다.(Update에서 이동)
        /// </summary>
        public void MoveStart()
        {
            _isActive = true;
            this.gameObject.SetActive(true);
            _moveFlag = true;
        }
        
        /// <summary>
        /// Straight-line flight time is distance divided by speed; for example, 6 units at the
        /// default speed of 3 gives 2 seconds. The clamp only keeps the result non-negative.
        /// </summary>
        public static float EstimateHitTime(Vector3 firePos, Vector3 targetPos, float speed = DefaultSpeed)
        {
            float distance = Vector3.Distance(firePos, targetPos);
            float estimTime = Mathf.Clamp(distance / speed, 0f, float.MaxValue);
            return estimTime;
        }

        void Update()
        {
            if (!_moveFlag)
            {
                return;
            }

            Vector3 nextPos = this.transform.position + _dir * BattleMain.deltaTime * _speed;
            if (Vector3.Distance(this.gameObject.transform.position, _targetPosition) <= _radius)
            {
                End();
                return;
            }

            // Overshoot test: while nextPos is still short of the target, the direction to the
            // target equals _dir. Once a step would carry the bullet past the target, that
            // direction flips and End runs instead of the move. Unity compares vectors
            // approximately, so rounding noise does not trigger this.
            Vector3 tmpDir = (_targetPosition - nextPos).normalized;
            if (tmpDir != _dir)
            {
                End();
                return;
            }

            this.gameObject.transform.position = nextPos;
        }

        public void End()
        {
            _isActive = false;
            _moveFlag = false;
            // Snapping to the target point makes the impact exact even after an overshoot, and the
            // range search below is centred on this point.
            this.gameObject.transform.position = _targetPosition;
            
            if (!_attackTypeIsRange)
            {
                // Online battles send an attack command through BattleNetworkSystem instead of
                // applying the damage here.
                if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
                {
                    BattleNetworkSystem.getInstance.CreateAttackCommand(attackActor, new Actor[] {_targetActor}, new int[] {_damage}, _damageTextType, AttackCommand.ProcType.OnlyDamage);
                }
                else
                {
                    _targetActor.receiveAttack(_attackActor, _damage, _damageTextType);
                }
            }
            else
            {
                Vector3 pointPosition = this.gameObject.transform.position;
                // An ALLY attacker searches ENEMY and NONE actors; an attacker of any other army
                // searches ALLY and NONE.
                List<Actor> hitActorList = GameManager.getInstance.battleActorManager.GetPointRangeActor(pointPosition, _explosionRadius, new ARMY[] {_attackActor.army == ARMY.ALLY ? ARMY.ENEMY : ARMY.ALLY, ARMY.NONE});

                if (hitActorList != null && hitActorList.Count > 0)
                {
                    if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
                    {
                        int[] damages = new int[hitActorList.Count];
                        for (int i = 0; i < hitActorList.Count; i++)
                        {
                            damages[i] = _damage;
                        }
                        BattleNetworkSystem.getInstance.CreateAttackCommand(attackActor, hitActorList.ToArray(), damages, _damageTextType, AttackCommand.ProcType.OnlyDamage);
                    }
                    else
                    {
                        for (int i = 0; i < hitActorList.Count; i++)
                        {
                            hitActorList[i].receiveAttack(_attackActor, _damage, _damageTextType);
                        }
                    }
                }
            }

            this.gameObject.SetActive(false);
        }

        [ContextMenu("FIRE")]
        public void DEBUG_FIRE()
        {
            Fire(_startPosition, _targetPosition, 100);
        }
    }
}
