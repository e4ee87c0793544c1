/*
 * Holds one job or unit row of master data as Unity-serializable private fields and exposes each
 * through a property, with several getters converting the stored integer into the unit the game
 * reads. Percent-style fields are kept as whole numbers and returned divided by 100, while the two
 * attack range fields and the search range map a 0–100 style scale onto small integer steps. Every
 * converting setter writes its argument straight into the raw field, cast to int where the
 * property is float, so it takes the stored scale rather than the value its getter returns. No
 * field is validated or clamped.
 */
using UnityEngine;
using System;

namespace Lambda
{
	[System.Serializable]
	public class MasterJobInfo
    {
        /// <summary>
        /// Kept apart from _unitType below although both hold a JOBTYPE; setting jobType does not
        /// change unitType or the reverse.
        /// </summary>
        [SerializeField]
        JOBTYPE m_jobTypeID;
        public JOBTYPE jobType
        {
            get
            {
                return m_jobTypeID;
            }
            set
            {
                m_jobTypeID = value;
            }
        }

        /**
         * 攻撃ターゲット数を返す
         * @return 振り分けターゲットの数
         * */
        public int attackTargetNum
        {
            // Returns 1 on every call, independent of any stored field.
            get
            {
                return 1;
            }
        }

        /**
         * 索敵範囲1を返す
         * @return 索敵範囲1
         * */
        public int searchRangeValue1
        {
            // Reads through searchRange, so it yields the converted step count (26 for the default
            // 600), not the raw field.
            get
            {
                return this.searchRange;
            }
            // Writes the raw value through searchRange, so writing back a value just read
            // re-scales it: reading 26 and assigning it stores 26, which then reads as 2 +
            // (int)1.04 = 3.
            set
            {
                this.searchRange = value;
            }
        }

        [SerializeField]
        JOBTYPE _unitType;
        [SerializeField]
        string _unitName = string.Empty;
        [SerializeField]
        string _unitShortName = string.Empty;
        [SerializeField]
        string _imageID = "unknown";
        /// <summary>
        /// Delays are stored in hundredths; the default 1 reads back as 0.01 through activateDelay
        /// and standbyDelay.
        /// </summary>
        [SerializeField]
        int _activateDelay = 1;
        [SerializeField]
        int _standbyDelay = 1;
        /// <summary>
        /// Rate fields are percentages where 100 reads as 1.0 through their float properties.
        /// </summary>
        [SerializeField]
        int _hpRate = 100;
        [SerializeField]
        int _defRate = 100;
        [SerializeField]
        int _atkRate = 100;
        [SerializeField]
        int _structAtkRate = 100;
        [SerializeField]
        int _atkSpeedRate = 100;
        [SerializeField]
        int _atkType = 1;
        [SerializeField]
        int _hitRange = 1;
        [SerializeField]
        int _damageDelay = 0;
        /// <summary>
        /// Attack range bounds use a 0–100 scale that atkRangeMax and atkRangeMin turn into integer
        /// steps.
        /// </summary>
        [SerializeField]
        int _atkRangeMax = 100;
        [SerializeField]
        int _atkRangeMin = 0;
        [SerializeField]
        int _moveSpeed = 100;
        [SerializeField]
        MoveAreaType _moveType = MoveAreaType.GROUND;
        [SerializeField]
        AttackTargetType _targetType = AttackTargetType.NEARACTOR;
        [SerializeField]
        bool _targetChange = false;
        /// <summary>
        /// The default 600 reads as 2 + (int)(6 * 4) = 26 through searchRange.
        /// </summary>
        [SerializeField]
        int _searchRange = 600;
        [SerializeField]
        string _desc = string.Empty;

        /* ーーーーーーーーーーーーーーーーーーーーーー */

        public JOBTYPE unitType
        {
            get
            {
                return _unitType;
            }
            set
            {
                _unitType = value;
            }
        }
        
        public string unitName
        {
            get
            {
                return _unitName;
            }
            set
            {
                _unitName = value;
            }
        }
        public string unitShortName
        {
            get
            {
                return _unitShortName;
            }
            set
            {
                _unitShortName = value;
            }
        }

