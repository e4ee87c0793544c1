/*
 * Keeps a per-job pool of soldier model copies that are shown while dragging. GetDragDummySolider
 * takes one from the job's queue, creating a model when the queue is empty, and ReleaseModel hides
 * it and puts it back. Each new model has its non-shadow skinned meshes switched to _material with
 * their original texture, its shadow hidden, and a tilt applied. SetInit must run first, because
 * the pool dictionary is not created anywhere else.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    public class DragDummySoldierSystem : MonoBehaviour
    {
        [SerializeField]
        private SoldierController _soldierController;

        [SerializeField]
        private Material _material;

        [SerializeField]
        private Dictionary<JOBTYPE, Queue<GameObject>> _unUsedSoldierModels;

        public JOBTYPE type;
        [SerializeField]
        private List<JOBTYPE> _jobType = new List<JOBTYPE>();
        public void SetInit()
        {
            _jobType = new List<JOBTYPE>();
            _unUsedSoldierModels = new Dictionary<JOBTYPE, Queue<GameObject>>();
        }

        public struct DragDummySoldier
        {
            public bool isUse;
            public GameObject modelObject;
        }

        public DragDummySoldier GetDragDummySolider(JOBTYPE jobType)
        {
            // Creating a model for an unseen job also creates that job's queue, so the lookup
            // below succeeds.
            if (!_unUsedSoldierModels.ContainsKey(jobType))
            {
                CreateUnUsedModel(jobType);
            }

            Queue<GameObject> queue = _unUsedSoldierModels[jobType];

            // Adds one fresh model when every pooled model for this job is in use.
            if (queue.Count == 0)
            {
                CreateUnUsedModel(jobType);
            }

            DragDummySoldier soldier;

            soldier = new DragDummySoldier();
            soldier.isUse = true;
            // If CreateUnUsedModel returned early, the queue is still empty and Dequeue throws
            // InvalidOperationException.
            soldier.modelObject = queue.Dequeue();
            soldier.modelObject.gameObject.SetActive(true);

            return soldier;
        }

        public void CreateUnUsedModel(JOBTYPE jobType)
        {
            GameObject go = GameManager.getInstance.battleManager.resourceManager.GetSoliderModelObject(jobType);


            GameObject modelObject = null;

            //兵科のモデル取得＆生成
            modelObject = UnityEngine.Object.Instantiate(go) as GameObject;
            if (modelObject == null)
            {
                return;
            }

            // スキンドメッシュだと誤タップが起こるのでドラッグ要素外のメッシュにさせて貰います
            var skins = modelObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var skin in skins)
            {
                // Meshes named "Shadow" keep their material. Renderer.material returns a
                // per-renderer instance, so writing the texture after the swap does not change the
                // shared _material asset.
                if (skin.name != "Shadow")
                {
                    var tex = skin.material.mainTexture;
                    skin.material = _material;
                    skin.material.mainTexture = tex;
                }
            }

            // 影は非表示
            var render = modelObject.transform.Find("Shadow");
            if (render != null)
            {
                render.gameObject.SetActive(false);
            }

            // カメラ角度補正
            var angle = modelObject.transform.forward.z >= 0 ? 15f : -15f;
            if (GameManager.getInstance.battleManager.battleType==BATTLETYPE.ONLINE && !BattleNetworkSystem.getInstance.isHost)
            {
                modelObject.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                angle = modelObject.transform.forward.z >= 0 ? -15f : 15f;
            }
            modelObject.transform.rotation *= Quaternion.Euler(angle, 0f, 0f);

            SetUnUseModel(jobType, modelObject);
        }

        public void ReleaseModel(JOBTYPE jobType, DragDummySoldier dummyObject)
        {
            // Deactivating before requeueing keeps pooled models hidden until they are taken
            // again.
            dummyObject.modelObject.gameObject.SetActive(false);
            SetUnUseModel(jobType, dummyObject.modelObject);
        }

        public void SetUnUseModel(JOBTYPE jobType, GameObject modelObject)
        {
            // The first model for a job also creates that job's queue.
            if (!_unUsedSoldierModels.ContainsKey(jobType))
            {
                _unUsedSoldierModels.Add(jobType, new Queue<GameObject>());
                _unUsedSoldierModels[jobType].Enqueue(modelObject);
            }
            else
            {
                _unUsedSoldierModels[jobType].Enqueue(modelObject);
            }
        }

        public void DEBUG_getModel()
        {
            // Takes one model for the inspector-set type and discards the handle, so that model is
            // never returned to the pool.
            GetDragDummySolider(type);
        }
    }
}
