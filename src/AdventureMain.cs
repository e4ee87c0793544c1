using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// Test scene entry: waits for the UI to be ready, then plays one fixed sample scenario without
    /// overlay and reloads the scene when it ends.
    /// </summary>
    public class AdventureMain : MonoBehaviour
    {
        private AdventureController m_advController;

        // Start is called before the first frame update
        void Start()
        {
            GameManager.getInstance.UI.initScene();
            StartCoroutine(this.startMain());
        }

        IEnumerator startMain()
        {
            while (!GameManager.getInstance.UI.isFrontInitialize)
            {
                yield return null;
            }

            GameManager.getInstance.UI.startScene();

            // This waits only a single frame; it does not loop until start is complete.
            if (!GameManager.getInstance.UI.isStartComplete)
            {
                yield return null;
            }

            yield return StartCoroutine(this.initialize());
        }
        /// <summary>
        /// Adventureシーンの実行
        /// </summary>
        /// <returns></returns>
        IEnumerator initialize()
        {
            bool isWait = true;
            // Assumes that no other adventure is live; otherwise this is null and the next call
            // throws.
            m_advController = AdventureController.CreateAdventur();
            MasterAdvChapterInfo ci = new MasterAdvChapterInfo();
            ci.category_no = MasterAdvChapterInfo.StoryCategoryNo.Etc;
            ci.chapter_id = "CH_9999";

            m_advController.InitStart(ci, "TEST_01_01_01_01_04", () =>
            {
                isWait = false;
            }, false);

            while (isWait)
                yield return null;

            // Reloading the same scene replays the sample scenario.
            AppManager.getInstance.loadScene("Adventure");
        }
    }
}
