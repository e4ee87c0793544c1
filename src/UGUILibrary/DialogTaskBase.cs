/*
 * Runs a modal progress dialog that reports progress for a set of tasks and closes itself when
 * they finish. Each frame after the dialog has finished showing, Update recomputes a completion
 * rate, refreshes the text and progress callback, and once the rate reaches exactly 1 fires the
 * completion callback and closes. The rate comes from one of two sources picked by ignoreTask: raw
 * counts pushed in through UpdateTaskCountInfo, or the DialogTask list filled by Init and
 * AddDialogTask. Closing or cancelling all tasks clears isUpdateEnable, which stops the per-frame
 * loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using System;


namespace Lambda.UGUILibrary
{
    public class DialogTaskBase : UIDialogBase
    {
        /// <summary>
        /// When true (the default), progress is taken from the counts set by UpdateTaskCountInfo
        /// and the dialogTasks list is not used for counting.
        /// </summary>
        [HideInNormalInspector]
        [SerializeField]
        public bool ignoreTask = true;
        
        [SerializeField]
        protected TextMeshProUGUI text_taskInfo;

        protected float taskCompleteRate;
        protected List<DialogTask> dialogTasks;
        protected bool isUpdateEnable;

        protected System.Action<float> OnAllTasksProressUpdate;
        protected System.Action OnAllTasksComplete;
        protected long completeCount_ignoreTask;
        protected long totalCount_ignoreTask;



        /// <summary>
        /// Clears the update flag and the rate before the base routine so Update does nothing until
        /// OnShowDialogFinished turns it back on.
        /// </summary>
        public override IEnumerator OnStartReadyCR()
        {
            isUpdateEnable = false;
            taskCompleteRate = 0;

            yield return base.OnStartReadyCR();
        }
        protected override void OnShowDialogFinished()
        {
            isUpdateEnable = true;
        }

        public override DialogLayerType layerType
        {
            get
            {
                return DialogLayerType.static_downloading;
            }
        }

        /// <summary>
        /// Clears isUpdateEnable first so Update stops driving the view, and forwards true as
        /// ignoreBtnValid on every call.
        /// </summary>
        public override void OnClose(GameObject button = null, bool ignoreBtnValid = true)
        {
            isUpdateEnable = false;
            base.OnClose(button, true);
        }
        public void Close(GameObject button = null, bool ignoreBtnValid = true)
        {
            OnClose(button, ignoreBtnValid);
        }

       protected virtual void UpdateTaskProgressData()
        {
            long completeTaskCount = GetCompleteTaskCount();
            long allTaskCount = GetAllTaskCount();
            // The Lerp below starts from the previous rate and moves a tenth of the way toward
            // the target each call; it is snapped to 1 once close enough.
            float previousRate = taskCompleteRate;
            taskCompleteRate = 0;

            if(ignoreTask)
            {
                // Plain ratio with no smoothing, e.g. 512 of 1024 gives 0.5; a total of 0 gives 0
                // rather than dividing.
                taskCompleteRate = allTaskCount == 0 ? 0 : (1f * completeTaskCount) / allTaskCount;
            }
            else if(allTaskCount > 0)
            {
                if(allTaskCount == 1)
                {
                    DialogTask singleTask = dialogTasks[0];
                    // With one task the target is the task's own completeRate, so the bar moves
                    // within that task instead of jumping from 0 to 1.
                    taskCompleteRate = Mathf.Lerp(previousRate, singleTask.completeRate, 0.1f);
                }
                else
                {
                    taskCompleteRate = Mathf.Lerp(previousRate, (1f * completeTaskCount) / allTaskCount, 0.1f);
                }
                // Without the snap the Lerp would only approach 1, and Update's exact check
                // against 1 would never reach the completion branch.
                if (Mathf.Approximately(taskCompleteRate, 1f)) taskCompleteRate = 1f;
            }
        }

        //显示下载进度信息
        protected virtual void UpdateDialogView()
        {
            // The single-task branch shows that task's own counts; every other case, including
            // ignoreTask mode, uses the summed counts below.
            if(!ignoreTask && GetAllTaskCount() == 1)
            {
                DialogTask singleTask = dialogTasks[0];
                float completePercent = singleTask.completeCount * 100f / singleTask.totalCount;
                // The count is divided by 1024 twice, so a total of 2097152 is shown as 2.00MB.
                float totalSizeMB = singleTask.totalCount / 1024f / 1024f;
                text_taskInfo.text = string.Format("{0:F2}% 完了 ({1:F2}MB)", completePercent, totalSizeMB);
            }
            else
            {
                float completePercent = GetCompleteTaskCount() * 100f / GetAllTaskCount();
                float totalSizeMB = GetAllTaskCount() / 1024f / 1024f;
                text_taskInfo.text = string.Format("{0:F2}% 完了 ({1:F2}MB)", completePercent, totalSizeMB);
            }

            // Called every frame while the rate is below 1, with the value from
            // UpdateTaskProgressData.
            if (OnAllTasksProressUpdate != null) OnAllTasksProressUpdate(taskCompleteRate);
        }


        //自动关闭显示
        protected virtual void UpdateDialogView_TasksComplete()
        {
            if (OnAllTasksComplete != null) OnAllTasksComplete();
            // OnClose clears isUpdateEnable, so this branch runs once and Update stops afterwards.
            this.OnClose();
        }

        /// <summary>
        /// Order matters: the rate is refreshed first, and that fresh value decides between
        /// redrawing and finishing.
        /// </summary>
        void Update()
        {
            if (!isUpdateEnable) return;

            //1 持续刷新数据
            UpdateTaskProgressData();

            //2 刷新下载显示
            if (taskCompleteRate != 1)
            {
                UpdateDialogView();
            }
            //3 所有的任务都已下载完毕
            else
            {
                UpdateDialogView_TasksComplete();
            }
        }

 /*************************************task的管理 逻辑部分***********************************************/
        protected long GetCompleteTaskCount()
        {
            if (ignoreTask) return completeCount_ignoreTask;

            if (dialogTasks == null) return 0;

            int completeTaskCount = 0;
            for (int i = 0; i < dialogTasks.Count; i++)
            {
                if (dialogTasks[i].isTaskComplete) completeTaskCount++;
            }
            return completeTaskCount;
        }

        protected long GetAllTaskCount()
        {
            if (ignoreTask) return totalCount_ignoreTask;

            return dialogTasks == null ? 0 : dialogTasks.Count;
        }

        public void Init(
            System.Action<float> pOnAllTasksProressUpdate,
            System.Action pOnAllTasksComplete,
            DialogTask[] tasks)
        {
            OnAllTasksProressUpdate = pOnAllTasksProressUpdate;
            OnAllTasksComplete = pOnAllTasksComplete;

            if (tasks != null)
            {
                for (int i = 0; i < tasks.Length; i++)
                {
                    AddDialogTask(tasks[i]);
                }
            }
        }
        /// <summary>
        /// Rejects a task already in the list and returns null for it, so callers can tell a
        /// duplicate from a new entry.
        /// </summary>
        protected DialogTask AddDialogTask(DialogTask pDialogTask)
        {
            if (dialogTasks == null) dialogTasks = new List<DialogTask>();

            if (!dialogTasks.Contains(pDialogTask))
            {
                dialogTasks.Add(pDialogTask);
                return pDialogTask;
            }

            return null;
        }
        public DialogTask AddDialogTask(
            System.Action OnLoadingStart, 
            System.Action<int, int, float> OnProgessUpdate, 
            System.Action OnLoadingComplete, 
            System.Action OnLoadingFailed)
        {
            if (dialogTasks == null) dialogTasks = new List<DialogTask>();

            // Always a new instance, so the Contains check in the protected overload never rejects
            // it.
            var task = new DialogTask(OnLoadingStart, OnProgessUpdate, OnLoadingComplete, OnLoadingFailed);
            AddDialogTask(task);
            return task;
        }

        public void CancelDownloadTask(DialogTask cancelTask)
        {
            // Does nothing for a task that is not in the list; the flag is cleared during removal
            // and set to true afterwards.
            if(dialogTasks.Contains(cancelTask))
            {
                isUpdateEnable = false;
                dialogTasks.Remove(cancelTask);
                isUpdateEnable = true;
            }
        }
        /// <summary>
        /// Update stays disabled after this; with isClose the dialog also closes, but the
        /// completion callback is not invoked.
        /// </summary>
        public void CancelAllTasks(bool isClose = false)
        {
            isUpdateEnable = false;
            if (dialogTasks != null) dialogTasks.Clear();
            if (isClose) this.OnClose();
        }

        /// <summary>
        /// Only read when ignoreTask is true; the caller has to push new counts repeatedly for the
        /// progress to move.
        /// </summary>
        public void UpdateTaskCountInfo(long pCompleteCount, long pTotalCount)
        {
            completeCount_ignoreTask = pCompleteCount;
            totalCount_ignoreTask = pTotalCount;
        }
    }
}
