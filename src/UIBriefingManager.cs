/*
 * On Start, hides the reinforcement panel and passes the user's briefing info to the briefing
 * controller, which sets up the briefing screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    public class UIBriefingManager : MonoBehaviour
    {
        [Header("Set Obj")]
        [SerializeField]
        private UIStoryBriefingController _briefingController;

        [SerializeField]
        private UIStoryReinforcementController _reinforcementController;


        void Start()
        {
            _reinforcementController.gameObject.SetActive(false);

            UserBriefingInfo userBriefingInfo = GameManager.getInstance.user.userBriefingInfo;

            _briefingController.initialize(userBriefingInfo);
        }

        void Update()
        {
        }

    }


}
