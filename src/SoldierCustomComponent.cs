/*
 * Holds one soldier model's attack state and a queue of callbacks run when its attack lands.
 * SoldierController sets the flag through PlayAttackAnim or PlayNonAttackAnim. An effect event
 * spawns an effect on m_parent, clears the flag and, when customAttack is set, runs the oldest
 * queued callback. Callbacks run first in, first out, one per event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    public class SoldierCustomComponent : MonoBehaviour
    {
        [SerializeField] GameObject m_parent;
        [SerializeField] private bool _isAttack;
        [SerializeField] private bool _customAttack;
        [SerializeField] public GameObject attackEffect;
        
        /// <summary>
        /// Pending hit callbacks: SetAttackInvokeCallBack adds at the back, and AttackInvoke
        /// removes from the front.
        /// </summary>
        [SerializeField] private Queue<Action> _attackActionCallBack = new Queue<Action>();
        
        public bool isAttack
        {
            set => _isAttack = value;
            get => _isAttack;
        }
       

        public bool customAttack
        {
            get => _customAttack;
        }
        
        public int attackCallBackCount
        {
            get => _attackActionCallBack.Count;
        }
        
        private GameObject FindChild(Transform parent, string childName)
        {
            // Passing true includes inactive objects. The search also covers parent itself, and
            // the first name match wins.
            Transform[] allChildren = parent.GetComponentsInChildren<Transform>(true);
            foreach (Transform t in allChildren)
            {
                if (t.name == childName)
                {
                    return t.gameObject;
                }
            }
        
            return null;
        }
        
        public GameObject GetAttackEffect()
        {
            // Looks up a child named Boweffect only while no effect is set, and keeps what it
            // finds; the result is null if none exists.
            if (!attackEffect)
            {
                attackEffect = FindChild(transform, "Boweffect");
                
            }

            return attackEffect;
            
        }
        
        public void HideAttackEffect()
        {
            GetAttackEffect();
            if (attackEffect)
                attackEffect.SetActive(false);
            
        }
        
        /// <summary>
        /// // 잡병의 공격 수행시 캐릭 본체가 아닌 다른 오브젝트에서 호출으로 대체해주는 역할
        /// </summary>
        public void GunAttckEffectEvent(string s)
        {
            // Spawns at m_parent, not at this object, then finishes the attack as
            // AttackInvokeEvent does.
            GameManager.getInstance.effect.spawn(m_parent, s);
            AttackInvokeEvent();
        }

        public void AttckEffectEvent(string s)
        {
            GameManager.getInstance.effect.spawn(m_parent, s);
            AttackInvokeEvent();
        }
        
        /// <summary>
        /// 일반몹의 공격 애니메이션 종료시 수행
        /// </summary>
        public void AttackInvokeEvent()
        {
            _isAttack = false;
            
            AttackInvoke();
        }
        
        public void PlayAttackAnim()
        {
            _isAttack = true;
        }
        
        public void PlayNonAttackAnim()
        {
            _isAttack = false;
        }

        /// <summary>
        /// 공격 수행 이벤트
        /// </summary>
        public void AttackInvoke()
        {
            // Without customAttack the queue is left alone, so queued callbacks stay in it. With
            // several queued, each call runs only the oldest.
            if(!_customAttack)
                return;

            if (_attackActionCallBack.Count != 0)
            {
                var callbackAction = _attackActionCallBack.Dequeue();
                callbackAction.Invoke();
            }

        }

        /// <summary>
        /// 몹의 공격 수행시 등록된 스크립트로 콜백으로 데미지등을 수행시키기 위함.
        /// </summary>
        public void SetAttackInvokeCallBack(Action action)
        {
            _attackActionCallBack.Enqueue(action);
        }

    }
}
