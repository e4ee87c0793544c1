/*
 * Holds callbacks for a task's start, progress, completion and failure, plus counters and a
 * completion flag. Nothing here invokes the callbacks or updates the counters.
 */
namespace Lambda.UGUILibrary
{
    using System;
    public class DialogTask
    {
        public bool isTaskComplete;
        public Action OnTaskStart;
        public Action<int, int, float> OnTaskProgessUpdate;
        public Action OnTaskFail;
        public Action OnTaskComplete;
        public int totalCount;
        public int completeCount;
        public float completeRate;
        /// <summary>
        /// Stores the callbacks as given, without null checks. totalCount, completeCount and
        /// completeRate keep their default of zero.
        /// </summary>
        public DialogTask(Action OnTaskStart, Action<int, int, float> OnTaskProgessUpdate, Action OnTaskComplete, Action OnTaskFail)
        {
            this.OnTaskStart = OnTaskStart;
            this.OnTaskProgessUpdate = OnTaskProgessUpdate;
            this.OnTaskComplete = OnTaskComplete;
            this.OnTaskFail = OnTaskFail;
            this.isTaskComplete = false;
        }
    }
}
