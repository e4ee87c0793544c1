/*
 * Shows one character entry as a card image with character details, an enlarged view and a switch
 * between the normal and awakened card. createPopup builds the popup from its prefab and calls
 * initialize, which stores the entry, starts both image loads, wires the four buttons and then
 * calls setInfo. The handlers share two flags: m_isRevolution picks which card is shown and which
 * late load may redraw, and m_isPurgeEnlargeMaterial tracks a two-step touch on the enlarged card.
 * setImage writes a sprite and material into the small and enlarged images together.
 */
using UnityEngine;
using UnityEngine.UI;
using Lambda.UGUILibrary;
using TMPro;

namespace Lambda 
{
    public class DictionaryInfoPopup : BGManagedPopup
    {
        private const string Prefab_path = "Prefabs/UI/Menu/DictionaryInfoPopup";

        [Header("[Set Obj]")]
        [SerializeField]
        private Image _charaCardImage;

        [SerializeField]
        private UIHeroInfomationsViewer _dictionaryCharacterInfomations;

        [Header("拡大")]
        [SerializeField]
        private GameObject _enlargementObj;

        [SerializeField]
        private Image _enlargementImage;

        [SerializeField]
        private TextMeshProUGUI _revolutionText;

        [Header("Btn Obj")]
        [SerializeField]
        private CustomButton _enlargementBtn;

        [SerializeField]
        private CustomButton _revolutionBtn;

        [SerializeField]
        private CustomButton _closeBtn;

        [SerializeField]
        private CustomButton _cardTouch;

        /// <summary>
        /// True while the awakened card is shown. Only the revolution button flips it; the load
        /// callbacks and the enlarge handler read it to pick the sprite and material.
        /// </summary>
        private bool m_isRevolution;

        /// <summary>
        /// Set by the first touch on the enlarged card, when its material is cleared. The next
        /// press of the enlarge button restores the material for the current state and resets it.
        /// </summary>
        private bool m_isPurgeEnlargeMaterial;

        private DictionaryCharacterInfo m_selectedData;

        private Sprite m_cardSprite;

        private Material m_cardMaterial;

        private Sprite m_awakenCardSprite;

        private Material m_awakenCardMaterial;

        public static DictionaryInfoPopup createPopup(Transform parent, DictionaryCharacterInfo selectedData)
        {
            var popup = CreatePopup<DictionaryInfoPopup>(Prefab_path, parent);
            popup.initialize(selectedData);
            return popup;
        }

        public Image charaCardImage
        {
            get { return this._charaCardImage; }
            set { this._charaCardImage = value; }
        }

        public UIHeroInfomationsViewer dictionaryCaracterInfomations
        {
            get { return this._dictionaryCharacterInfomations; }
        }

        public GameObject enlargementObj
        {
            get { return this._enlargementObj; }
            set { this._enlargementObj = value; }
        }

        public Image enlargementImage
        {
            get { return this._enlargementImage; }
            set { this._enlargementImage = value; }
        }

        public TextMeshProUGUI revolutionText
        {
            get { return this._revolutionText; }
            set { this._revolutionText = value; }
        }

        public CustomButton enlargementBtn
        {
            get { return this._enlargementBtn; }
            set { this._enlargementBtn = value; }
        }

        public CustomButton revolutionBtn
        {
            get { return this._revolutionBtn; }
            set { this._revolutionBtn = value; }
        }

        public CustomButton closeBtn
        {
            get { return this._closeBtn; }
            set { this._closeBtn = value; }
        }

        public CustomButton cardTouch
        {
            get { return this._cardTouch; }
            set { this._cardTouch = value; }
        }

