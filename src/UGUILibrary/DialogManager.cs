/*
 * Creates, places and removes dialogs under two canvas roots, one for normal dialogs and one for
 * system dialogs, each instantiated from Resources on first use. Awake stores the component in the
 * static field that Instance returns. Every creation first calls FindDialogRoot, which rescans the
 * chosen root and recomputes _maxZorder, so a new dialog sits Dialog_Distance in front of the
 * frontmost one. RemoveDialog destroys a dialog and keeps staticLayerDialogs and openDialogCount
 * in step. ClearAllDialogs applies RemoveDialog to the clearable dialogs under the normal root.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

namespace Lambda.UGUILibrary
{
    public partial class DialogManager : MonoBehaviour
    {
        /// <summary>
        /// Null until Awake runs. A later Awake on another manager replaces it.
        /// </summary>
        private static DialogManager instance;
        /// <summary>
        /// 弹出对话框，全屏蒙板
        /// </summary>
        public const float PRIORITY_DIALOG = 0f;
        /// <summary>
        /// 多对话框——对话框前后的间距
        /// </summary>
        public const float Dialog_Distance = 2f;
        /// <summary>
        /// 多对话框——最多同时显示个数
        /// </summary>
        public const int Dialog_MaxCount = 50;

        /// <summary>
        /// Paths are relative to a Resources folder and are read only when the matching root is
        /// first created.
        /// </summary>
        public static string Prefab_Path_DialogUIRoot = "Prefabs/Dialog/DialogUIRoot";
        public static string Prefab_Path_SystemDialogRoot = "Prefabs/Dialog/SystemDialogRoot";

        /// <summary>
        /// Holds the smallest local Z among dialogs under the last scanned root, ignoring those at
        /// -Dialog_LayeMaxDepth. It is 0 when there are none.
        /// </summary>
        private float _maxZorder = 0f;

        [UnityEngine.SerializeField]
        private DialogUIRoot _dialogUIRoot;

        [UnityEngine.SerializeField]
        private DialogUIRoot _systemDialogRoot;

        public int openDialogCount { get; private set; }

        public static DialogManager Instance
        {
            get
            {
                return instance;
            }
        }

        public float Dialog_LayeMaxDepth
        {
            get
            {
                return 100;
            }
        }

        /// <summary>
        /// 对话框最大层级(Z轴负最大越靠前)
        /// </summary>
        public float maxZorder
        {
            get
            {
                return _maxZorder;
            }
        }

        /// <summary>
        /// 普通弹窗根节点
        /// </summary>
        public DialogUIRoot dialogUIRoot
        {
            get
            {
                // Unity's == null is also true for a destroyed object, so a destroyed root is
                // loaded again on next access.
                if (_dialogUIRoot == null)
                {
                    _dialogUIRoot = LoadInstance<DialogUIRoot>(Prefab_Path_DialogUIRoot, null, Vector3.zero, Vector3.one, Vector3.zero);
                    _dialogUIRoot.name = "UIRoot(Dialog)";
                }
                return _dialogUIRoot;
            }
        }

        /// <summary>
        /// 系统弹窗根节点
        /// </summary>
        public DialogUIRoot systemDialogRoot
        {
            get
            {
                if (_systemDialogRoot == null)
                {
                    _systemDialogRoot = LoadInstance<DialogUIRoot>(Prefab_Path_SystemDialogRoot, null, Vector3.zero, Vector3.one, Vector3.zero);
                    _systemDialogRoot.name = "SystemRoot(Dialog)";
                }
                return _systemDialogRoot;
            }
        }

        public List<UIDialogBase> staticLayerDialogs;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// 创建对话框
        /// </summary>
        public T CreateDialog<T>(string prefabPath, bool isSystemDialog = false) where T : UIDialogBase
        {
            // FindDialogRoot must run first because it refreshes _maxZorder. With dialogs at Z -2
            // and -4 the new one goes to -6, and on an empty root it goes to -2.
            GameObject goParent = FindDialogRoot(isSystemDialog);
            Vector3 v3Pos = new Vector3(0, 0, _maxZorder - Dialog_Distance);
            T uiDialog = LoadInstance<T>(prefabPath, goParent.transform, v3Pos, Vector3.one, Vector3.zero);

            CreateDialog_Step2(uiDialog);
            return uiDialog;
        }

        /// <summary>
        /// Always uses the normal root, and takes the Z position before waiting, from the dialogs
        /// present at that moment. onCreateFail is called without a null check, so it must be
        /// supplied.
        /// </summary>
        public IEnumerator CreateDialog<T>(string dialogBundleName, string dialogName, Action<T> OnCreateComplete, Action onCreateFail) where T : UIDialogBase
        {
            GameObject goParent = FindDialogRoot();
            Vector3 v3Pos = new Vector3(0, 0, _maxZorder - Dialog_Distance);

            yield return null;

            ResourceManager.load<GameObject>("ui/dialog/" + dialogBundleName, dialogName, assets => {
                var dialogObj = assets.asset<GameObject>();
                var instObj = GameObject.Instantiate(dialogObj, goParent.transform);
                T uiDialog = InitDialogTransform<T>(instObj, goParent.transform, v3Pos, Vector3.one, Vector3.zero);

                if (uiDialog != null)
                {
                    CreateDialog_Step2(uiDialog);
                    if (OnCreateComplete != null)
                    {
                        OnCreateComplete(uiDialog);
                    }
                }
                else
                {
                    onCreateFail();
                }
            }, true, true);
		}

        /// <summary>
        ///1、更新静止Layer层级
        /// </summary>
        private void UpdateStaticLayerDialogs()
        {
            // Sets each sibling index to the numeric layerType value. Later siblings draw on top
            // in a UGUI canvas, so larger layerType values render above smaller ones.
            if (staticLayerDialogs != null && staticLayerDialogs.Count > 0)
            {
                for (int i = 0; i < staticLayerDialogs.Count; i++)
                {
                    if (staticLayerDialogs[i] != null)
                    {
                        staticLayerDialogs[i].transform.SetSiblingIndex((int)staticLayerDialogs[i].layerType);
                    }
                }
            }
        }

        /// <summary>
        /// 清除对话框
        /// 角色的离开由各对话框自己处理
        /// </summary>
        public void ClearAllDialogs()
        {
            GameObject goParent = FindDialogRoot();
            // Only active dialogs are found, since GetComponentsInChildren skips inactive objects
            // by default.
            UIDialogBase[] uiDialogs = goParent.transform.GetComponentsInChildren<UIDialogBase>();

            for (int i = uiDialogs.Length - 1; i >= 0; i--)
            {
                if (!uiDialogs[i].levelloadclear)
                {
                    continue;
                }
                // Destroy takes effect only at the end of the frame, so the dialog is deactivated
                // first to hide it immediately.
                uiDialogs[i].gameObject.SetActive(false);
                RemoveDialog(uiDialogs[i]);
            }
        }

        /// <summary>
        /// 移除对话框
        /// </summary>
        public void RemoveDialog(UIDialogBase dlg)
        {
            if (dlg == null)
            {
                return;
            }

            // Read before the destroy, and only dialogs that report true lower openDialogCount.
            bool autoIncrementLayer = dlg.IsAutoIncrementLayer();
            if (staticLayerDialogs != null && staticLayerDialogs.Contains(dlg as UIDialogBase))
            {
                staticLayerDialogs.Remove(dlg as UIDialogBase);
            }
            if (dlg.gameObject != null)
            {
                Object.Destroy(dlg.gameObject);
            }
            if (autoIncrementLayer)
            {
                openDialogCount--;
            }
        }

        /// <summary>
        /// Besides returning the root, this resets and recomputes _maxZorder: dialogs at Z 0, -2,
        /// -100 and -6 give -6, because -100 is skipped.
        /// </summary>
        public GameObject FindDialogRoot(bool isSystemDialog = false)
        {
            Canvas logic = dialogUIRoot.uiAnchor;

            if (isSystemDialog)
            {
                logic = systemDialogRoot.uiAnchor;
            }

            this._maxZorder = 0f;
            UIDialogBase[] uiDialogs = logic.GetComponentsInChildren<UIDialogBase>();

            if(uiDialogs != null)
            {
                foreach (UIDialogBase uiDialog in uiDialogs)
                {
                    if (uiDialog.transform.localPosition.z != -Dialog_LayeMaxDepth)
                        this._maxZorder = uiDialog.transform.localPosition.z < this._maxZorder ? uiDialog.transform.localPosition.z : this._maxZorder;
                }
            }
            return logic.gameObject;
        }

        public Type LoadInstance<Type>(string loadPath, Transform parent, Vector3 localPosition, Vector3 localScale, Vector3 localEulerAngles, bool setParentLayer = false) where Type : Component
        {
            GameObject tempGameobj = Instantiate(Resources.Load(loadPath)) as GameObject;
            return this.InitDialogTransform<Type>(tempGameobj, parent, localPosition, localScale, localEulerAngles, setParentLayer);
        }

        public Type InitDialogTransform<Type>(GameObject obj, Transform parent, Vector3 localPosition, Vector3 localScale, Vector3 localEulerAngles, bool setParentLayer = false) where Type : Component
        {
            if (obj == null)
            {
                Debug.Log("obj is null.");
                return null;
            }

            // The parent is set before the local values so that they are measured relative to it.
            if (parent != null)
                obj.transform.SetParent(parent);
            obj.transform.localScale = localScale;
            obj.transform.localPosition = localPosition;
            obj.transform.localEulerAngles = localEulerAngles;

            if (setParentLayer)
            {
                SetLayerSameWithParent(obj, parent);
            }
            // Returns null when the object lacks a Type component. setParentLayer needs a non-null
            // parent.
            Type component = obj.GetComponent<Type>();
            return component;
        }

        public void SetLayerSameWithParent(GameObject obj, Transform parent)
        {
            // Inactive children are not found by default, so they keep their old layer.
            Transform[] transfs = obj.GetComponentsInChildren<Transform>();
            foreach (Transform trans in transfs)
            {
                trans.gameObject.layer = parent.gameObject.layer;
            }
            obj.gameObject.layer = parent.gameObject.layer;

        }
    }
}
