/*
 * Keeps a registry of battle actors (units, castles, forts and bullets) and answers targeting
 * queries by scanning that registry in straight loops. Awake creates the lists and registers the
 * manager on GameManager, OnDestroy removes that registration, and Start finds the damage-text and
 * skill-name generators by scene object name. addActor puts each actor into one master list and
 * also into a per-side or per-building list. spawnActor runs a coroutine that places a castle and
 * two forts for each side, taking their positions from BattleGroundSetting keys whose prefixes are
 * swapped for an online guest. The search methods share the same filters: army membership through
 * isActorObject, dead or standby exclusion, and a stealth test in CheckSearchPower, and they keep
 * the closest actor that passes. Bullets are kept in their own list, added by CreateActorBullet
 * and removed by DestroyActorBullet.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lambda;

namespace Lambda
{
    public class BattleActorManager : MonoBehaviour
    {
        /// <summary>
        /// Starts at 1 and is overwritten in onSpawnPhotonBattle with areaBoundarySize / 1.25; a
        /// boundary size of 10 gives 8.
        /// </summary>
        private float _ninjaJumpSpeed = 1f;
        public float ninjaJumpSpeed
        {
            get { return _ninjaJumpSpeed; }
        }
        public Camera m_camera;
        /// <summary>
        /// Transform under which CreateActor and onSpawnPhotonBattle parent new actors, castles and
        /// forts. It is also exposed as the parent property, which the enemy branch of CreateActor
        /// reads.
        /// </summary>
        public GameObject m_parent;

        //화면 텍스트 
        private DamageTextGenerator m_damageText;
        private SkillNameGenerator m_skillNameText;

        #region Actors
        /// <summary>
        /// Master list of every registered actor. Every search method scans it in insertion order,
        /// so when distances tie, the winner depends on that order.
        /// </summary>
        private List<Actor> m_actors;
        /// <summary>
        /// The ally, enemy and building lists are subsets filled only by addActor alongside
        /// m_actors.
        /// </summary>
        private List<Actor> m_allyActors;
        private List<Actor> m_enemyActors;
        private List<Actor> m_allyBuildActors;
        private List<Actor> m_enemyBuildActors;
        private List<Actor> m_allBuildActors;

        private List<Actor> m_spawnAreaActors;

        /// <summary>
        /// Bullets enter through CreateActorBullet and leave through DestroyActorBullet.
        /// </summary>
        private List<ActorBullet> m_bulletActors;

        /// <summary>
        /// Cached prefab, filled lazily by the actorBulletPref getter.
        /// </summary>
        private GameObject _ActorBulletPref;

        #endregion


        //private
        void Awake()
        {
            // The lists are built in Awake, before this object's Start, so addActor and the
            // searches never meet a null list once the component is awake.
            m_actors = new List<Actor>();
            m_allyActors = new List<Actor>();
            m_enemyActors = new List<Actor>();
            m_spawnAreaActors = new List<Actor>();

            m_allyBuildActors = new List<Actor>();
            m_enemyBuildActors = new List<Actor>();
            m_allBuildActors = new List<Actor>();

            m_bulletActors = new List<ActorBullet>();

            // Registration makes the manager reachable as
            // GameManager.getInstance.battleActorManager, which onSpawnPhotonBattle itself reads
            // back.
            GameManager.getInstance.battleActorManager = this;
        }

        void OnDestroy() {
            // Clearing the reference keeps GameManager from handing out a destroyed manager.
            GameManager.getInstance.battleActorManager = null;
        }

        void Start() { 
            //화면 텍스트
            GameObject one = GameObject.Find("DamageTextGenerator");
            // GameObject.Find only returns active objects with an exact name match; if none is
            // found, one is null and the GetComponent call throws, so both generator objects must
            // be active in the scene when Start runs.
            m_damageText = one.GetComponent<DamageTextGenerator>();
            m_damageText.init();

            one = GameObject.Find("SkillNameGenerator");
            m_skillNameText = one.GetComponent<SkillNameGenerator>();
            m_skillNameText.init();
        }

        public void loadActor() { 
        
        }

        /// <summary>
        /// Places the new actor at the "a001" arrangement position for either army and stamps the
        /// battle time onto info before creation. The caller's callback is chained into the
        /// creation callback, so it runs only when ActorAlly or ActorEnemy reports the actor.
        /// </summary>
        public Actor CreateActor(ARMY army, BattleActorInfo info,int pCreateBattleTime_MillSeconds, System.Action callback) {
            BattleManager mgr = GameManager.getInstance.battleManager;
            BattleGroundSetting set = mgr.battleGroundSetting;
            BattleGroundSetting.ArrangementInfo areainfo = null;
            areainfo = set.getInfo("a001");

            // Allies face 0 degrees and enemies 180. On an online client that is not host, this is
            // flipped: creating an ALLY there gives 180.
            float rotY = (army == ARMY.ALLY) ? 0 : 180;
            if (mgr.battleType == BATTLETYPE.ONLINE) {
                bool host = BattleNetworkSystem.getInstance.isHost;
                if (!host) {
                    rotY = (army == ARMY.ALLY) ? 180 : 0;
                }
            }

            if (army == ARMY.ALLY)
            {
                info.createdInstanceTime_MillSeconds = pCreateBattleTime_MillSeconds;
                ActorAlly.createActorAlly(info, areainfo.position, rotY, m_parent.transform, (Actor a) =>
                {
                    ActorAlly ally = (ActorAlly)a;
                    // The created actor is cast to ActorAlly, so the ally factory must hand back
                    // that type.
                    ally.searchAllTarget = true;
                    // The caller's callback runs once the actor has been created.
                    callback();
                });
            }
            else if (army == ARMY.ENEMY)
            {
                info.createdInstanceTime_MillSeconds = pCreateBattleTime_MillSeconds;
                ActorEnemy.createActorEnemy(info, areainfo.position, rotY, parent.transform, (Actor a) =>
                {
                    // The enemy branch casts to ActorSquad rather than ActorEnemy, and takes its
                    // parent through the parent property instead of m_parent directly.
                    ActorSquad squad = (ActorSquad)a;
                    squad.searchAllTarget = true;
                    callback();
                });
            }
            else
            {

            }

            return null;
        }

        public GameObject actorBulletPref
        {
            get
            {
                // The prefab loads on first access only. If Resources.Load finds nothing, the
                // field stays null and the load is tried again on the next access.
                if (_ActorBulletPref == null)
                {
                    _ActorBulletPref = (GameObject)Resources.Load("Prefabs/BattleActor/ActorBullet");
                }
                return _ActorBulletPref;
            }
        }

        public ActorBullet CreateActorBullet(Actor attackActor)
        {
            // The bullet starts at the attacker's current position and rotation, and is tracked so
            // DestroyActorBullet can find it.
            ActorBullet newbullet = ActorBullet.Create(attackActor.transform.position, attackActor.transform.rotation);
            m_bulletActors.Add(newbullet);
            return newbullet;
        }

        public bool DestroyActorBullet(ActorBullet bullet)
        {
            // Only bullets found in the tracked list are destroyed. The result is true just when
            // the bullet was both removed and destroyed.
            if(m_bulletActors != null)
                if (m_bulletActors.Contains(bullet))
                {
                    m_bulletActors.Remove(bullet);
                    // The bullet's whole game object is destroyed, not only the component.
                    Destroy(bullet.gameObject);
                    return true;
                }
            // The result is false when the bullet was not removed.
            return false;
        }

        //액터 찾기
        public List<GameObject> findEnemyActors()
        {
            // Returns null when this manager's own transform has no children. Otherwise it
            // collects the game object of each ActorEnemy in m_actors.
            if(transform.childCount == 0)
            {
                return null;
            }
            List<GameObject> objects = new List<GameObject>();
            for (int i = 0; i < m_actors.Count; i++) {
                // Only the type test decides here; dead or standby enemies are included.
                if (m_actors[i] is ActorEnemy) {
                    objects.Add(m_actors[i].gameObject);
                }
            }
            return objects;
        }

        public List<Actor> findActors(Actor myactor, params ARMY[] army) {
            // An empty registry gives null, not an empty list, so callers must check for both.
            if (m_actors.Count == 0) {
                return null;
            }

            List<Actor> list = new List<Actor>();

            // The loop runs armies first, so results are grouped by army in the order the armies
            // were passed. An army listed twice adds its actors twice.
            for (int i = 0; i < army.Length; i++)
            {
                for (int x = 0; x < m_actors.Count; x++)
                {
                    Actor a = m_actors[x];

                    if (isActorObject(army[i], a))
                    {
                        if (a is ActorSquad)
                        {
                            // Both branches keep only living actors; standby actors are not
                            // filtered out here.
                            if (!a.isDead) {
                                list.Add(a);
                            }
                        }
                        else
                        {
                            if (!a.isDead)
                            {
                                list.Add(a);
                            }
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// 해당 액터 중 가장 가장 가까운 액터 반환(중력검사 추가)
        /// </summary>
        public Actor findActor(Actor myactor, bool near, bool gravity, params ARMY[] army ) {
            // Returns the nearest living, non-standby actor of any listed army. With gravity set,
            // targets that fail CheckSearchPower are skipped. An empty registry gives null.
            if (m_actors.Count == 0) {
                return null;
            }

            Actor nearActor = null;
            // The 10000 cap means an actor farther away than that is never chosen, so null can
            // come back even when candidates exist.
            float distanceCheck = 10000F;

            for (int i = 0; i < m_actors.Count; i++) { 
                for (int j = 0; j < army.Length; j++)
                {
                    Actor a = m_actors[i];

                    if (isActorObject(army[j], a) && !a.isDead && !a.actorInfo.isStandby)
                    {
                        float d = Vector3.Distance(myactor.transform.position, a.gameObject.transform.position);

                        if (gravity)
                        {
                            // continue skips only the current army index; the same actor is tested
                            // again if it matches a later army in the list.
                            if (!CheckSearchPower(myactor, a))
                                continue;
                        }

                        // Uses >= so ties go to the later actor. For example, candidates at 5 and
                        // then 5 leave the second one chosen.
                        if (distanceCheck >= d)
                        {
                            nearActor = a;
                            distanceCheck = d;
                        }
                    }
                }
            }
            return nearActor;
        }

        /// <summary>
        /// 해당 병사 중 가장 가까운 병사 반환
        /// </summary>
        public Actor findNearSquadActor(Actor myactor, bool near, params ARMY[] army)
        {
            // Same nearest search as findActor, limited to ACTORTYPE ALLY and ENEMY units and
            // without a stealth check.
            if (m_actors.Count == 0)
            {
                return null;
            }

            Actor nearActor = null;
            float distanceCheck = 10000F;

            for (int i = 0; i < m_actors.Count; i++)
            {
                for (int j = 0; j < army.Length; j++)
                {
                    Actor a = m_actors[i];

                    if(a.actorType != ACTORTYPE.ALLY && a.actorType != ACTORTYPE.ENEMY)
                    {
                        continue;
                    }

                    if (isActorObject(army[j], a) && !a.isDead && !a.actorInfo.isStandby)
                    {
                        float d = Vector3.Distance(myactor.transform.position, a.gameObject.transform.position);

                        if (distanceCheck >= d)
                        {
                            nearActor = a;
                            distanceCheck = d;
                        }
                    }
                }
            }
            return nearActor;
        }

        /// <summary>
        /// 해당 성/요새 중 가장 가까운 액터 반환
        /// </summary>
        public Actor findNearFortActor(Actor myactor, bool near, params ARMY[] army)
        {
            // Same nearest search, limited to CASTLE and FORT actors and without a stealth check.
            if (m_actors.Count == 0)
            {
                return null;
            }

            Actor nearActor = null;
            float distanceCheck = 10000F;

            for (int i = 0; i < m_actors.Count; i++)
            {
                for (int j = 0; j < army.Length; j++)
                {
                    Actor a = m_actors[i];

                    if(a.actorType != ACTORTYPE.CASTLE && a.actorType != ACTORTYPE.FORT)
                    {
                        continue;
                    }

                    if (isActorObject(army[j], a) && !a.isDead && !a.actorInfo.isStandby)
                    {
                        float d = Vector3.Distance(myactor.transform.position, a.gameObject.transform.position);

                        if (distanceCheck >= d)
                        {
                            nearActor = a;
                            distanceCheck = d;
                        }
                    }
                }
            }
            return nearActor;
        }

        /// <summary>
        /// 해당 액터 중 공격 가능거리 안팍인 이들을 반환한다.
        /// </summary>
        public List<Actor> findRangeActors(Actor myactor, params ARMY[] army)
        {
            // An actor qualifies when its distance is within myactor.calcTargetLength(a) or
            // strictly below actorInfo.range.attackRange. Qualifying actors are recorded in orders
            // as their index in m_actors mapped to their distance.
            if (m_actors.Count == 0)
            {
                return null;
            }

            List<Actor> nearActors = new List<Actor>();
            Dictionary<int, float> orders = new Dictionary<int, float>();

            for (int i = 0; i < m_actors.Count; i++)
            {
                Actor a = m_actors[i];

                for (int j = 0; j < army.Length; j++)
                {
                    if (isActorObject(army[j], a) && !a.isDead && !a.actorInfo.isStandby)
                    {
                        float d = Vector3.Distance(myactor.transform.position, a.gameObject.transform.position);

                        if (myactor.calcTargetLength(a) >= d)
                        {
                            orders.Add(i, d);
                        }
                        else if(d < myactor.actorInfo.range.attackRange)
                        {
                            orders.Add(i, d);
                        }
                    }
                }

                if (orders.Count > 0)
                {
                    var items = from pair in orders
                                orderby pair.Value
                                select pair;
                }
            }

            // The result list is rebuilt from the recorded m_actors indices.
            foreach (KeyValuePair<int, float> pair in orders)
            {
                nearActors.Add(m_actors[pair.Key]);
            }
            
            return nearActors;
        }

        /// <summary>
        /// 해당 액터 중 가장 가까운 액터 반환(공격사거리)
        /// </summary>
        public Actor findNearRangeActor(Actor myactor, Actor topPriorityActor, params ARMY[] targetArmy)
        {
            // Starting at float.MaxValue means any target inside searchRangeRadius can win; an
            // empty registry simply gives null.
            float distanceCheck = float.MaxValue;
            Actor nearActor = null;

            for (int i = 0; i < targetArmy.Length; i++)
            {
                for (int x = 0; x < m_actors.Count; x++)
                {
                    Actor target = m_actors[x];

                    if (isActorObject(targetArmy[i], target))
                    {
                        bool isCheck = false;
                        float topPriortyToDistance = 0f;
                        if (topPriorityActor != null)
                        {
                            // When a priority actor is given, its own distance becomes the bar:
                            // the priority actor itself is excluded by id, and a candidate must be
                            // strictly closer than it. With the priority actor at 5, a candidate
                            // at 4 is taken and one at 6 is not.
                            topPriortyToDistance = Vector3.Distance(myactor.transform.position, topPriorityActor.transform.position);
                            if (target is ActorSquad)
                            {
                                if (!target.isDead && target.id != topPriorityActor.id)
                                {
                                    isCheck = true;
                                }
                            }
                            else
                            {
                                if (!target.isDead && target.id != topPriorityActor.id)
                                {
                                    isCheck = true;
                                }
                            }
                        }
                        else
                        {
                            // Without a priority actor, any living target of the listed armies is
                            // checked. Standby is not tested in this method.
                            if (target is ActorSquad)
                            {
                                if (!target.isDead)
                                {
                                    isCheck = true;
                                }
                            }
                            else
                            {
                                if (!target.isDead)
                                {
                                    isCheck = true;
                                }
                            }
                        }

                        if (isCheck)
                        {
                            if (CheckSearchPower(myactor, target))
                            {
                                float d = Vector3.Distance(myactor.transform.position, target.transform.position);

                                // The target must be strictly inside searchRangeRadius and
                                // strictly nearer than the best so far, so on a tie the first one
                                // found is kept.
                                if (myactor.searchRangeRadius > d)
                                {
                                    if (distanceCheck > d)
                                    {
                                        if (topPriorityActor != null)
                                        {
                                            if (d < topPriortyToDistance)
                                            {
                                                distanceCheck = d;
                                                nearActor = target;
                                            }
                                        }
                                        else
                                        {
                                            distanceCheck = d;
                                            nearActor = target;
                                        }
                                    }
                                }
                            }   //if (CheckSearchPower(
                        }   //if (isCheck)
                    }
                }
            }

            return nearActor;
        }

        /// <summary>
        /// 해당 반지름 거리 안에 존재하는 모든 액터 리스트 반환
        /// </summary>
        public List<Actor> GetPointRangeActor(Vector3 position, float range, params ARMY[] army)
        {
            // Unlike the nearest searches, this returns every living, non-standby match, and gives
            // an empty list rather than null when nothing is found.
            List<Actor> actors = new List<Actor>();

            for (int i = 0; i < m_actors.Count; i++)
            {
                if (isActorObject(army, m_actors[i]) && !m_actors[i].isDead && !m_actors[i].actorInfo.isStandby)
                {
                    Vector3 p = position;
                    // Copying the actor's height into the probe point makes the distance
                    // horizontal only.
                    p.y = m_actors[i].transform.position.y;

                    float length = Vector3.Distance(p, m_actors[i].gameObject.transform.position);

                    // 넘어온 거리에서 액터 중앙으로부터 몸체의 넓이만큼 제거하여 체크한다.
                    length -= m_actors[i].hitAroundRadius;

                    // Inclusive test. Example: range 3, actor centre 4 away with hitAroundRadius
                    // 1.5 gives length 2.5, which is within range, so the actor is added.
                    if (range >= length)
                    {
                        actors.Add(m_actors[i]);
                    }
                }
            }

            return actors;
        }


        public Actor serachRangeInNearActor(Actor myactor, params ARMY[] targetArmy)
        {
            // Nearest target of the listed armies that is alive, not invisible (via
            // CheckActorIsActive) and passes CheckSearchPower. Its distance must be strictly below
            // myactor.calcTargetLength_Search(target); ties keep the first found.
            float distanceCheck = float.MaxValue;
            Actor nearActor = null;

            for (int x = 0; x < m_actors.Count; x++)
            {
                Actor target = m_actors[x];

                if (!isActorObject(targetArmy, target) || !CheckActorIsActive(target))
                    continue;

                if (CheckSearchPower(myactor, target))
                {
                    float d = Vector3.Distance(myactor.transform.position, target.gameObject.transform.position);

                    if (myactor.calcTargetLength_Search(target) > d)
                    {
                        if (distanceCheck > d)
                        {
                            distanceCheck = d;
                            nearActor = target;
                        }
                    }
                }
            }

            return nearActor;
        }

        public Actor serachRangeInSquadActor(Actor myactor, params ARMY[] targetArmy)
        {
            // Same as serachRangeInNearActor, restricted to ACTORTYPE ALLY and ENEMY.
            float distanceCheck = float.MaxValue;
            Actor nearActor = null;

            for (int x = 0; x < m_actors.Count; x++)
            {
                Actor target = m_actors[x];

                if(target.actorType != ACTORTYPE.ALLY && target.actorType != ACTORTYPE.ENEMY)
                {
                    continue;
                }

                if (!isActorObject(targetArmy, target) || !CheckActorIsActive(target))
                    continue;

                if (CheckSearchPower(myactor, target))
                {
                    float d = Vector3.Distance(myactor.transform.position, target.gameObject.transform.position);

                    if (myactor.calcTargetLength_Search(target) > d)
                    {
                        if (distanceCheck > d)
                        {
                            distanceCheck = d;
                            nearActor = target;
                        }
                    }
                }
            }

            return nearActor;
        }

        public Actor searchRangeInBuildActor(Actor myactor, params ARMY[] targetArmy)
        {
            // Same as serachRangeInNearActor, restricted to CASTLE and FORT.
            float distanceCheck = float.MaxValue;
            Actor nearActor = null;

            for (int x = 0; x < m_actors.Count; x++)
            {
                Actor target = m_actors[x];

                if (target.actorType != ACTORTYPE.CASTLE && target.actorType != ACTORTYPE.FORT)
                {
                    continue;
                }

                if (!isActorObject(targetArmy, target) || !CheckActorIsActive(target))
                    continue;

                if (CheckSearchPower(myactor, target))
                {
                    float d = Vector3.Distance(myactor.transform.position, target.gameObject.transform.position);

                    if (myactor.calcTargetLength_Search(target) > d)
                    {
                        if (distanceCheck > d)
                        {
                            distanceCheck = d;
                            nearActor = target;
                        }
                    }
                }
            }

            return nearActor;
        }

        // 검색범위 파워 / 타겟의 은신파워  = 값 
        // 검색범위 내에 있다면 내값 / 2로 적용
        // 검색범위 / 2 내에 있다면 내값 / 4로 적용
        public bool CheckSearchPower(Actor myActor, Actor targetActor)
        {
            // Worked case with searchPower 10, invisiblePower 30 and searchRangeValue1 8. At
            // distance 3 (below 4) stealth becomes 7.5, so the target is detected. At 6 it becomes
            // 15, so it is not. At 9 the full 30 applies, so it is not.
            float searchPower = myActor.actorInfo.searchPower;
            float invisiblePower = targetActor.actorInfo.invisiblePower;

            float length = Vector3.Distance(myActor.transform.position, targetActor.transform.position);

            float range = myActor.actorInfo.jobInfo.searchRangeValue1;

            if (length < range / 2)
            {
                invisiblePower = invisiblePower / 4;
            }
            else if (length < range)
            {
                invisiblePower = invisiblePower / 2;
            }

            // A difference of exactly zero still counts as detected.
            if (searchPower - invisiblePower >= 0)
                return true;
            else
                return false;

        }

        //인비지블 상태가 되거나 죽었으면 가차 없이 탈주.
        public bool CheckActorIsActive(Actor actor, bool invisibleSearch = false)
        {
            // Dead actors always fail. Invisible actors fail unless invisibleSearch is true.
            if (actor.isDead)
                return false;
            if(!invisibleSearch)
            {
                if (actor.actorInfo.isInvisible)
                    return false;
            }

            return true;
        }



        public List<Actor> getStandbyActors(ARMY army)
        {
            // ALLY selects allyActors; every other army value, NONE included, selects enemyActors.
            List<Actor> armyNames = (army == ARMY.ALLY) ? allyActors : enemyActors;
            List<Actor> targettingActors = new List<Actor>();
            for (int i = 0; i < armyNames.Count; i++)
            {
                // Each entry is cast to ActorSquad, so the chosen list must hold only ActorSquad
                // instances or the cast throws.
                ActorSquad _squadActor = (ActorSquad)armyNames[i];
                if (!_squadActor.isDead && _squadActor.isStandby)
                {
                    targettingActors.Add(armyNames[i]);
                }
            }
            return targettingActors;
        }

        //타겟 캐스팅--
        public List<Actor> getActorIsInRadius(Vector3 centerPos, float radius, params ARMY[] targetArmy)
        {
            // Collects every actor of the listed armies whose centre is strictly closer than
            // radius plus the actor's own radius. Dead and standby actors are included. Example:
            // radius 2 and target radius 1 include a target 2.9 away but not one 3 away.
            List<Actor> actors = new List<Actor>();
            float realRadius = radius;

            for (int i = 0; i < this.actors.Count; i++)
            {
                Actor target = this.actors[i];
                if (targetArmy.Contains(target.army))
                {
                    float checkDistance = Vector3.Distance(centerPos, target.transform.gameObject.transform.position);
                    if (checkDistance < realRadius + target.radius)
                    {
                        actors.Add(target);
                    }
                }
            }

            return actors;
        }

        //계산해서 제일 가까운 하나의 타겟 반환
        public Actor getActorIsInRadius(string myActorID,Vector3 centerPos, float radius, params ARMY[] targetArmy)
        {
            // Returns the single closest actor inside radius plus its own radius. It skips the
            // caller, matched by guid, as well as castles, forts, dead and invisible actors. If
            // none qualifies, the result is null.
            Actor target = null;
            float maxDistance = float.MaxValue;

            for (int i = 0; i < m_actors.Count; i++)
            {
                Actor tar = m_actors[i];

                if (myActorID == tar.actorInfo.guid)
                {
                    continue;
                }

                if(tar.actorType == ACTORTYPE.CASTLE || tar.actorType == ACTORTYPE.FORT)
                {
                    continue;
                }

                if (!isActorObject(targetArmy, tar) || !CheckActorIsActive(tar))
                    continue;

                {
                    float checkDistance = Vector3.Distance(centerPos, tar.transform.gameObject.transform.position);
                    if (checkDistance < radius + tar.radius)
                    {
                        if (maxDistance > checkDistance)
                        {
                            target = tar;
                            maxDistance = checkDistance;
                        }
                    }
                }
            }

            return target;
        }

        //해당 아미가 일치하는가?
        public bool isActorObject(ARMY army, Actor actor) {
            // Exact army match; ARMY.NONE matches only actors whose army is NONE.
            if (actor.army == army) {
                return true;
            }
            return false;
        }

        public bool isActorObject(ARMY[] army, Actor actor)
        {
            // True as soon as any listed army matches; an empty array matches nothing.
            for (int i = 0; i < army.Length; i++)
            {
                if (actor.army == army[i])
                {
                    return true;
                }
            }
            return false;
        }

        //액터 생성
        public void spawnActor(string name) {
            // StartCoroutine runs onSpawnPhotonBattle up to its single yield at the end, so all
            // the buildings are requested during this call.
            StartCoroutine(onSpawnPhotonBattle());
        }

        public void addActor(Actor actor) { 
            // Every actor joins m_actors, and nothing stops the same actor being added twice.
            m_actors.Add(actor);
            // ActorAlly and ActorEnemy are tested first, so an actor lands in the building lists
            // only when it is neither of those but is an ActorBase. A building whose army is NONE
            // goes only into m_allBuildActors.
            if (actor is ActorAlly) {
                m_allyActors.Add(actor);
            } else if (actor is ActorEnemy) {
                m_enemyActors.Add(actor);
            }else if(actor is ActorBase){
                m_allBuildActors.Add(actor);
                if (actor.army == ARMY.ALLY) {
                    m_allyBuildActors.Add(actor);
                } else if (actor.army == ARMY.ENEMY) {
                    m_enemyBuildActors.Add(actor);
                }
            }
        }

        //모두 버티고 있어야 하는 검증.
        public List<Actor> getSortingPointActor(ARMY army)
        {
            // Returns the castles and forts of one army in registry order, dead ones included.
            List<Actor> returnActors = new List<Actor>();
            for (int i = 0; i < actors.Count; i++) {
                if(actors[i].army == army){
                    if (actors[i].actorType == ACTORTYPE.CASTLE || actors[i].actorType == ACTORTYPE.FORT) {
                        returnActors.Add(actors[i]);
                    }
                }
            }
            return returnActors;
        }

        //구빅터 쓰는것
        public bool UseBringProvision(ARMY army, int cost) {
            // The result is exactly what BattleManager.CheckBringProvisions returns for this army
            // and cost.
            if (!GameManager.getInstance.battleManager.CheckBringProvisions(army, cost))
            {
                return false;
            }
            return true;
        }

        public bool sortieActorTargtPostition(BattleActorInfo popInfo, Vector3 targetPosition) {

            // A guid that is not found gives null, and null fails the ActorSquad test below, so
            // the method returns false.
            Actor actor = this.getActor(popInfo.guid);
            //임시변수
            if(!(actor is ActorSquad)) return false;
            ActorSquad sortieActor = (ActorSquad)actor;

            // The squad root, its soldiers, its obstacle state and its UI position are all
            // updated, so the squad appears at targetPosition at once.
            sortieActor.transform.position = targetPosition;
            sortieActor.UpdateSoldierPositon(targetPosition);

            sortieActor.setObstacle(false);

            sortieActor.setUIPositionForce();
            return true;
        }

        public bool GetSortieActorTargetPosition_Enemy(BattleActorInfo targetInfo, out Vector3 targetPosition)
        {
            Actor actor = this.getActor(targetInfo.guid);
            // Always reports true; the position itself comes from sortieActor.
            targetPosition = sortieActor(actor);

            return true;
        }

        /// <summary>
        /// Picks a free spot 6 to 12 units from target, turned within 90 degrees either side of the
        /// direction to the nearest ALLY or NONE actor. It retries until no actor lies within 2
        /// units plus that actor's radius, or the attempts run out.
        /// </summary>
        public Vector3 sortieActor(Actor target)
        {
            Vector3 targetPosition = target.transform.position;
            targetPosition.z += -4f;

            int safehole = 0;
            float maxAreaY = 12f;
            float minAreaY = 6f;
            float maxArea90Degree = 90f; ;
            Vector3 screenVec;
            Actor enemyTarget = null;

            // 가장 가까운 적 찾기
            if (target.GetComponent<Actor>())
            {
                // Passing false for gravity means stealth does not hide the enemy used for
                // orientation here.
                enemyTarget = this.findActor(target.GetComponent<Actor>(), true, false, ARMY.ALLY, ARMY.NONE);
            }

            // 적 방향 바라보는 방향으로 선회하기 위한 벡터 계산
            Vector3 defenderForward = target.transform.forward;
            float defender_EnemyAngleY = 0f;

            if (enemyTarget != null)
            {
                Vector3 defenderEnemyV = (enemyTarget.transform.position - target.transform.position).normalized;

                // Vector3.Angle is unsigned, from 0 to 180.
                defender_EnemyAngleY = Vector3.Angle(defenderForward, defenderEnemyV);

                // When the target sits at or right of the enemy on x, the angle is negated so the
                // Y rotation turns toward the enemy's side.
                if (target.transform.position.x >= enemyTarget.transform.position.x)
                {
                    defender_EnemyAngleY = -defender_EnemyAngleY;
                }
            }

            Vector3 rotationTarget = target.transform.position;
            float despaX;

            while (true)
            {
                // The float overload of Random.Range includes both ends, so the distance lies
                // within 6 to 12.
                despaX = Random.Range(minAreaY, maxAreaY);
                int randomSign = Random.Range(0, 2);
                float randomRotationY;

                if (randomSign == 0)
                {
                    // The 0 and negated float arguments select the float overload, giving a turn
                    // between -90 and 0 degrees; the other branch gives 0 to 90.
                    randomRotationY = Random.Range(0, -maxArea90Degree);
                }
                else
                {
                    randomRotationY = Random.Range(0, maxArea90Degree);
                }

                if (enemyTarget != null)
                {
                    screenVec = new Vector3(0f, 0f, despaX);
                    // The offset is a forward vector of length despaX, rotated about Y by the
                    // random angle plus the enemy angle, then added to the target's position.
                    rotationTarget = target.transform.position + (Quaternion.Euler(0f, randomRotationY + defender_EnemyAngleY, 0f) * screenVec);
                }
                else
                {
                    // With no enemy found, each attempt tests the target's own position, which is
                    // then returned unchanged.
                    rotationTarget = target.transform.position;
                }

                // Occupancy counts every actor of all three armies, dead and standby ones
                // included.
                var poplist = this.getActorIsInRadius(rotationTarget, 2f, ARMY.ALLY, ARMY.ENEMY, ARMY.NONE);
                if (poplist.Count > 0)
                {

                }
                else
                {
                    break;
                }

                // The loop ends after at most 11 candidates. The last one is returned even if it
                // is still occupied.
                safehole++;
                if (safehole > 10)
                {
                    break;
                }

            } // while (true) 

             return rotationTarget;

        }        

        /// <summary>
        /// Sets up the enemy strategy and its starting sortie first. It then creates one castle and
        /// two forts per side and finally initialises the battle footer UI.
        /// </summary>
        IEnumerator onSpawnPhotonBattle() {
            BattleManager bm = GameManager.getInstance.battleManager;

            BattleGroundSetting gset = bm.battleGroundSetting;

            HUDManager hud = GameManager.getInstance.UI.HUD;

            GameObject ui = hud.findUI("Footer");

            bm.strategyManager.SetInitEnemy();

            bm.strategyManager.enemyStrategy.SortieBattleStartActor();

            #region Ally Create
            //알리 캐스팅
            BattleGroundSetting.ArrangementInfo baseInfo = null;
            BattleGroundSetting.SpawnArea spawnInfo = null;

            // The host and offline battles use prefix "a" for the local side; an online guest uses
            // "e". The arrangement and spawn keys are the prefix plus "001" to "003".
            string userKey = "a";

            if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
            {
                bool host = BattleNetworkSystem.getInstance.isHost;
                if (!host)
                {
                    userKey = "e";
                }
            }

            baseInfo = gset.getInfo(userKey + "001");
            spawnInfo = gset.getSpawnArea(userKey + "001");

            // The jump speed comes from the battleground boundary; a size of 5 gives 4.
            _ninjaJumpSpeed = (gset.areaBoundarySize / 1.25f);

            #region BuildArea
            // objectIndex numbers this side's buildings: 1 for the castle, then 2 and 3 for the
            // forts.
            int objectIndex = 1;
            string id = "0000";

            BuildInfo bi = BuildInfo.createBuildCastleInfo(ARMY.ALLY, objectIndex, id, Vector3.zero);
            BattleActorInfo bai = new BattleActorInfo(bi);
            Vector3 basePos = baseInfo.position;

            // The creation callbacks are left empty; the castle and forts are not added to any
            // list in this method.
            ActorCastle.createActorCastle(bai, ARMY.ALLY, basePos, spawnInfo, m_parent.transform, (Actor a) =>
            {

            });

            objectIndex++;
            baseInfo = gset.getInfo(userKey +"002");
            spawnInfo = gset.getSpawnArea(userKey + "002");

            id = "0005";
            bi = BuildInfo.createBuildFortInfo(ARMY.ALLY, objectIndex, id, Vector3.zero);
            BattleActorInfo bai5 = new BattleActorInfo(bi);
            basePos = baseInfo.position;

            ActorFort.createActorFort(bai5, ARMY.ALLY, basePos, spawnInfo, m_parent.transform, (Actor a) =>
            {

            });

            objectIndex++;
            baseInfo = gset.getInfo(userKey + "003");
            spawnInfo = gset.getSpawnArea(userKey + "003");

            id = "0006";
            bi = BuildInfo.createBuildFortInfo(ARMY.ALLY, objectIndex, id, Vector3.zero);
            BattleActorInfo bai6 = new BattleActorInfo(bi);
            basePos = baseInfo.position;

            ActorFort.createActorFort(bai6, ARMY.ALLY, basePos, spawnInfo, m_parent.transform, (Actor a) =>
            {

            });
            #endregion

            // The enemy side takes the opposite prefix, so on a guest client the enemy buildings
            // occupy the "a" slots.
            userKey = "e";

            if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
            {
                bool host = BattleNetworkSystem.getInstance.isHost;
                if (!host)
                {
                    userKey = "a";
                }
            }

            // The index restarts at 1, so enemy buildings reuse the numbers 1 to 3.
            objectIndex = 1;
            baseInfo = gset.getInfo(userKey + "001");
            spawnInfo = gset.getSpawnArea(userKey + "001");

            id = "0002";
            bi = BuildInfo.createBuildCastleInfo(ARMY.ENEMY, objectIndex, id, Vector3.zero);
            BattleActorInfo bai2 = new BattleActorInfo(bi);
            basePos = baseInfo.position;

            ActorCastle.createActorCastle(bai2, ARMY.ENEMY, basePos, spawnInfo, m_parent.transform, (Actor a) =>
            {

            });

            objectIndex++;
            baseInfo = gset.getInfo(userKey + "002");
            spawnInfo = gset.getSpawnArea(userKey + "002");

            id = "0004";
            bi = BuildInfo.createBuildFortInfo(ARMY.ENEMY, objectIndex, id, Vector3.zero);
            BattleActorInfo bai3 = new BattleActorInfo(bi);
            basePos = baseInfo.position;

            ActorFort.createActorFort(bai3, ARMY.ENEMY, basePos, spawnInfo, m_parent.transform, (Actor a) =>
            {

            });

            objectIndex++;
            baseInfo = gset.getInfo(userKey + "003");
            spawnInfo = gset.getSpawnArea(userKey + "003");

            id = "0005";
            bi = BuildInfo.createBuildFortInfo(ARMY.ENEMY, objectIndex, id, Vector3.zero);
            BattleActorInfo bai4 = new BattleActorInfo(bi);
            basePos = baseInfo.position;
            ActorFort.createActorFort(bai4, ARMY.ENEMY, basePos, spawnInfo, m_parent.transform, (Actor a) =>
            {

            });
            
            #endregion

            #region GameLogic

            // The footer is found by the name "Footer" in the HUD, and it must carry a
            // UIBattleFooter component.
            UIBattleFooter view = ui.GetComponent<UIBattleFooter>();

            List<Actor> allyActors = GameManager.getInstance.battleActorManager.allyActors;

            // initStart runs after every building has been requested.
            view.initStart();

            #endregion

            yield return null;
        }

        public float pathLength(UnityEngine.AI.NavMeshPath path) { 
            // Sums the straight segments between consecutive corners; a path with fewer than two
            // corners is 0. Corners (0,0,0), (3,0,4) and (3,0,10) give 5 + 6 = 11.
            if(path.corners.Length<2) return 0;
            Vector3 total = path.corners[0];
            float lenghtSum = 0f;
            for (int i = 1; i < path.corners.Length;i++ )
            { 
                Vector3 start = path.corners[i];
                lenghtSum += Vector3.Distance(total, start);
                total = start;
            }
            return lenghtSum;
        }

        public void enableActorHud(bool enable) {
            bool continuedCheck = true;
            // In CEILING_MODE every HUD stays hidden even when enable is true.
            if (GameManager.getInstance.cameraController != null && GameManager.getInstance.cameraController.cameraMode == CameraController.CEILING_MODE)
            {
                continuedCheck = false;
            }

            for (int i = 0; i < m_actors.Count; i++)
            {
                // Actors without a hudObject are skipped.
                if (m_actors[i].hudObject != null)
                {
                    if (enable)
                    {
                        // Dead or standby actors have their HUD hidden even when enable is true.
                        if (m_actors[i].isDead || m_actors[i].actorInfo.isStandby)
                        {
                            m_actors[i].hudObject.SetActive(false);
                        }
                        else
                        {
                            if (continuedCheck)
                            {
                                m_actors[i].hudObject.SetActive(true);
                            }
                            else
                            {
                                m_actors[i].hudObject.SetActive(false);
                            }
                        }
                    }

                    else
                    {
                        m_actors[i].hudObject.SetActive(false);
                    }
                }
            }
        }

        public Actor getActor(string guid)
        {
            // Returns the first actor whose guid matches, or null if none does.
            for (int i = 0; i < actors.Count; i++)
            {
                if (actors[i].actorInfo.guid == guid)
                {
                    return actors[i];
                }
            }
            return null;
        }

        public List<Actor> getActor(ARMY army, bool inDead = true, bool inBuild = true)
        {

            List<Actor> nActor = new List<Actor>();

            // ALLY selects allyActors and every other army selects enemyActors.
            List<Actor> act = (army == ARMY.ALLY) ? allyActors : enemyActors;

            if (inDead == true)
            {
                // With inDead true, the stored list itself is returned rather than a copy, so
                // changing it changes the manager's list.
                return act;
            }
            else
            {
                for (int i = 0; i < act.Count; i++)
                {

                    if (act[i].isDead == false)
                    {
                        if (inBuild)
                        {
                            nActor.Add(act[i]);
                        }
                        else
                        {
                            // With inBuild false, ActorBase instances are left out of the living
                            // actors returned.
                            if (!(act[i] is ActorBase))
                            {
                                nActor.Add(act[i]);
                            }
                        }
                    }
                }
            }

            return nActor;
        }


        public List<ActorBase> getAllBuildActors()
        {

            List<ActorBase> board = new List<ActorBase>();

            // Scans the master list, not m_allBuildActors, and keeps only living actors that cast
            // to ActorBase.
            for (int i = 0; i < actors.Count; i++)
            {
                if (actors[i].isDead)
                {
                    continue;
                }
                if (actors[i] as ActorBase != null)
                {
                    board.Add((ActorBase)actors[i]);
                }
            }

            return board;
        }





        //Setter, Getter

        public List<Actor> actors
        {
            get { return m_actors; }
            // Replacing the master list does not touch the ally, enemy or building subsets.
            set { m_actors = value; }
        }

        public List<Actor> allyActors
        {
            get { return m_allyActors; }
            set { m_allyActors = value; }
        }

        public List<Actor> enemyActors
        {
            get { return m_enemyActors; }
            set { m_enemyActors = value; }
        }

        public List<Actor> allyBuildActors
        {
            get { return m_allyBuildActors; }
        }

        public List<Actor> enemyBuildActors
        {
            get { return m_enemyBuildActors; }
        }

        public List<Actor> allBuildActors
        {
            get { return m_allBuildActors; }
        }

        public List<Actor> spawnAreaActors
        {
            get { return m_spawnAreaActors; }
            set { m_spawnAreaActors = value; }
        }

        public List<ActorBullet> bulletActors
        {
            get { return m_bulletActors; }
        }

        public GameObject parent
        {
            get { return m_parent; }
            // Setting this changes where later actors and buildings are parented.
            set { m_parent = value; }
        }

        public DamageTextGenerator damageText
        {
            get { return m_damageText; }
            set { m_damageText = value; }
        }

        public SkillNameGenerator skillNameText
        {
            get { return m_skillNameText; }
            set { m_skillNameText = value; }
        }
    }
}
