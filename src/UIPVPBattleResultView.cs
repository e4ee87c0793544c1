/*
 * Result view component holding a serialized title image; its SetInit does nothing.
 */
using Lambda;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace Lambda
{
    public class UIPVPBattleResultView : MonoBehaviour
    {
        [Header("Images")]
        [SerializeField]
        private Image _titleImage;
        public void SetInit()
        {

        }
    }
}
