/*
 * Drives one character portrait on a UI canvas from scenario commands: RunCommand maps each
 * command name to a CommandMethodObject holding a Run method and, for timed actions, an Update
 * poll and an Exit cancel. The portrait is a main Image on this object plus a child "face" Image
 * drawn over it. SetImageColor keeps both layers in the same tint and alpha, and m_isFront chooses
 * between full colour and half grey. Load must come first: it fixes the three stage positions and
 * fills m_images asynchronously, and the face and body lookups search that array. Fades and
 * blinking run as LeanTween value tweens whose callbacks clear the m_isFade or m_isBlink flags
 * that the Update methods poll.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    /// <summary>
    /// 立ち絵制御
    /// - キャラクターのスプライトの表示・非表示（フェード）、移動を行うコマンド
    /// - 移動は右、左、中央
    /// - 向きの反転
    /// - 明るさの変更
    /// </summary>
    public class ActorListener : CommandListener
    {
        /// <summary>
        /// Front colours draw the portrait unchanged and back colours halve each RGB channel to
        /// grey it out; the _0 variants have zero alpha, though SetImageColor always overrides
        /// alpha itself.
        /// </summary>
        private readonly Color frontColor = new Color(1f, 1f, 1f, 1f);
        private readonly Color frontColor_0 = new Color(1f, 1f, 1f, 0);
        private readonly Color backColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        private readonly Color backColor_0 = new Color(0.5f, 0.5f, 0.5f, 0);

        /// <summary>
        /// Default stage positions with the sides 135 units from centre; LoadRun replaces all three
        /// relative to the image's position at load time.
        /// </summary>
        private Vector3 centerPos = new Vector3(0f, 0f, 0);
        private Vector3 rightPos = new Vector3(135f, 0f, 0);
        private Vector3 leftPos = new Vector3(-135f, 0f, 0);

        // 立ち絵
        public Image m_mainImage = null;
        /// <summary>
        /// Child object holding the face Image; SetRun activates or deactivates it together with
        /// m_subImage.
        /// </summary>
        public GameObject m_faceObject = null;
        // 表情変更
        public Image m_subImage = null;
        /// <summary>
        /// When false, SetImageColor leaves the face layer's colour alone, so a hidden face is not
        /// brought back by a tint or a fade.
        /// </summary>
        public bool m_enableSubImage;
        // キャラクター画像のID
        private string image_id = null;
        //画像
        public Sprite[] m_images = null;
        // 順番のindex
        public int index = 0;
        /// <summary>
        /// Group alpha is forced to 1 whenever colours are set, so visibility depends on the Image
        /// colours alone.
        /// </summary>
        public CanvasGroup m_cg = null;
        // フェード表示機能
        public bool m_isFade = false;
        // シェイク機能
        public bool m_isShake = false;
        // 点滅機能
        public bool m_isBlink = false;
        // 前面表示
        bool m_isFront = true;

        /// <summary>
        /// Duration in seconds of the ShowFade and HideFade tweens.
        /// </summary>
        private float fadeTime= 1f/3f;

        // LeanTweenのディスクリプタ
        private LTDescr m_ltdFade = null;
        /// <summary>
        /// Handle to the running blink tween, kept so BlinkExit can cancel it by uniqueId; null
        /// when no blink is running.
        /// </summary>
        private LTDescr m_ltdBlink = null;
        // シェイクの制御
        private ObjectShake m_shake = null;

        /// <summary>
        /// Handle returned by the resource load in LoadCharactorImages.
        /// </summary>
        private ResourceOperation m_ro = null;        

        // 表情idの扱いが特別なキャラクターの画像id
        private const string KANZABURO = "90000004";
        
        /// <summary>
        /// Unknown command names add nothing but still reach the base call. Run methods that return
        /// true finish at once; those that return false are paired with an Update that returns true
        /// once the load, fade, shake or blink has ended, and most also have an Exit that cancels
        /// it and sets the final state.
        /// </summary>
        public override void RunCommand(ScenarioCommand command)
        {
            switch (command.m_command)
            {
                case "Load":
                    m_runningCommands.Insert(0, new CommandMethodObject(LoadRun, command, LoadUpdate, null));
                    break;
                case "Set":
                // Set and Face are the same operation: both change the face sprite through SetRun.
                case "Face":
                    m_runningCommands.Insert(0, new CommandMethodObject(SetRun, command));
                    break;
                case "Show":
                    m_runningCommands.Insert(0, new CommandMethodObject(ShowRun, command));
                    break;
                case "ShowFade":
                    m_runningCommands.Insert(0, new CommandMethodObject(ShowFadeRun, command, ShowFadeUpdate, ShowFadeExit));
                    break;
                case "Hide":
                    m_runningCommands.Insert(0, new CommandMethodObject(HideRun, command));
                    break;
                case "HideFade":
                    m_runningCommands.Insert(0, new CommandMethodObject(HideFadeRun, command, HideFadeUpdate, HideFadeExit));
                    break;
                case "Front":
                    m_runningCommands.Insert(0, new CommandMethodObject(FrontRun, command));
                    break;
                case "Back":
                    m_runningCommands.Insert(0, new CommandMethodObject(BackRun, command));
                    break;
                case "Center":
                    m_runningCommands.Insert(0, new CommandMethodObject(CenterRun, command));
                    break;
                case "Right":
                    m_runningCommands.Insert(0, new CommandMethodObject(RightRun, command));
                    break;
                case "Left":
                    m_runningCommands.Insert(0, new CommandMethodObject(LeftRun, command));
                    break;
                case "Shake":
                    m_runningCommands.Insert(0, new CommandMethodObject(ShakeRun, command, ShakeUpdate, ShakeExit));
                    break;
                case "Blink":
                    m_runningCommands.Insert(0, new CommandMethodObject(BlinkRun, command, BlinkUpdate, BlinkExit));
                    break;
                case "Flip":
                    m_runningCommands.Insert(0, new CommandMethodObject(FlipRun, command));
                    break;
                case "NoFlip":
                    m_runningCommands.Insert(0, new CommandMethodObject(NoFlipRun, command));
                    break;
            }
            base.RunCommand(command);
        }
        // 初期設定。Imageコンポーネントを読み込む
        // objects of Image,face
        public void InitSetting()
        {
            // The face child is looked up by name; if no child is called face, Find returns null
            // and the GetComponent and gameObject accesses throw.
            m_mainImage = this.GetComponent<Image>();
            m_subImage = this.transform.Find("face").GetComponent<Image>();
            m_faceObject = this.transform.Find("face").gameObject;
            m_cg = GetComponent<CanvasGroup>();
            m_isFront = true;
            // 色の初期化
            m_mainImage.color = frontColor_0;
            m_subImage.color = frontColor_0;
            m_enableSubImage = false;
            m_cg.alpha = 1;
        }
        // 全てのオブジェクトのカラーをセットする
        // set color of main and sub sprite
        public void SetImageColor(float alpha = 1f)
        {
            // Tint comes from the front/back state and alpha from the argument; for example
            // SetImageColor(0.5f) while in back gives (0.5, 0.5, 0.5, 0.5).
            Color mainC = m_isFront ? frontColor : backColor;
            mainC.a = alpha;
            m_mainImage.color = mainC;

            // Sub Image
            if(m_enableSubImage)
            {
                // The face takes the body's colour so that fades and greying affect both layers
                // together.
                m_subImage.color = mainC;
            }
            m_cg.alpha = 1;
        }
        // キャラクター読み込みコマンド
        // create an actor
        public bool LoadRun(ScenarioCommand command)
        {
            Vector2 pos = m_mainImage.rectTransform.anchoredPosition;
            // The three stage positions become offsets from the anchored position the image has
            // when Load runs. For example, a load-time x of 40 gives centre 40, right 175 and left
            // -95. Each Load recomputes them from the position at that time.
            centerPos = new Vector3(pos.x, pos.y, 0);

            rightPos = new Vector3(135f + pos.x, pos.y, 0);

            leftPos = new Vector3(-135f + pos.x, pos.y, 0);

            // The sprite load finishes asynchronously; LoadUpdate keeps the command waiting until
            // the load callback clears m_isRunning.
            LoadCharactorImages(command.m_parameter);
            index = command.index;
            return false;
        }

        // キャラクター読み込み待ち
        // waiting for loading an actor
        public bool LoadUpdate(ScenarioCommand command)
        {
            // m_isRunning is set when a load starts and cleared by its callback; if the id did not
            // parse, LoadCharactorImages leaves it unchanged.
            return !m_isRunning;
        }

        // キャラクターのImageを変更する。
        // it changes the image ( face's image)
        public bool SetRun(ScenarioCommand command)
        {
            // The parameter is normalised first, so an expression name or Body becomes a numeric
            // sprite name.
            string face = checkFace(command.m_parameter);
            // 表情を表示しない場合
            if (face.Equals("0"))
            {
                // Face id 0 hides the face layer: transparent colour, Image disabled, object
                // inactive, and m_enableSubImage false so later SetImageColor calls keep it
                // hidden.
                m_subImage.color = m_isFront ? frontColor_0 : backColor_0;
                m_subImage.enabled = false;
                m_enableSubImage = false;
                m_faceObject.SetActive(false);
                return true;
            }
            Sprite faceSprite = GetCharacterSprite(face);

            // When no sprite matches, the face is only marked disabled; its Image and object stay
            // as they were.
            if (faceSprite == null)
            {
                m_enableSubImage = false;
                return true;
            }
            m_subImage.sprite = faceSprite;
            // 透明から画像を表示。
            m_subImage.color = (new Color(m_subImage.color.r, m_subImage.color.g, m_subImage.color.b, 1f));
            m_enableSubImage = true;
            m_faceObject.SetActive(true);
            m_subImage.enabled = true;
            // Resizes the face Image to the new sprite's pixel size.
            m_subImage.SetNativeSize();
            return true;
        }
        // shows main sprite immediately
        public bool ShowRun(ScenarioCommand command)
        {
            SetImageColor();
            return true;
        }
        // フェードインで画像表示
        // show main sprite gradually
        public bool ShowFadeRun(ScenarioCommand command)
        {
            // Drops to alpha 0 before the tween so the fade always starts from invisible.
            SetImageColor(0);
            // Tweens a value from 0 to 1 over fadeTime and applies it as alpha on each update; the
            // completion callback sets full alpha and clears m_isFade, which releases
            // ShowFadeUpdate.
            m_ltdFade = LeanTween.value(0, 1, fadeTime)
                .setOnUpdate((float f) =>
                {
                    SetImageColor(f);
                    return;
                }
                ).setOnComplete(() =>
                {
                    SetImageColor();
                    m_isFade = false;
                    m_ltdFade = null;
                    return;
                });
            m_isFade = true;
            return false;
        }

        // フェードインを待つ
        // waiting for finish of showing
        public bool ShowFadeUpdate(ScenarioCommand command)
        {
            return !m_isFade;
        }
        // フェードインをキャンセル
        // it cancels the above function.
        public void ShowFadeExit(ScenarioCommand command)
        {
            // Cancels the tween if it is still running; either way the portrait ends fully shown,
            // the same state a finished fade leaves.
            if (m_ltdFade != null)
            {
                LeanTween.cancel(m_ltdFade.uniqueId);
            }
            SetImageColor();
            m_isFade = false;
        }
        // キャラクター非表示。
       // hide main sprite immediately
        public bool HideRun(ScenarioCommand command)
        {
            SetImageColor(0);
            return true;
        }
        // キャラクターをフェードアウト。
        // hide main sprite gradually
        public bool HideFadeRun(ScenarioCommand command)
        {
            // Mirror of ShowFadeRun: starts at full alpha and tweens down to 0.
            SetImageColor();
            m_ltdFade = LeanTween.value(1, 0, fadeTime)
                .setOnUpdate((float f) =>
                {
                    SetImageColor(f);
                    return;
                }
                ).setOnComplete(() =>
                {
                    m_ltdFade = null;
                    SetImageColor(0);
                    m_isFade = false;
                    return;
                });
            m_isFade = true;
            return false;
        }
        //　フェードアウトを待つ
       //  wait for finish of hiding
        public bool HideFadeUpdate(ScenarioCommand command)
        {
            return !m_isFade;
        }
        // フェードアウトをキャンセルする。
        // it cancels the above function.

        public void HideFadeExit(ScenarioCommand command)
        {
            if (m_ltdFade != null)
            {
                LeanTween.cancel(m_ltdFade.uniqueId);
            }
            // Cutting the fade short leaves the portrait fully transparent, as a finished fade-out
            // would.
            SetImageColor(0);
            m_isFade = false;
        }
        // 前面に移動し、元の色で表示。
        // to forward sprite with color of original
        public bool FrontRun(ScenarioCommand command)
        {
            m_isFront = true;
            SetImageColor();
            // As the last sibling the portrait draws over the others under the same parent;
            // BackRun's first sibling draws it beneath them.
            this.transform.SetAsLastSibling();
            return true;
        }
        // 背面に移動し、グレーで表示。
        // to backward sprite with gray
        public bool BackRun(ScenarioCommand command)
        {
            m_isFront = false;
            SetImageColor();
            this.transform.SetAsFirstSibling();
            return true;
        }

        // 真ん中に移動。
        // to move to center
        public bool CenterRun(ScenarioCommand command)
        {
            // Moves instantly to the position computed by the last Load; the z of the Vector3 is
            // dropped because anchoredPosition is a Vector2.
            m_mainImage.rectTransform.anchoredPosition = (centerPos);
            return true;
        }

        // 右に移動。
        // to move to right
        public bool RightRun(ScenarioCommand command)
        {
            m_mainImage.rectTransform.anchoredPosition = (rightPos);
            return true;
        }

        // 左に移動。
        // to move left
        public bool LeftRun(ScenarioCommand command)
        {
            m_mainImage.rectTransform.anchoredPosition = (leftPos);
            return true;
        }
        // キャラクターシェイク開始。
        // to shake the sprite
        public bool ShakeRun(ScenarioCommand command)
        {
            m_isShake = true;
            // Adds a new ObjectShake component for each Shake; its completion callback clears
            // m_isShake and destroys the component.
            m_shake = gameObject.AddComponent<ObjectShake>();
            m_shake.Shake(()=>
            {
                m_isShake = false;
                GameObject.Destroy(m_shake);
                m_shake = null;
            });
            return false;
        }
        // シェイクを待つ。
        // to wait for finish of shaking
        public bool ShakeUpdate(ScenarioCommand command)
        {
            // With no shake component left, the shake counts as finished.
            if (m_shake != null)
            {
                return !m_isShake;
            }
            return true;
        }

        // シェイクをキャンセル
        // it cancels the above function
        public void ShakeExit(ScenarioCommand command)
        {
            // Stops the shake early and removes the component so the next Shake starts with a new
            // one.
            if (m_shake!=null)
            {
                m_shake.ShakeCancel();
                GameObject.Destroy(m_shake);
            }
            m_isShake = false;
            m_shake = null;
        }
        // キャラクタースプライトを点滅。
        // to make the sprite blink
        public bool BlinkRun(ScenarioCommand command)
        {
            m_isBlink = true;
            // This local fadeTime hides the field of the same name, so blinking uses a near-zero
            // duration instead of the fade duration.
            float fadeTime = 0.0000001f;
            // Tweens alpha from 1 to 0 and back with setLoopPingPong(10); when the loops end the
            // completion callback restores full alpha and clears m_isBlink, releasing BlinkUpdate.
            m_ltdBlink= LeanTween.value(1, 0, fadeTime)
                .setOnUpdate((float f) =>
                {
                    SetImageColor(f);
                    return;

                }
                ).setLoopPingPong(10).setOnComplete(() =>
                {
                    m_ltdBlink = null;
                    SetImageColor();
                    m_isBlink = false;
                    return;
                });
            return false;
        }
        // 点滅を待つ
        // wait for finish of blinking
        public bool BlinkUpdate(ScenarioCommand command)
        {
            return !m_isBlink;
        }
        // 点滅をキャンセル
        public void BlinkExit(ScenarioCommand command)
        {
            // Cancels the blink if it is running and restores full alpha in the current tint.
            if (m_ltdBlink != null)
            {
                LeanTween.cancel(m_ltdBlink.uniqueId);
                m_ltdBlink = null;
            }
            m_isBlink = false;
            SetImageColor();
        }

        // 反す。
        // to make sprite reverse
        public bool FlipRun(ScenarioCommand command)
        {
            // A negative x scale mirrors the whole object horizontally, the face child included.
            transform.localScale = new Vector3(-1, 1, 1);
            return true;
        }
        // 反した状態を戻る
        //　to make sprite naturally
        public bool NoFlipRun(ScenarioCommand command)
        {
            transform.localScale = new Vector3(1, 1, 1);
            return true;
        }

        // キャラクター画像を読み込む。
        public void LoadCharactorImages(string charId)
        {
            long longValue = 0;
            // A parameter that is not a whole number returns without starting a load, so m_images
            // stays as it was.
            if (!Int64.TryParse(charId, out longValue))
            {
                return;
            }
            m_isRunning = true;
            // The id is zero-padded to nine digits; for example "42" becomes "000000042".
            image_id = string.Format("{0:D9}", longValue);
            // The padded id also becomes this GameObject's name and the resource folder name.
            name = image_id;

            string dir_path = "character/" + name;
            // Loads the Sprites under that folder; the callback clears m_isRunning, stores every
            // loaded sprite, sets the body sprite at native size and resets the face.
            m_ro = ResourceManager.loadAll<Sprite>(dir_path, "adv_1_img", ro =>
            {
                m_isRunning = false;
                m_images = ro.allasset<Sprite>();
                m_mainImage.sprite = GetCharacterSprite("Body");
                m_mainImage.SetNativeSize();
                // SetRun is called directly on a command built from text, not through the queue,
                // and the face is then made transparent.
                ScenarioCommand c = new ScenarioCommand("Actor Set 0", 1);
                SetRun(c);
                m_subImage.color = frontColor_0;
            },true, false);
        }

        /// <summary>
        /// Maps a face parameter to a sprite name: Body gives 0, 喜 怒 哀 give 1 to 3, 照 and 困 give 4,
        /// 普 and Normal give 0, and anything else passes through unchanged, for example "7" stays
        /// "7".
        /// </summary>
        private string checkFace(string face)
        {
            if (face == "Body")
            {
                return "0";
            }
            // For image ids that start with KANZABURO, the neutral face (0, 普 or Normal) maps to 5
            // instead of 0; image_id is set only after a Load has parsed an id, so this needs a
            // prior Load.
            if (image_id.StartsWith(KANZABURO))
            {
                if (face == "0" || face == "普" || face == "Normal")
                {
                    return "5";
                }
            }
            switch (face)
            {
                case "喜":
                    return "1";
                case "怒":
                    return "2";
                case "哀":
                    return "3";
                case "照":
                case "困":
                    return "4";
                case "普":
                case "Normal":
                    return "0";
            }
            return face;
        }
        // キャルタークのスプライトをスプライトリストの中から使用するスプライトを返す
        // get a sprite from sprites for using
        public Sprite GetCharacterSprite(string spriteName)
        {
            spriteName = checkFace(spriteName);
            Sprite sprite = null;
            // Returns the first sprite whose name equals the normalised id, or null when none
            // matches; m_images must already be filled by Load, because Array.Find throws on a
            // null array.
            sprite = Array.Find<Sprite>(m_images, sr => { return (sr.name.Equals(spriteName)); });

            return sprite;
        }
    }
}
