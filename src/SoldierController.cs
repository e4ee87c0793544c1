/*
 * Drives a square grid of soldier models that follow an owning actor. createSoldier spawns the
 * controller, and initSoldier then sizes every per-soldier array to m_sideCount squared, lays out
 * formation offsets, spawns one model per slot and gives them one shared material copy. Each
 * frame, Update rotates the offsets by the parent's yaw and eases each living model toward the
 * parent position plus its offset; setTransformForce makes the same move at once. m_deadList
 * leaves entries out of both movement and animation. Animation calls go to each model's Animation
 * component and, when the first model has a SoldierCustomComponent, also update its attack flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    public class SoldierController : MonoBehaviour
    {
        /// <summary>
        /// Number of soldier models. initSoldier sets it to m_sideCount squared, and every
        /// per-soldier loop runs to this count.
        /// </summary>
        [SerializeField] private int m_maxChild;

        /// <summary>
        /// Inspector entry holding a job type; getSoldierJob picks one of these from
        /// m_soldierJobList.
        /// </summary>
        [System.Serializable]
        public class SoldierJobList
        {
            public JOBTYPE jobType;
        }

        [SerializeField] SoldierJobList m_myJobData;

        public GameObject m_parent;
        public GameObject m_manageParent;

        /// <summary>
        /// Vertical offset given to every formation slot; updateRelativePosition sets y back to
        /// this after rotating.
        /// </summary>
        public float m_height;

        /// <summary>
        /// One spawned model per formation slot. Index i pairs with m_relativePositions[i],
        /// m_movePositions[i] and m_deadList[i].
        /// </summary>
        [SerializeField] GameObject[] m_chidrenes;
        /// <summary>
        /// Formation offsets before rotation, written by the formation methods.
        /// </summary>
        public Vector3[] m_relativePositions;
        /// <summary>
        /// Offsets after rotation by the parent's yaw, recomputed by updateRelativePosition before
        /// each move.
        /// </summary>
        public Vector3[] m_movePositions;
        /// <summary>
        /// True entries are skipped by movement and animation; activeAll clears them all.
        /// </summary>
        public bool[] m_deadList;

        /// <summary>
        /// Stays false until initSoldier finishes, so Update and setTransformForce do nothing while
        /// the arrays and models are still being built.
        /// </summary>
        [SerializeField] bool m_isInit;

        [Header("Material")]
        [SerializeField] Material m_mainMaterial;

        [Header("Charactor Setting")]
        public List<SoldierJobList> m_soldierJobList;
        [SerializeField][ReadOnlyAttribute] JOBTYPE m_jobType;

        [SerializeField] private ModelSetting _soldierModelSetting;
        
        /// <summary>
        /// Handle to the running flash, so a new hit can stop it before starting again.
        /// </summary>
        private Coroutine m_flashCoroutine;

        [Header("SoldierCustomComponent")]		
        private SoldierCustomComponent _solderCustomComponent;

        /// <summary>
        /// Soldiers per side of the grid, so 3 gives 9 slots. The fish-scale and circle layouts
        /// write slots 0 to 8 and so need at least nine slots.
        /// </summary>
        public int m_sideCount = 1;
        /// <summary>
        /// width1 is the full span of a row or column for any side count, and width2 is subtracted
        /// from both x and z. With the defaults 3 and 1.5, the grid runs from -1.5 to 1.5 around
        /// the parent.
        /// </summary>
        [SerializeField] private float width1 = 3f;
        [SerializeField] private float width2 = 1.5f;
        
        public SoldierCustomComponent solderCustomComponent
        {
            get => _solderCustomComponent;
        }
        
        public enum ANIMATION
        {
            IDLE,
            RUN,
            ATTACK,
            DEATH,
            DAMAGE,
            WIN,
            LOSE,
            JUMP
        }
        
        public enum FORMATION
        {
            SQUARE,
            FISHSCALE,
            CIRCLE,
        }

        /// <summary>
        /// Loads and instantiates the controller prefab under manageObject, keeping its local
        /// transform. m_parent and m_manageParent are set before initSoldier because initSoldier
        /// parents the models to m_manageParent, and Update later follows m_parent.
        /// </summary>
        public static GameObject createSoldier(Actor owner, GameObject manageObject, ARMY army, JOBTYPE jobType)
        {
            GameObject originObject = (GameObject)LoadManager.load("Prefabs/BattleActor/SoldierController");
            GameObject newOb = Instantiate(originObject);
            newOb.transform.SetParent(manageObject.transform, false);
            SoldierController script = newOb.GetComponent<SoldierController>();
            script.m_parent = owner.gameObject;
            script.m_manageParent = manageObject;
            script.initSoldier(army, jobType, owner);
            return newOb;
        }

        /// <summary>
        /// Only the renderers are switched. The models stay active, so Update keeps moving them
        /// while hidden.
        /// </summary>
        public void enableObject(bool enable)
        {
            for (int i = 0; i < m_maxChild; i++)
            {
                Renderer[] renderers = m_chidrenes[i].GetComponentsInChildren<Renderer>();

                foreach (Renderer renderer in renderers)
                {
                    renderer.enabled = enable;
                }
                
            }
        }

        /// <summary>
        /// Snaps every model, dead ones included, to the same world position, without formation
        /// offsets.
        /// </summary>
        public void UpdateSoldierPosition(Vector3 pos)
        {
            for (int i = 0; i < m_maxChild; i++)
            {
                m_chidrenes[i].transform.position = pos;
            }
        }
        
        /// <summary>
        /// idx -1 targets every living model. Any other value targets that one model, dead or not,
        /// and must be below m_maxChild. Values with no case, such as IDLE, keep the idle clip
        /// name.
        /// </summary>
        public void setAnimation(ANIMATION anim, int idx = -1)
        {
            string animStr = _soldierModelSetting.animName_Idle;
            
            switch (anim)
            {
                case ANIMATION.ATTACK:
                    animStr = _soldierModelSetting.animName_Attak;
                    break;
                case ANIMATION.RUN:
                    animStr = _soldierModelSetting.animName_Run;
                    break;
                case ANIMATION.DEATH:
                    animStr = _soldierModelSetting.animName_Death;
                    break;
                case ANIMATION.DAMAGE:
                    animStr = _soldierModelSetting.animName_Damage;
                    break;
                case ANIMATION.WIN:
                    animStr = _soldierModelSetting.animName_Win;
                    break;
                case ANIMATION.LOSE:
                    animStr = _soldierModelSetting.animName_Lose;
                    break;
                case ANIMATION.JUMP:
                    animStr = _soldierModelSetting.animName_Jump;
                    break;
            }
            
            if(idx == -1)
            {
                if (solderCustomComponent != null)
                {
                    // The flag is read before PlayAttackAnim or PlayNonAttackAnim rewrites it, so
                    // whether Stop runs depends on the previous call: right after an attack, Stop
                    // is skipped.
                    if (solderCustomComponent.isAttack == false)
                    {
                        for (int i = 0; i < m_maxChild; i++)
                        {
                            if(!m_deadList[i])
                                m_chidrenes[i].GetComponent<Animation>().Stop();
                        }
                    }
                    
                    if(anim == ANIMATION.ATTACK)
                    {
                        solderCustomComponent.PlayAttackAnim();
                    }
                    else
                    {
                        solderCustomComponent.PlayNonAttackAnim();
                    }
                }
                // Plays by clip name from the job's ModelSetting, on living models only.
                for (int i = 0; i < m_maxChild; i++)
                {
                    if(!m_deadList[i])
                    {
                        m_chidrenes[i].GetComponent<Animation>().Play(animStr);
                    }
                }
            }
            else
            {
                if (solderCustomComponent != null)
                {
                    if (solderCustomComponent.isAttack == false)
                    {
                        m_chidrenes[idx].GetComponent<Animation>().Stop();
                    }
                    
                    if(anim == ANIMATION.ATTACK)
                    {
                        solderCustomComponent.PlayAttackAnim();
                    }
                    else
                    {
                        solderCustomComponent.PlayNonAttackAnim();
                    }
                }
                
                m_chidrenes[idx].GetComponent<Animation>().Play(animStr);
            }
        }

        /// <summary>
        /// Revives every slot by clearing its dead flag and reactivating its model.
        /// </summary>
        public void activeAll()
        {
            for(int i = 0; i < m_maxChild; i++)
            {
                m_deadList[i] = false;
                m_chidrenes[i].SetActive(true);
            }
        }

        /// <summary>
        /// Places living models exactly on their targets with no easing, and leaves rotation
        /// untouched.
        /// </summary>
        public void setTransformForce()
        {
            if(!m_isInit)
            {
                return;
            }

            updateRelativePosition();

            for (int i = 0; i < m_maxChild; i++)
            {
                if (!m_deadList[i])
                {
                    m_chidrenes[i].transform.position = m_parent.transform.position + m_movePositions[i];
                }
                
            }
        }

        /// <summary>
        /// The steps must run in this order. The arrays must exist before setFormation writes them,
        /// and setMaterial must run after all models exist because it walks their renderers. With
        /// the default m_sideCount of 1 there is one slot, and its offset stays zero.
        /// </summary>
        public void initSoldier(ARMY army, JOBTYPE jobType, Actor owner)
        {
            _soldierModelSetting = GameManager.getInstance.scriptable.GetSoldierModelSetting(jobType);
            
            m_maxChild = m_sideCount * m_sideCount;
            
            m_chidrenes = new GameObject[m_maxChild];
            m_relativePositions = new Vector3[m_maxChild];
            m_movePositions = new Vector3[m_maxChild];
            m_deadList = new bool[m_maxChild];

            m_jobType = jobType;
            // Cleared so that only the first of the newly spawned models can supply the component.
            _solderCustomComponent = null;

            setFormation(FORMATION.SQUARE);

            updateRelativePosition();

            m_myJobData = getSoldierJob(m_jobType);
            GameObject originObj = GameManager.getInstance.battleManager.resourceManager.GetSoliderModelObject(jobType);
            
            for(int i = 0; i < m_maxChild; i++)
            {   
                // Only the first model is checked for a SoldierCustomComponent, and its
                // customAttack flag is copied to the owner once, here.
                if(i == 0)
                {
                    //사병들의 오브젝트 생성하는 곳
                    m_chidrenes[i] = Instantiate(originObj, owner.transform.position, owner.transform.rotation);
                    var tmpSolderCustomComponent = m_chidrenes[i].GetComponent<SoldierCustomComponent>();
                    if (tmpSolderCustomComponent != null)
                    {
                        _solderCustomComponent = tmpSolderCustomComponent;
                        owner.isAttackCustomAction = _solderCustomComponent.customAttack;
                    }
                }
                else
                {
                    m_chidrenes[i] = Instantiate(originObj, owner.transform.position, owner.transform.rotation);
                }
                // SetParent with false keeps local values, so the world position is written again
                // afterwards to put each model at the owner.
                m_chidrenes[i].transform.SetParent(m_manageParent.transform, false);
                m_chidrenes[i].transform.position = owner.transform.position;
            }

            setMaterial(army, m_jobType);
            // Set last, so per-frame movement starts only once everything above is in place.
            m_isInit = true;
        }

        // Update is called once per frame
        void Update()
        {
            if(!m_isInit)
            {
                return;
            }

            updateRelativePosition();

            for (int i = 0; i < m_maxChild; i++)
            {
                if (!m_deadList[i])
                {
                    // Target is the parent position plus the yaw-rotated offset.
                    Vector3 targetPos = m_parent.transform.position + m_movePositions[i];
                    float speed = 0.3f;
                    if(BattleMain.IsOnlineBattle)
                    {
                        speed = 0.7f;
                    }
                    // Each frame covers a fixed fraction of the remaining gap. At 0.3, a 10-unit
                    // gap shrinks to 7, then 4.9; online the fraction is 0.7, so the gap is 3
                    // after one frame.
                    m_chidrenes[i].transform.position = Vector3.Lerp(m_chidrenes[i].transform.position, targetPos, speed);
                    m_chidrenes[i].transform.rotation = Quaternion.Lerp(m_chidrenes[i].transform.rotation, m_parent.transform.rotation , speed);

                    //모델링상 앞으로 5 정도 돌리는 값을 추가로 해줘야함
                    float addRotation = m_parent.transform.forward.z >= 0 ? 5f : -5f;
                    // The pitch sign follows whether the parent faces positive or negative z, and
                    // flips again for a non-host client in an online battle.
                    if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE && !BattleNetworkSystem.getInstance.isHost)
                    {
                        addRotation = m_parent.transform.forward.z >= 0 ? -5f : 5f;
                    }
                    
                    // Applied after the lerp, as a rotation about the model's local x axis.
                    m_chidrenes[i].transform.rotation *= Quaternion.Euler(addRotation ,0, 0);
                }
            }
        }

        /// <summary>
        /// The first call makes one Material copy and sets it as the shared material of every
        /// skinned renderer not named Shadow, so a tint change on m_mainMaterial shows on the whole
        /// squad. Later calls only copy the source texture into that copy.
        /// </summary>
        void setMaterial(ARMY army, JOBTYPE jobType)
        {
            Material originMat = GameManager.getInstance.battleManager.resourceManager.GetSoliderModelMatrial(army,jobType);

            if(m_mainMaterial == null)
            {
                m_mainMaterial = new Material(originMat);
                for (int i = 0; i < m_maxChild; i++)
                {
                    SkinnedMeshRenderer[] renderer = m_chidrenes[i].GetComponentsInChildren<SkinnedMeshRenderer>();

                    foreach (SkinnedMeshRenderer r in renderer)
                    {
                        if(r.name != "Shadow")
                            r.sharedMaterial = m_mainMaterial;
                    }
                }

            }
            else
            {
                m_mainMaterial.mainTexture = originMat.mainTexture;
            }

        }

		/// <summary>
		/// Does nothing before setMaterial has made the material. A hit during a running flash
		/// stops that flash and starts over from white.
		/// </summary>
		public void setDamage()
		{
			if(m_mainMaterial == null)
			{
				return;
			}

			if(m_flashCoroutine == null)
			{
				m_flashCoroutine = StartCoroutine(callFlashEvent());
			}
			else
			{
				StopCoroutine(m_flashCoroutine);
				m_flashCoroutine = StartCoroutine(callFlashEvent());
			}
		}

        /// <summary>
        /// White tint for 0.1 seconds, grey for one frame, then black. The handle is cleared at the
        /// end so setDamage knows no flash is running.
        /// </summary>
        System.Collections.IEnumerator callFlashEvent()
        {
            m_mainMaterial.SetColor("_TintColor", new Color(1f,1f,1f,1f));
            yield return new WaitForSeconds(0.1f);
            m_mainMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 1f));

            yield return null;
            m_mainMaterial.SetColor("_TintColor", new Color(0f, 0f, 0f, 1f));
            m_flashCoroutine = null;
        }

        /// <summary>
        /// Returns the first entry whose jobType matches, else the first entry, or null when the
        /// list is null. It also writes m_jobType.
        /// </summary>
        SoldierJobList getSoldierJob(JOBTYPE jobType)
        {
            SoldierJobList retValue = null;

            if(m_soldierJobList == null)
            {
                return null;
            }
            m_jobType = jobType;

            for(int i = 0; i < m_soldierJobList.Count; i++)
            {
                if(m_soldierJobList[i].jobType == jobType)
                {
                    retValue = m_soldierJobList[i];
                    break;
                }
            }

            if(retValue == null)
            {
                retValue = m_soldierJobList[0];
            }

            return retValue;
        }

        /// <summary>
        /// 진형에 따라 각 사병의 상대 위치를 설정
        /// </summary>
        public void setFormation(FORMATION f = FORMATION.SQUARE)
        {
            // Below two per side there is no grid to lay out, and the spacing in formationSquare
            // would divide by zero.
            if (m_sideCount <= 1)
            {
                return;
            }
            if (f == FORMATION.FISHSCALE)
            {
                formationFishScale();
                return;
            }
            if (f == FORMATION.CIRCLE)
            {
                formationCircle();
                return;
            }
            formationSquare();
        }
	
        public void formationSquare()
        {
            // Slots are spaced width1/(m_sideCount-1) apart and moved back by width2. For side 3,
            // spacing is 1.5, giving -1.5, 0, 1.5. Swapping 0 and the middle slot (4 of 9) puts
            // the centre slot first.
            float width = width1 / (m_sideCount - 1);
            // Slots go row by row: slot i sits in column i % side and row i / side. For side 3,
            // slot 5 is column 2, row 1, giving x 1.5 and z 0.
            for (int i = 0; i < m_maxChild; i++)
            {
                float x = (i % m_sideCount) * width - width2;
                float z = (i / m_sideCount) * width - width2;
                
                m_relativePositions[i] = new Vector3(x, m_height, z);
            }
            
            Vector3 originCenter = m_relativePositions[0];
            m_relativePositions[0] = m_relativePositions[m_maxChild / 2];
            m_relativePositions[m_maxChild / 2] = originCenter;
        }

        /// <summary>
        /// Nine fixed offsets in rows of 1, 2, 3 and 3 slots from front to back, so m_maxChild must
        /// be at least 9.
        /// </summary>
        public void formationFishScale()
        {
            m_relativePositions[0] = new Vector3(0f, m_height , 1f);
            m_relativePositions[1] = new Vector3(-0.5f, m_height , 0.333f);
            m_relativePositions[2] = new Vector3(0.5f, m_height , 0.333f);
            m_relativePositions[3] = new Vector3(-0.666f, m_height , -0.333f);
            m_relativePositions[4] = new Vector3(0f, m_height , -0.333f);
            m_relativePositions[5] = new Vector3(0.666f, m_height , -0.333f);
            m_relativePositions[6] = new Vector3(-1f, m_height , -1f);
            m_relativePositions[7] = new Vector3(0f, m_height , -1f);
            m_relativePositions[8] = new Vector3(1f, m_height , -1f);
        }

        /// <summary>
        /// Slot 0 sits at the centre, and slots 1 to 8 go around it front, right, back, left.
        /// </summary>
        public void formationCircle()
        {
            m_relativePositions[0] = new Vector3(0f, m_height, 0f);
            m_relativePositions[1] = new Vector3(0f, m_height, 1f);
            m_relativePositions[2] = new Vector3(0.5f, m_height, 0.5f);
            m_relativePositions[3] = new Vector3(1f, m_height, 0f);
            m_relativePositions[4] = new Vector3(0.5f, m_height, -0.5f);
            m_relativePositions[5] = new Vector3(0f, m_height, -1f);
            m_relativePositions[6] = new Vector3(-0.5f, m_height, -0.5f);
            m_relativePositions[7] = new Vector3(-1f, m_height, 0f);
            m_relativePositions[8] = new Vector3(-0.5f, m_height, 0.5f);
        }

        /// <summary>
        /// Rotates each offset by the parent's yaw only, so the parent's pitch and roll do not tilt
        /// the formation, then pins y to m_height. At yaw 90, the offset (1, h, 0) becomes (0, h,
        /// -1).
        /// </summary>
        void updateRelativePosition()
        {
            for(int i = 0; i < m_maxChild; i++)
            {
                m_movePositions[i] = Quaternion.Euler(0, m_parent.transform.rotation.eulerAngles.y,0) * m_relativePositions[i];
                m_movePositions[i].y = m_height;
            }
        }
    }
}