        public string imageID
        {
            get
            {
                return _imageID;
            }
            set
            {
                _imageID = value;
            }
        }

        public float standbyDelay
        {
            get
            {
                // Divides the stored hundredths by 100; the leading 1f leaves the value unchanged,
                // so 250 gives 2.5.
                return 1f * (_standbyDelay / 100f);
            }
            set
            {
                // The float is truncated toward zero and stored as hundredths without scaling, so
                // assigning 2.5 stores 2, which reads back as 0.02; to read 2.5 back the caller
                // has to assign 250.
                _standbyDelay = (int)value;
            }
        }

        public float activateDelay
        {
            get
            {
                return 1f * (_activateDelay / 100f);
            }
            set
            {
                _activateDelay = (int)value;
            }
        }

        public float hpRate
        {
            get
            {
                // A stored 150 gives 1.5; defRate, atkRate, structAtkRate, atkSpeedRate and
                // moveSpeed follow the same divide-by-100 pattern, and each of their setters
                // truncates the float to int without multiplying.
                return _hpRate / 100f;
            }
            set
            {
                _hpRate = (int)value;
            }
        }

        public float defRate
        {
            get
            {
                return _defRate / 100f;
            }
            set
            {
                _defRate = (int)value;
            }
        }

        public float atkRate
        {
            get
            {
                return _atkRate / 100f;
            }
            set
            {
                _atkRate = (int)value;
            }
        }

        public float structAtkRate
        {
            get
            {
                return _structAtkRate / 100f;
            }
            set
            {
                _structAtkRate = (int)value;
            }
        }

        public float atkSpeedRate
        {
            get
            {
                return _atkSpeedRate / 100f;
            }
            set
            {
                _atkSpeedRate = (int)value;
            }
        }

        public int atkType
        {
            get
            {
                return _atkType;
            }
            set
            {
                _atkType = value;
            }
        }

        public int hitRange
        {
            get
            {
                return _hitRange;
            }
            set
            {
                _hitRange = value;
            }
        }


        public int damageDelay
        {
            get
            {
                return _damageDelay;
            }
            set
            {
                _damageDelay = value;
            }
        }

        public int atkRangeMax
        {
            get
            {
                // Maps the scale to 2 plus up to 4 steps: 100 gives 6, 50 gives 4, 0 gives 2; the
                // cast truncates, so 30 gives 2 + (int)1.2 = 3, and values above 100 keep growing
                // past 6.
                return 2 + (int)(_atkRangeMax / 100f * 4f);
            }
            set
            {
                _atkRangeMax = value;
            }
        }

        public int atkRangeMin
        {
            get
            {
                // Maps the 0–100 scale onto 0–2 with truncation: 100 gives 2, 75 gives (int)1.5 =
                // 1, and the default 0 gives 0.
                return (int)(_atkRangeMin / 100f * 2f);
            }
            set
            {
                _atkRangeMin = value;
            }
        }

        public float moveSpeed
        {
            get
            {
                return _moveSpeed / 100f;
            }
            set
            {
                _moveSpeed = (int)value;
            }
        }

        public MoveAreaType moveType
        {
            get
            {
                return _moveType;
            }
            set
            {
                _moveType = value;
            }
        }

        public AttackTargetType targetType
        {
            get
            {
                return _targetType;
            }
            set
            {
                _targetType = value;
            }
        }

        public bool targetChange
        {
            get
            {
                return _targetChange;
            }
            set
            {
                _targetChange = value;
            }
        }

        public int searchRange
        {
            get
            {
                // Same 2-plus-4-steps mapping as atkRangeMax applied to a larger raw value: 600
                // gives 26, 100 gives 6.
                return 2 + (int)(_searchRange / 100f * 4f);
            }
            set
            {
                _searchRange = value;
            }
        }

        public string desc
        {
            get
            {
                return _desc;
            }
            set
            {
                _desc = value;
            }
        }

    }
}
