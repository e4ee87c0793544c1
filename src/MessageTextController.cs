using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// The message window's next marker, shown while the scenario waits for a tap.
    /// </summary>
    public class MessageTextController : MonoBehaviour
    {
        [SerializeField]
        GameObject m_nextIcon;

        public void enableViewNext(bool enable)
        {
            m_nextIcon.SetActive(enable);
        }
    }
}
