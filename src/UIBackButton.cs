/*
 * Keeps a stack of back-button handlers and shows the button only while the stack has entries.
 * When the stack is empty, a click closes the current UI and returns to the home page. Screens
 * push a handler with setBackButtonFunction. Each click pops the top handler, and the
 * FunctionState it returns decides whether the click ends there, the handler is kept for the next
 * click, or the next handler down also runs. Start registers this instance on the GameManager UI
 * and OnDestroy clears it, so other code reaches the button through that reference.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

namespace Lambda
{
    public class UIBackButton : MonoBehaviour
    {
        /// <summary>
        /// Result of a handler: Success consumes it, Recall puts it back on the stack for the next
        /// click, and NextCall discards it and runs the next handler in the same click.
        /// </summary>
        public enum FunctionState
        {
            Success,
            Recall,
            NextCall
        }

        public delegate FunctionState backButtonFunction();

        Stack<backButtonFunction> m_stackBackButtonFunctions;
        [SerializeField]
        MyPageMapMain m_main = null;
        //ButtonText部分のセッター/ゲッター
        public TextMeshProUGUI buttonText
        {
            get { return _buttonText; }
            set { _buttonText = value; }
        }
        //Button部分のセッター/ゲッター
        public CustomButton button
        {
            get { return _button; }
            set { _button = value; }
        }
        //ButtonTextはInspectorから設定するよう変更
        [SerializeField]
        private TextMeshProUGUI _buttonText;

        [SerializeField]
        private CustomButton _button;

        void Start()
        {
            // 自分自身へ代入
            GameManager.getInstance.UI.uiBackButton = this;
            // 特殊なリスト
            m_stackBackButtonFunctions = new Stack<backButtonFunction>();
            // 非表示
            gameObject.SetActive(false);
            // 画面に直接置いてあるバックボタンを定義して、初期化する
            button.onClick.AddListener(onClickBackButton);
        }

        /// <summary>
        /// 戻るボタンが押された時の関数を登録する関数
        /// </summary>
        /// <param name="function">戻るボタンが押された時の関数</param>
        public void setBackButtonFunction(backButtonFunction function)
        {
            m_stackBackButtonFunctions.Push(function);
            gameObject.SetActive(true);
        }

        /// <summary>
        /// 戻るボタンが押された時の関数
        /// </summary>
        private void onClickBackButton()
        {
            // With nothing stacked, the click goes straight home; the button is hidden here and
            // again inside the close callback.
            if (m_stackBackButtonFunctions.Count == 0)
            {
                backMyPage();
                gameObject.SetActive(false);
                return;
            }

            // Example: with handler A below B, a click pops B; if B returns NextCall, the
            // recursive call pops A, and if A returns Recall, A is pushed back and the button
            // stays visible.
            backButtonFunction func = m_stackBackButtonFunctions.Pop();
            switch (func())
            {
                case FunctionState.NextCall:
                    onClickBackButton();
                    break;

                case FunctionState.Recall:
                    m_stackBackButtonFunctions.Push(func);
                    break;

                case FunctionState.Success:
                    break;
            }

            if (m_stackBackButtonFunctions.Count == 0)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// マイページに戻る
        /// </summary>
        public void backMyPage()
        {
            m_main = GameManager.getInstance.UI.myPageMapMain;
            // Closes only when a UI is shown and not mid-animation; otherwise the click does
            // nothing and the stack is left as it is.
            if (m_main.UIBase != null && m_main.UIBase.inAction == false)
            {
                m_main.UIBase.closeUI(() =>
                {
                    m_main.m_LoginBonus.CheckGetBonus(null);
                    GameManager.getInstance.UI.uiBackButton.gameObject.SetActive(false);
                    UIPageTitleUtility.setPage("拠点", string.Empty);
                    clearBackButtonFunctions();
                    gameObject.SetActive(false);
                });
            }
        }

        /// <summary>
        /// 戻るボタンが押された時の関数をもったリストをクリアする関数
        /// </summary>
        public void clearBackButtonFunctions()
        {
            m_stackBackButtonFunctions.Clear();
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            // 自分自身の削除
            GameManager.getInstance.UI.uiBackButton = null;
        }
    }
}