        /// <summary>
        /// Listeners are added without removing earlier ones, so a second call on the same popup
        /// makes each button run its handler twice.
        /// </summary>
        public void initialize(DictionaryCharacterInfo selectedData)
        {
            this.m_selectedData = selectedData;

            // Loading starts before setInfo runs. If the normal card was not ready when loadImages
            // returned, setInfo draws nulls and the load callback draws the card later.
            loadImages();

            //拡大
            enlargementBtn.onClick.AddListener(() =>
            {
                //マテリアルがnullだったんで
                if(m_isPurgeEnlargeMaterial)
                {
                    // Example sequence: enlarge opens the view. A first card touch clears the
                    // material and sets the flag. A second touch closes the view with the flag
                    // still set. The next enlarge restores the awakened or normal material and
                    // clears the flag.
                    if (m_isRevolution == true)
                    {
                        //覚醒
                        this.enlargementImage.material = m_awakenCardMaterial;
                    }
                    else
                    {
                        //未覚醒
                        this.enlargementImage.material = m_cardMaterial;
                    }
                    m_isPurgeEnlargeMaterial = false;
                }
                
                // Passes true to the header, back button and footer calls before opening the
                // enlarged view; the card-touch close path passes false to the same three.
                GameManager.getInstance.UI.invisible_CommonHeader(true);
                GameManager.getInstance.UI.invisible_backButton(true);
                GameManager.getInstance.UI.invisible_mypageFooter(true);
                this.enlargementObj.SetActive(true);
            });
   
            //覚醒前・覚醒後
            this.revolutionBtn.onClick.AddListener(() =>
            {
                // The flag is toggled first, then the cached sprite and material for the new state
                // are drawn. If that image has not loaded yet, nulls are drawn until its load
                // callback runs.
                this.m_isRevolution = !this.m_isRevolution;

                if(this.m_isRevolution == true)
                {
                    //覚醒
                    this.revolutionText.text = "覚醒前";
                    this.setImage(m_awakenCardSprite, m_awakenCardMaterial);
                }
                else
                {
                    //未覚醒
                    this.revolutionText.text = "覚醒後";
                    this.setImage(m_cardSprite, m_cardMaterial);
                }
            });

            this.cardTouch.onClick.AddListener(() => 
            {
                // The first touch only strips the enlarged image's material and leaves the view
                // open. Only a touch made with the flag already set closes the view.
                if (this.m_isPurgeEnlargeMaterial == false)
                {
                    this.enlargementImage.material = null;
                    this.m_isPurgeEnlargeMaterial = true;
                }
                else
                {
                    GameManager.getInstance.UI.invisible_CommonHeader(false);
                    GameManager.getInstance.UI.invisible_backButton(false);
                    GameManager.getInstance.UI.invisible_mypageFooter(false);

                    this.enlargementObj.SetActive(false);
                }
                
               
            }); 
            
            // Only entries in the AWAKEN state get a usable switch button.
            this.revolutionBtn.interactable = this.m_selectedData.charaState == UIMenuCharaDictionaryController.CHARASTATE.AWAKEN;

            this.closeBtn.onClick.AddListener(() =>
            {
                this.OnClose();
            });

            this.setInfo(m_cardSprite, m_cardMaterial);
        }

        /// <summary>
        /// Requests the normal and awakened card by the same characterID under two image
        /// categories. A container returned at once is cached immediately. Otherwise the callback
        /// fetches it with getImage when loading ends and caches it. It redraws only when the shown
        /// state matches that image, so a late awakened load never replaces a normal card on
        /// screen.
        /// </summary>
        public void loadImages()
        {
            var cardResourcePath = this.m_selectedData.characterID;
            var awakenCardResourcePath = this.m_selectedData.characterID;

            var cardImage = UIResourceStorage.getInstance().getImageWithLoad(
                cardResourcePath,
                UIResourceStorage.ImageResourceCategory.CharaCard,
                () =>
                {
                    // Unity's overloaded null check is false once the popup is destroyed, so a
                    // load that finishes after closing touches nothing.
                    if (this != null)
                    {
                        var imageContainer = UIResourceStorage.getInstance().getImage(this.m_selectedData.characterID,
                            UIResourceStorage.ImageResourceCategory.CharaCard);
                    
                        if (imageContainer != null)
                        {
                            m_cardSprite = imageContainer.sprite;
                            m_cardMaterial = imageContainer.material;
                            
                            if (this.m_isRevolution == false)
                            {
                                this.setImage(this.m_cardSprite, m_cardMaterial);
                            }
                        }
                    }
                }
            );
            
            var awakenCardImage = UIResourceStorage.getInstance().getImageWithLoad(
                awakenCardResourcePath,
                UIResourceStorage.ImageResourceCategory.AwakenCharaCard,
                () =>
                {
                    if (this != null)
                    {
                        var imageContainer = UIResourceStorage.getInstance().getImage(this.m_selectedData.characterID,
                            UIResourceStorage.ImageResourceCategory.AwakenCharaCard);
                    
                        if (imageContainer != null)
                        {
                            this.m_awakenCardSprite = imageContainer.sprite;
                            this.m_awakenCardMaterial = imageContainer.material;
                            
                            if (this.m_isRevolution == true)
                            {
                                this.setImage(this.m_awakenCardSprite, m_awakenCardMaterial);
                            }
                        }
                    }
                }
            );

            if (cardImage != null)
            {
                this.m_cardSprite = cardImage.sprite;
                this.m_cardMaterial = cardImage.material;
            }

            if (awakenCardImage != null)
            {
                this.m_awakenCardSprite = awakenCardImage.sprite;
                this.m_awakenCardMaterial = awakenCardImage.material;
            }
        }

        /// <summary>
        /// Draws the given card, fills the character details from the entry and leaves the enlarged
        /// view closed. initialize passes the normal card because m_isRevolution starts false.
        /// </summary>
        public void setInfo(Sprite sprite,Material material)
        {
            this.setImage(sprite, material);
            this.dictionaryCaracterInfomations.setCharacterInfo(this.m_selectedData.character);

            this.enlargementObj.SetActive(false);
        }

        private void setImage(Sprite sprite, Material material)
        {
            this.charaCardImage.sprite = sprite;
            this.charaCardImage.material = material;
            this.charaCardImage.enabled = true;
           
            this.enlargementImage.sprite = sprite;
            this.enlargementImage.material = material;
            this.enlargementImage.enabled = true;
            
            // Becomes interactable whenever setImage runs, even when null was passed in.
            this.enlargementBtn.interactable = true;
        }
    }
}
