/*
 * Shows a loading overlay built from a prefab. createLoading instantiates it under a parent,
 * ViewLoading picks the soldier graphic plus the status and voice sprites and sets the shared
 * isConnect flag, and ViewDisable or destroy clear that flag again. The sprite arrays are indexed
 * by enum value, so their order has to match the enums.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


namespace Lambda
{
    public class LoadingIcon : MonoBehaviour
    {
        /*Enum変数*/
        public enum LoadinStatement
        {
            Communication,  //通信中
            Processing,     //処理中
            DataUpdate,     //データ更新中
            Download,       //ダウンロード中
        }

        public enum SoldierStatement
        {
            Spear,  //槍☆
            Horse,  //馬☆
        }

        public enum VoiceStatement
        {
            Wow,    //わーお☆(・ω・＊)
            Go,     //ｺﾗｰｺﾗ☆(・ω・＊)
        }

        /*反映する*/
        public Sprite[] m_loadingSprites;         //“今の処理”の状態を表す画像☆(・ω・＊)
        public Sprite[] m_voiceSprites;           //掛け声の画像☆(・ω・＊)
        public GameObject m_particleObject;        //土煙☆(・ω・＊)
        public GameObject m_horseObject;           //兵種が馬☆(・ω・＊)
        public GameObject m_spearObject;           //兵種が槍☆(・ω・＊)


        public Image m_loadingImage;
        public Image m_voiceImage;


        public static LoadingIcon createLoading(GameObject parent, bool linkUIManager = false)
        {
            //Loaderスクリーンクラスを作る
            string fpath = "CutIn/Prefabs/LoadingView";
            // The loaded resource is cast to GameObject, so the path must point to a GameObject
            // prefab.
            var res = LoadManager.load(fpath);
            GameObject obj = GameObject.Instantiate((GameObject)res);
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position under the new parent.
            obj.transform.SetParent(parent.transform, false);

            LoadingIcon ans = obj.GetComponent<LoadingIcon>();

            if (linkUIManager)
            {
                GameManager.getInstance.UI.loading = obj.GetComponent<LoadingIcon>();
            }

            return ans;

        }


        public void ChangeLoadingStatement(LoadinStatement statementId)
        {
            // The enum value becomes the array index, running from Communication at 0 to Download
            // at 3, so m_loadingSprites needs at least four entries in that order.
            int statementIndex = System.Convert.ToInt32(statementId);
            m_loadingImage.sprite = m_loadingSprites[statementIndex];       //表示している処理に合わせた画像に変更☆(・ω・＊)
            // Resizes the image to the new sprite's pixel size, so each status sprite shows at its
            // own size.
            m_loadingImage.SetNativeSize();
        }


        public void ChangeVoiceStatement(VoiceStatement statementId)
        {
            // Wow maps to 0 and Go to 1, so m_voiceSprites needs two entries in that order.
            int statementIndex = System.Convert.ToInt32(statementId);
            m_voiceImage.sprite = m_voiceSprites[statementIndex];       //表示している掛け声に合わせた画像に変更☆(・ω・＊)
        }


        public void ViewLoading(SoldierStatement s, LoadinStatement loadingId, VoiceStatement VoiceId)
        {
            gameObject.SetActive(true);
            // Only the horse gets the dust particles; any other soldier value shows the spear
            // instead.
            if (s == SoldierStatement.Horse)
            {
                m_particleObject.SetActive(true);
                m_horseObject.SetActive(true);
                m_spearObject.SetActive(false);
            }
            else
            {
                m_particleObject.SetActive(false);
                m_horseObject.SetActive(false);
                m_spearObject.SetActive(true);
            }
            ChangeLoadingStatement(loadingId);
            ChangeVoiceStatement(VoiceId);
            // The shared isConnect flag stays true until ViewDisable or destroy resets it.
            GameManager.getInstance.state.isConnect = true;
        }

        public void ViewDisable()
        {
            gameObject.SetActive(false);
            GameManager.getInstance.state.isConnect = false;
        }

        public void destroy()
        {
            // The flag is cleared before destroying, so the game state is not left marked as
            // connecting once the overlay is gone.
            GameManager.getInstance.state.isConnect = false;
            GameObject.Destroy(gameObject);
        }
    }

}
