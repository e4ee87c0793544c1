using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
    /// <summary>
    /// UIなどに使われるリソースの保管場所№１
    /// </summary>
    public class UIResourceStorage : MonoBehaviour
    {
        /// <summary>
        /// デフォルト画像(猫の画像) 不明な画像時のみ使われます
        /// </summary>
        public static string DEFAULTIMAGESTR = "UNKNOWN";

        /// <summary>
        /// 画像のカテゴリを分けるenum
        /// </summary>
        public enum ImageResourceCategory
        {
            /// <summary>
            /// Every category has a suffix in dicResourceCategoryKeys and a default key in
            /// dicDefaultKeys, and cache keys are the caller's key plus the suffix. For example,
            /// key 1001 as CharaIcon is cached as 1001_icon and falls back to unknown_icon. Only
            /// categories that are downloaded have templates in dicAssetStrings and
            /// dicSourceStrings, where {0} takes the key and {1} to {3} take optional sub keys. The
            /// five categories kept from Resources have none of these templates, and JobIconSmall
            /// and FacilityIcon also lack a dicLoadingKeys entry.
            /// </summary>
            CharaIcon,
            AwakenCharaIcon,
            CharaPortraitIcon,
            AwakenCharaPortraitIcon,
            CharaSoulIcon,
            CharaStandingPic,
            AwakenCharaStandingPic,
            CharaCutIn,
            AwakenCharaCutIn,
            CharaNamePlate,
            CharaCard,
            AwakenCharaCard,
            /// <summary>
            /// Rarity marks exist in fromCommonUI only for keys 1 to 5, and awake marks only for 0
            /// to 5. Their Dummy default is not among them and is never loaded, so any other key
            /// gets the unfilled container that getImageContainer creates.
            /// </summary>
            CharaRarityMark,
            CharaAwakeMark,
            CharaCostImage,
            /// <summary>
            /// Small job icons are cached only for the ids listed in fromCommonUI. The default 000
            /// is one of them, so an unlisted id shows the sprite stored for 000_JobIconSmall.
            /// </summary>
            JobIconSmall,
            JobIconLarge,
            /// <summary>
            /// Element icons exist only for the ids listed in fromCommonUI. Their Dummy default is
            /// not listed, so unknown ids get an unfilled container.
            /// </summary>
            JobElementIcon,
            EquipmentIcon,
            ItemIcon,
            /// <summary>
            /// Koban icons share the item templates but always use frame 1: loadImage passes
            /// material id 1, which gives material key 1_kobanIcon and the fixed frame source.
            /// </summary>
            KobanIcon,
            /// <summary>
            /// StoryPlate borrows CharaNamePlate's default and loading pictures, because getImage
            /// and getLoadingImage switch to that category. Its asset template scenario/{1}/{2}
            /// takes the story kind and the chapter id, and its source is the episode key itself.
            /// </summary>
            StoryPlate,
            StoryCutIn,
            /// <summary>
            /// Facility icons 1 and 2 come from the shops sprite set listed in fromShops. Like the
            /// other fixed categories, they are never requested from ResourceManager.
            /// </summary>
            FacilityIcon,
        }

        /// <summary>
        /// 画像種別毎の接頭辞部分
        /// </summary>
        private static Dictionary<ImageResourceCategory, string> dicResourceCategoryKeys = new Dictionary<ImageResourceCategory, string>()
        //	キャラクター通常
        {
			{ImageResourceCategory.CharaIcon, "_icon"},
			{ImageResourceCategory.AwakenCharaIcon, "_awakenIcon"},
			{ImageResourceCategory.CharaPortraitIcon, "_portraitIcon"},
			{ImageResourceCategory.AwakenCharaPortraitIcon, "_awakenPortraitIcon"},
			{ImageResourceCategory.CharaSoulIcon, "_charaSoulIcon"},
			{ImageResourceCategory.CharaStandingPic, "_charaStandingPic"},
			{ImageResourceCategory.AwakenCharaStandingPic, "_awakenCharaStandingPic"},
            {ImageResourceCategory.CharaCutIn, "_charaCutIn"},
            {ImageResourceCategory.AwakenCharaCutIn, "_awakenCharaCutIn"},
            {ImageResourceCategory.CharaNamePlate, "_charaNamePlate"},
            {ImageResourceCategory.CharaCard, "_charaCard"},
            {ImageResourceCategory.AwakenCharaCard, "_awakenCharaCard"},
            {ImageResourceCategory.CharaRarityMark, "_charaRarityMark"},
            {ImageResourceCategory.CharaAwakeMark, "_charaAwakeMark"},
            {ImageResourceCategory.CharaCostImage, "_charaCostImage"},
			{ImageResourceCategory.JobIconSmall, "_JobIconSmall"},
			{ImageResourceCategory.JobIconLarge, "_jobIconLarge"},
            {ImageResourceCategory.JobElementIcon, "_JobElementIcon"},
            {ImageResourceCategory.EquipmentIcon, "_equipIcon"},
            {ImageResourceCategory.ItemIcon, "_itemIcon"},
            {ImageResourceCategory.KobanIcon, "_kobanIcon"},
            {ImageResourceCategory.StoryPlate, "_storyPlate"},
            {ImageResourceCategory.StoryCutIn, "_storyCutIn"},
            {ImageResourceCategory.FacilityIcon, "_facilityIcon"},
		};

        /// <summary>
        /// Prefabの格納パス
        /// </summary>
        private static Dictionary<ImageResourceCategory, string> dicAssetStrings = new Dictionary<ImageResourceCategory, string>()
        //	キャラクター通常
        {
            {ImageResourceCategory.CharaIcon, "character/{0}/icon"},
            {ImageResourceCategory.AwakenCharaIcon, "character/{0}/icon"},
            {ImageResourceCategory.CharaPortraitIcon, "character/{0}/battle"},
            {ImageResourceCategory.AwakenCharaPortraitIcon, "character/{0}/battle"},
            {ImageResourceCategory.CharaSoulIcon, "character/{0}/icon"},
			{ImageResourceCategory.CharaStandingPic, "character/{0}"},
			{ImageResourceCategory.AwakenCharaStandingPic, "character/{0}"},
            {ImageResourceCategory.CharaCutIn, "character/{0}/cutin"},
            {ImageResourceCategory.AwakenCharaCutIn, "character/{0}/cutin"},
            {ImageResourceCategory.CharaNamePlate, "character/{0}"},
            {ImageResourceCategory.CharaCard, "character/{0}"},
            {ImageResourceCategory.AwakenCharaCard, "character/{0}"},
            {ImageResourceCategory.JobIconLarge, "common"},
            {ImageResourceCategory.CharaCostImage, "common"},
            {ImageResourceCategory.EquipmentIcon, "equip"},
			{ImageResourceCategory.ItemIcon, "item"},
            {ImageResourceCategory.KobanIcon, "item" },
            {ImageResourceCategory.StoryPlate, "scenario/{1}/{2}"},
            {ImageResourceCategory.StoryCutIn, "scenario/{1}/{0}"},
		};

        /// <summary>
        /// 素材のPrefabの格納パス
        /// </summary>
        private static Dictionary<ImageResourceCategory, string> dicMaterialAssetStrings = new Dictionary<ImageResourceCategory, string>()
        {
            {ImageResourceCategory.EquipmentIcon, "equip/common"},
            {ImageResourceCategory.ItemIcon, "item/common"},
            {ImageResourceCategory.KobanIcon, "item/common" },
        };

        /// <summary>
        /// Assetの格納パス
        /// </summary>
        private static Dictionary<ImageResourceCategory, string> dicSourceStrings = new Dictionary<ImageResourceCategory, string>()
        //	キャラクター通常
        {
            {ImageResourceCategory.CharaIcon, "icon_1"},
            {ImageResourceCategory.AwakenCharaIcon, "icon_2"},
            {ImageResourceCategory.CharaPortraitIcon, "battleIcon_1"},
            {ImageResourceCategory.AwakenCharaPortraitIcon, "battleIcon_2"},
            {ImageResourceCategory.CharaSoulIcon, "kon"},
            {ImageResourceCategory.CharaStandingPic, "adv_1"},
            {ImageResourceCategory.AwakenCharaStandingPic, "adv_2"},
            {ImageResourceCategory.CharaCutIn, "cutin_1_img"},
            {ImageResourceCategory.AwakenCharaCutIn, "cutin_2_img"},
            {ImageResourceCategory.CharaNamePlate, "name_img"},
            {ImageResourceCategory.CharaCard, "card_1"},
            {ImageResourceCategory.AwakenCharaCard, "card_2"},
            {ImageResourceCategory.JobIconLarge, "CardIcon{0}"},
            {ImageResourceCategory.CharaCostImage, "cost_{0}_img"},
            {ImageResourceCategory.EquipmentIcon, "equip_{0}_img"},
			{ImageResourceCategory.ItemIcon, "item_{0}_img"},
            {ImageResourceCategory.KobanIcon, "item_{0}_img" },
            //	背景停止用には{0}に番号が入るようにしておく
            {ImageResourceCategory.StoryPlate, "{0}"},
            {ImageResourceCategory.StoryCutIn, "chapter_bunner"},
		};

        /// <summary>
        /// アイテム・装備品のマテリアルのSourceString
        /// </summary>
        private static Dictionary<ImageResourceCategory, string> dicMaterialSourceStrings = new Dictionary<ImageResourceCategory, string>()
        {
            {ImageResourceCategory.ItemIcon, "ItemIconFrame{0}"},
            {ImageResourceCategory.KobanIcon, "ItemIconFrame1"},
        };

        /// <summary>
        /// デフォルト画像
        /// </summary>
        private static Dictionary<ImageResourceCategory, string> dicDefaultKeys = new Dictionary<ImageResourceCategory, string>()
        {
            {ImageResourceCategory.CharaIcon, "unknown"},
            {ImageResourceCategory.AwakenCharaIcon, "unknown"},
            {ImageResourceCategory.CharaPortraitIcon, "unknown"},
            {ImageResourceCategory.AwakenCharaPortraitIcon, "unknown"},
            {ImageResourceCategory.CharaSoulIcon, "unknown"},
            {ImageResourceCategory.CharaStandingPic, "unknown"},
            {ImageResourceCategory.AwakenCharaStandingPic, "unknown"},
            {ImageResourceCategory.CharaCutIn, "unknown"},
            {ImageResourceCategory.AwakenCharaCutIn, "unknown"},
            {ImageResourceCategory.CharaNamePlate, "unknown"},
            {ImageResourceCategory.CharaCard, "unknown" },
            {ImageResourceCategory.AwakenCharaCard, "unknown"},
            {ImageResourceCategory.CharaRarityMark, "Dummy"},
            {ImageResourceCategory.CharaAwakeMark, "Dummy"},
            {ImageResourceCategory.CharaCostImage, "dummy"},
            {ImageResourceCategory.JobIconLarge, "000"},
            {ImageResourceCategory.JobIconSmall, "000"},
            {ImageResourceCategory.JobElementIcon, "Dummy"},
            {ImageResourceCategory.EquipmentIcon, "0"},
			{ImageResourceCategory.ItemIcon, "0"},
            {ImageResourceCategory.KobanIcon, "0"},
            {ImageResourceCategory.StoryPlate, "unknown"},
            {ImageResourceCategory.StoryCutIn, "default"},
            {ImageResourceCategory.FacilityIcon, "Dummy"},
		};
        /// <summary>
        /// ローディング画像
        /// </summary>
        private static Dictionary<ImageResourceCategory, string> dicLoadingKeys = new Dictionary<ImageResourceCategory, string>()
        {
            {ImageResourceCategory.CharaIcon, "loading"},
            {ImageResourceCategory.AwakenCharaIcon, "loading"},
            {ImageResourceCategory.CharaPortraitIcon, "loading"},
            {ImageResourceCategory.AwakenCharaPortraitIcon, "loading"},
            {ImageResourceCategory.CharaSoulIcon, "loading"},
            {ImageResourceCategory.CharaStandingPic, "loading"},
            {ImageResourceCategory.AwakenCharaStandingPic, "loading"},
            {ImageResourceCategory.CharaCutIn, "loading"},
            {ImageResourceCategory.AwakenCharaCutIn, "loading"},
            {ImageResourceCategory.CharaNamePlate, "loading"},
            {ImageResourceCategory.CharaCard, "loading"},
            {ImageResourceCategory.AwakenCharaCard, "loading"},
            {ImageResourceCategory.CharaRarityMark, "loading"},
            {ImageResourceCategory.CharaAwakeMark, "loading"},
            {ImageResourceCategory.CharaCostImage, "dummy"},
            {ImageResourceCategory.JobIconLarge, "Dummy"},
            {ImageResourceCategory.JobElementIcon, "loading"},
            {ImageResourceCategory.EquipmentIcon, "loading"},
            {ImageResourceCategory.ItemIcon, "loading"},
            {ImageResourceCategory.KobanIcon, "loading"},
            {ImageResourceCategory.StoryPlate, "loading"},
            {ImageResourceCategory.StoryCutIn, "loading"},
		};

        /// <summary>
        /// 武器なし
        /// </summary>
        public const string NOT_EQUIPMENT_WEAPON = "-1";
        /// <summary>
        /// 防具なし
        /// </summary>
		public const string NOT_EQUIPMENT_PROTECTOR = "-2";
        /// <summary>
        /// 装飾品なし
        /// </summary>
        public const string NOT_EQUIPMENT_ACCESSORY = "-3";
        /// <summary>
        /// 職業名テーブル
        /// </summary>
        private Dictionary<JOBTYPE, string> _jobNameTable;
        /// <summary>
        /// Returns the dictionary built in Awake itself, not a copy, so changes a caller makes are
        /// seen by getJobName and by every other reader.
        /// </summary>
        public Dictionary<JOBTYPE, string> jobNameTable
        {
            get { return _jobNameTable; }
        }

        /// <summary>
        /// 装備品のタイプテーブル
        /// </summary>
        private Dictionary<EQUIPMENTCATEGORY, string> _equipmentNameTable;
        /// <summary>
        /// 装備種別
        /// </summary>
        public Dictionary<EQUIPMENTCATEGORY, string> equipmentNameTable
        {
            // Null until Awake has run, like every table exposed here. The table has no entry for
            // NOEQEUIPMENT.
            get { return _equipmentNameTable; }
        }

        /// <summary>
        /// 装備品リストのソートタイプテーブル
        /// </summary>
        private Dictionary<SORTTYPE, string> _sortTypeTable;
        /// <summary>
        /// The general sort labels, including LEVEL and NONE. getSortType reads only this table.
        /// </summary>
        public Dictionary<SORTTYPE, string> sortTypeTable
        {
            get { return _sortTypeTable;}
        }

        private Dictionary<SORTTYPE, string> _itemSortTypeTable;
        /// <summary>
        /// Item and equipment lists offer no LEVEL or NONE order, so these two tables hold only
        /// NUM, GET and RARITY.
        /// </summary>
        public Dictionary<SORTTYPE, string> itemSortTypeTable
        {
            get { return _itemSortTypeTable; }
        }

        private Dictionary<SORTTYPE, string> _equipmentSortTypeTable;
        public Dictionary<SORTTYPE, string> equipmentSortTypeTable
        {
            get { return _equipmentSortTypeTable; }
        }

        /// <summary>
        /// Looks only in the general table. Any sort type it lacks gets the placeholder label
        /// instead of raising KeyNotFoundException; the item and equipment tables are not
        /// consulted.
        /// </summary>
        public string getSortType(SORTTYPE sortType)
        {
            if(_sortTypeTable.ContainsKey(sortType))
            {
                return _sortTypeTable[sortType];
            }
            return "ダミー順";
        }

        /// <summary>
        /// Any JOBTYPE not listed in the table built in Awake is labelled 無職 instead of throwing.
        /// </summary>
        public string getJobName(JOBTYPE jobType)
        {
            if(_jobNameTable.ContainsKey(jobType))
            {
                return _jobNameTable[jobType];
            }
            return "無職";
        }

        /// <summary>
        /// Assigned by Awake of the most recently added component. Every cache in this class lives
        /// on that one object.
        /// </summary>
        private static UIResourceStorage _instance;
        public static UIResourceStorage instance
        {
            get
            {
                // The first access creates the host object; the new component assigns _instance
                // in Awake, which runs as it is added.
                if (_instance == null)
                {
                    // When a GameObject named UIResourceStorage already exists, Initialize creates
                    // nothing, and _instance keeps whatever value an earlier Awake gave it.
                    Initialize();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Method form of the instance property, with the same lazy creation.
        /// </summary>
        public static UIResourceStorage getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Returns true only when it created the host. The GameObject's name is also the marker
        /// that GameObject.Find searches for, so both uses of the name must stay identical or a
        /// second host is created.
        /// </summary>
        public static bool Initialize()
        {
            if (GameObject.Find("UIResourceStorage") == null)
            {
                // Passing the component type to the GameObject constructor adds it at once, which
                // runs Awake and fills _instance and the tables before this method returns.
                GameObject obj = new GameObject("UIResourceStorage", typeof(UIResourceStorage));
                // DontDestroyOnLoad keeps the host, and with it every cached sprite, material and
                // pending load, across scene loads.
                DontDestroyOnLoad(obj);
            }
            else
            {
                // A host is already there; callers see that from the false result.
                return false;
            }
            return true;
        }

        /// <summary>
        /// SerializeField lets Unity store this private field on a scene or prefab instance. A host
        /// made by Initialize starts with it unset.
        /// </summary>
        [SerializeField]
        private Sprite _dummySprite;

        private Dictionary<string, Shader> _dicShader;
        /// <summary>
        /// The picture cache. Keys are the caller key plus the category suffix (and, for empty
        /// equipment slots, the slot name), and values are the containers that getImageContainer
        /// copies from.
        /// </summary>
        private Dictionary<string, ImageContainer> _imageTable;
        /// <summary>
        /// Downloads still running, keyed like _imageTable. An entry exists from the first request
        /// until its download finishes, and its event collects the callbacks of every request made
        /// meanwhile.
        /// </summary>
        private Dictionary< string, UnityEvent> _dicImageLoad;
        /// <summary>
        /// Sprites downloaded on their own, keyed by the picture's cache key, for the loaders that
        /// join a sprite with a separately loaded frame material.
        /// </summary>
        private Dictionary<string, Sprite> _spriteTable;
        private Dictionary<string, UnityEvent> _dicSpriteLoad;
        /// <summary>
        /// Frame materials keyed by material id plus suffix, shared by every picture that uses the
        /// same frame.
        /// </summary>
        private Dictionary<string, Material> _materialTable;
        private Dictionary<string, UnityEvent> _dicMaterialLoad;
        /// <summary>
        /// 装備品枠色判定文字
        /// </summary>
        private Dictionary<EQUIPMENTCATEGORY, string> dicEquipMaterialSourceStrings = new Dictionary<EQUIPMENTCATEGORY, string>()
        {
        	{EQUIPMENTCATEGORY.ACCESSORY, "EquipAccessoryIconFrame{0}"},
			{EQUIPMENTCATEGORY.PROTECTOR, "EquipProtectorIconFrame{0}"},
			{EQUIPMENTCATEGORY.WEAPON, "EquipWeaponIconFrame{0}"},
			{EQUIPMENTCATEGORY.NOEQEUIPMENT, "EquipUnknownIconFrame"},
        };

        /// <summary>
        /// commonUiからあらかじめ抽出しておくもの
        /// </summary>
        private Dictionary<string, string> fromCommonUI = new Dictionary<string, string>()
		{
			{string.Concat(dicDefaultKeys[ImageResourceCategory.JobIconSmall] , dicResourceCategoryKeys[ImageResourceCategory.JobIconSmall]), "CardIconMini000"},
			{string.Concat("100" , dicResourceCategoryKeys[ImageResourceCategory.JobIconSmall]), "CardIconMini100"},
			{string.Concat("200" , dicResourceCategoryKeys[ImageResourceCategory.JobIconSmall]), "CardIconMini200"},
			{string.Concat("300" , dicResourceCategoryKeys[ImageResourceCategory.JobIconSmall]), "CardIconMini300"},
			{string.Concat("400" , dicResourceCategoryKeys[ImageResourceCategory.JobIconSmall]), "CardIconMini400"},
			{string.Concat("500" , dicResourceCategoryKeys[ImageResourceCategory.JobIconSmall]), "CardIconMini500"},
			{string.Concat("600" , dicResourceCategoryKeys[ImageResourceCategory.JobIconSmall]), "CardIconMini600"},
			{string.Concat("700" , dicResourceCategoryKeys[ImageResourceCategory.JobIconSmall]), "CardIconMini700"},
			{string.Concat("800" , dicResourceCategoryKeys[ImageResourceCategory.JobIconSmall]), "CardIconMini800"},
			{string.Concat("900" , dicResourceCategoryKeys[ImageResourceCategory.JobIconSmall]), "CardIconMini900"},
			{string.Concat("1000" , dicResourceCategoryKeys[ImageResourceCategory.JobIconSmall]), "CardIconMini1000"},
			{string.Concat("1100" , dicResourceCategoryKeys[ImageResourceCategory.JobIconSmall]), "CardIconMini1100"},
            {string.Concat("999900" , dicResourceCategoryKeys[ImageResourceCategory.JobIconSmall]), "CardIconMini999900"},
            {string.Concat("999901" , dicResourceCategoryKeys[ImageResourceCategory.JobIconSmall]), "CardIconMini999901"},

            {string.Concat("1" , dicResourceCategoryKeys[ImageResourceCategory.CharaRarityMark]), "rareStar_1"},
            {string.Concat("2" , dicResourceCategoryKeys[ImageResourceCategory.CharaRarityMark]), "rareStar_2"},
            {string.Concat("3" , dicResourceCategoryKeys[ImageResourceCategory.CharaRarityMark]), "rareStar_3"},
            {string.Concat("4" , dicResourceCategoryKeys[ImageResourceCategory.CharaRarityMark]), "rareStar_4"},
            {string.Concat("5" , dicResourceCategoryKeys[ImageResourceCategory.CharaRarityMark]), "rareStar_5"},

            {string.Concat("0" , dicResourceCategoryKeys[ImageResourceCategory.CharaAwakeMark]), "kakusei0"},
            {string.Concat("1" , dicResourceCategoryKeys[ImageResourceCategory.CharaAwakeMark]), "kakusei1"},
            {string.Concat("2" , dicResourceCategoryKeys[ImageResourceCategory.CharaAwakeMark]), "kakusei2"},
            {string.Concat("3" , dicResourceCategoryKeys[ImageResourceCategory.CharaAwakeMark]), "kakusei3"},
            {string.Concat("4" , dicResourceCategoryKeys[ImageResourceCategory.CharaAwakeMark]), "kakusei4"},
            {string.Concat("5" , dicResourceCategoryKeys[ImageResourceCategory.CharaAwakeMark]), "kakusei5"},
            
            {string.Concat("101" , dicResourceCategoryKeys[ImageResourceCategory.JobElementIcon]), "PropertyIcon101"},
            {string.Concat("102" , dicResourceCategoryKeys[ImageResourceCategory.JobElementIcon]), "PropertyIcon102"},
            {string.Concat("103" , dicResourceCategoryKeys[ImageResourceCategory.JobElementIcon]), "PropertyIcon103"},
            {string.Concat("201" , dicResourceCategoryKeys[ImageResourceCategory.JobElementIcon]), "PropertyIcon201"},
            {string.Concat("202" , dicResourceCategoryKeys[ImageResourceCategory.JobElementIcon]), "PropertyIcon202"},
            {string.Concat("203" , dicResourceCategoryKeys[ImageResourceCategory.JobElementIcon]), "PropertyIcon203"},
            {string.Concat("204" , dicResourceCategoryKeys[ImageResourceCategory.JobElementIcon]), "PropertyIcon204"},
            {string.Concat("205" , dicResourceCategoryKeys[ImageResourceCategory.JobElementIcon]), "PropertyIcon205"},
            {string.Concat("206" , dicResourceCategoryKeys[ImageResourceCategory.JobElementIcon]), "PropertyIcon206"},
            {string.Concat("301" , dicResourceCategoryKeys[ImageResourceCategory.JobElementIcon]), "PropertyIcon301"},
            {string.Concat("302" , dicResourceCategoryKeys[ImageResourceCategory.JobElementIcon]), "PropertyIcon302"},
		};

        /// <summary>
        /// shopsからあらかじめ抽出しておく
        /// </summary>
        private Dictionary<string, string> fromShops = new Dictionary<string, string>()
        {
			{string.Concat("1" , dicResourceCategoryKeys[ImageResourceCategory.FacilityIcon]), "iconIchiba"},
			{string.Concat("2" , dicResourceCategoryKeys[ImageResourceCategory.FacilityIcon]), "iconHatake"},
        };

        void Awake()
        {
            // All tables are made in Awake, as the component is added, so they are there for the
            // first load or lookup.
            _instance = this;
            _dicShader = new Dictionary<string, Shader>();
            // _imageTable and _dicImageLoad must exist before the first load or lookup, because
            // every loader checks both of them first.
            _imageTable = new Dictionary<string, ImageContainer>();
            _dicImageLoad = new Dictionary<string, UnityEvent>();
            _spriteTable = new Dictionary<string, Sprite>();
            _materialTable = new Dictionary<string, Material>();

            _jobNameTable = new Dictionary<JOBTYPE, string>()
            {
                {JOBTYPE.ASHIGARU, "足軽"},
                {JOBTYPE.ASHIGARU_STRONG, "重装兵"},
                {JOBTYPE.ASHIGARU_BREAK, "攻城兵"},
                {JOBTYPE.ARCHER, "弓兵"},
                {JOBTYPE.ARCHER_STRONG, "強弓兵"},
                {JOBTYPE.SPEAR, "槍兵"},
                {JOBTYPE.SPEAR_LONG, "長槍兵"},
                {JOBTYPE.GUNNER, "鉄砲"},
                {JOBTYPE.CANNON, "大筒"},
                {JOBTYPE.RIDER, "騎馬"},
                {JOBTYPE.RIDER_ARCHER, "弓騎馬"},
                {JOBTYPE.RIDER_GUNNER, "鉄砲騎馬"},
                {JOBTYPE.RIDER_STRONG, "突撃騎馬"},
                {JOBTYPE.NINJA, "忍者"},
                {JOBTYPE.NINJA_BREAK, "忍者(破壊)"},
                {JOBTYPE.NINJA_ASSASSIN, "忍者(暗殺)"},
                {JOBTYPE.ONMYOU, "陰陽師"},
                {JOBTYPE.ONMYOU_ATTACK, "陰陽師(攻撃)"},
                {JOBTYPE.ONMYOU_JAMMER, "陰陽師(妨害)"},
                {JOBTYPE.WARRIOR, "武者"},
            };
            // Only the three wearable categories have names. NOEQEUIPMENT, which
            // loadEquipmentImage uses for empty and default slots, has none, so indexing this
            // table with it throws KeyNotFoundException.
            _equipmentNameTable = new Dictionary<EQUIPMENTCATEGORY, string>()
            {
                {EQUIPMENTCATEGORY.WEAPON, "武器"},
                {EQUIPMENTCATEGORY.PROTECTOR, "防具"},
                {EQUIPMENTCATEGORY.ACCESSORY, "装飾品"},
            };
            // NONE has its own label here, unlike in the item and equipment tables.
            _sortTypeTable = new Dictionary<SORTTYPE, string>()
            {
                {SORTTYPE.NUM, "並び順"},
                {SORTTYPE.GET, "取得順"},
                {SORTTYPE.LEVEL, "レベル順"},
                {SORTTYPE.RARITY, "レアリティ順"},
                {SORTTYPE.NONE, "未選択"},
            };
            // NUM is labelled as an ID order here, while the general table uses a different
            // wording for the same value.
            _itemSortTypeTable = new Dictionary<SORTTYPE, string>()
            {
                {SORTTYPE.NUM, "ID順" },
                {SORTTYPE.GET, "取得順" },
                {SORTTYPE.RARITY, "レアリティ順"}
            };
            _equipmentSortTypeTable = new Dictionary<SORTTYPE, string>()
            {
                {SORTTYPE.NUM, "ID順" },
                {SORTTYPE.GET, "取得順" },
                {SORTTYPE.RARITY, "レアリティ順"}
            };
        }

        /// <summary>
        /// 取得してきたGameObjectのキャッシュ
        /// </summary>
        /// <param name="key">キャッシュを格納するKey</param>
        /// <param name="obj">確保しているオブジェクト</param>
		private void addDicImage(string key, GameObject obj)
        {
            // The first result wins: if the key is already cached, the newly loaded prefab is
            // ignored. Only a GameObject with an Image component produces an entry, holding that
            // Image's sprite and material references. Without an Image nothing is cached, so a
            // later request for the key starts a new download.
            if (!_imageTable.ContainsKey(key))
            {
                ImageContainer image = new ImageContainer();
                Image loadImage = obj.GetComponent<Image>();
                if (loadImage)
                {
                    image.sprite = loadImage.sprite;
                    image.material = loadImage.material;
                    setMaterial(image.material);
                    _imageTable.Add(key, image);
                }
            }
        }

        /// <summary>
        /// Spriteキャッシュ用のDictionaryを生成して登録する
        /// </summary>
        private void addDicImage(string imageKey, string spriteKey, string materialKey)
        {
            // Builds the entry from pieces already in _spriteTable and _materialTable. The entry
            // is added even when neither piece arrived, for example after both downloads failed.
            // getImageContainer then treats it as missing and falls back to the default, while
            // loaders see the key as cached and start no new download.
            if (!_imageTable.ContainsKey(imageKey))
            {
                ImageContainer image = new ImageContainer();
                if (_spriteTable.ContainsKey(spriteKey))
                {
                    image.sprite = _spriteTable[spriteKey];
                }
                // An empty material key, which sprite-only requests pass, leaves the material
                // unset.
                if (!string.IsNullOrEmpty(materialKey))
                {
                    if (_materialTable.ContainsKey(materialKey))
                    {
                        image.material = _materialTable[materialKey];
                    }
                }
                _imageTable.Add(imageKey, image);
            }
        }

        /// <summary>
        /// カテゴリに応じたローディング画像のImageContainerを返す
        /// </summary>
        /// <param name="resourceCategory">画像区分</param>
        /// <returns>ImageContainer</returns>
        private ImageContainer getLoadingImage(ImageResourceCategory resourceCategory)
        {
            // Story plates show the name-plate loading picture, because no StoryPlate loading
            // entry is ever cached: public loadImage returns early for the StoryPlate default and
            // loading keys.
            if(resourceCategory == ImageResourceCategory.StoryPlate)
            {
                resourceCategory = ImageResourceCategory.CharaNamePlate;
            }

            // JobIconSmall and FacilityIcon have no loading key and use their default instead. The
            // result comes from getImage, so it is whatever is cached then, or an unfilled
            // container if firstLoad has not provided it.
            if (dicLoadingKeys.ContainsKey(resourceCategory))
            {
                string loadingImageKey = dicLoadingKeys[resourceCategory];
                return getImage(loadingImageKey, resourceCategory);
            }
            else
            {
                string defImageKey = dicDefaultKeys[resourceCategory];
                return getImage(defImageKey, resourceCategory);
            }
        }

        /// <summary>
        /// getImageの主処理側
        /// </summary>
        /// <param name="key">取得したい画像のkey</param>
        /// <param name="defaultKey">keyに画像がない場合に使用する代替キー</param>
        /// <param name="resourceCategory">画像区分</param>
        /// <returns>imageContainer</returns>
        private ImageContainer getImageContainer(string key, string defaultKey, ImageResourceCategory resourceCategory)
        {
            // Always returns a new container holding the cached references, never the cached
            // object itself, so unloadImage clearing a cached container does not empty one a
            // caller already holds. An entry with neither sprite nor material counts as missing.
            // The default entry is copied as it is, even when empty, and if neither key is cached
            // the fresh container is returned unfilled. For example, 1001_icon not yet loaded
            // yields the sprite and material of unknown_icon.
            ImageContainer result = new ImageContainer();
            if (_imageTable.ContainsKey(key))
            {
                if (_imageTable[key].sprite != null || _imageTable[key].material != null)
                {
                    result.sprite = _imageTable[key].sprite;
                    result.material = _imageTable[key].material;
                    return result;
                }
            }
            if (_imageTable.ContainsKey(defaultKey))
            {
                result.sprite = _imageTable[defaultKey].sprite;
                result.material = _imageTable[defaultKey].material;
                return result;
            }

            if (key != dicDefaultKeys[resourceCategory] + dicResourceCategoryKeys[resourceCategory]
                && key != dicLoadingKeys.GetValueOrDefault(resourceCategory) + dicResourceCategoryKeys[resourceCategory])
            { }

            return result;
        }

        /// <summary>
        /// getImageの変更版
        /// 
        /// XXXImageサイズのImageContainerの中身をまるごとImageに格納して返却する
        /// </summary>
        private Image getImageFromImageContainer(string key, string defaultKey, ImageResourceCategory resourceCategory)
        {
            // Does the same two-step lookup as getImageContainer, key first and then the default,
            // but wraps each result in a new Image through convertSpriteMaterial2Image.
            if(_imageTable.ContainsKey(key))
            {
                if(_imageTable[key].sprite != null || _imageTable[key].material != null)
                {
                    Sprite sprite = _imageTable[key].sprite;
                    Material material = _imageTable[key].material;
                    return convertSpriteMaterial2Image(sprite, material);
                }
            }
            if(_imageTable.ContainsKey(defaultKey))
            {
                Sprite sprite = _imageTable[defaultKey].sprite;
                Material material = _imageTable[defaultKey].material;
                return convertSpriteMaterial2Image(sprite, material);
            }

            if (key != dicDefaultKeys[resourceCategory] + dicResourceCategoryKeys[resourceCategory]
                && key != dicLoadingKeys.GetValueOrDefault(resourceCategory) + dicResourceCategoryKeys[resourceCategory])
            { }

            return convertSpriteMaterial2Image(null, null);
        }

        /// <summary>
        /// Static, so it works on a container from any source. The lifetime of the returned Image
        /// follows convertSpriteMaterial2Image.
        /// </summary>
        public static Image convertImageContainer2Image (ImageContainer ic)
        {
            return convertSpriteMaterial2Image(ic.sprite, ic.material);
        }

        /// <summary>
        /// getImageTableで取得してきたSpriteとMaterialからImageに入れて返却する
        /// </summary>
        private static Image convertSpriteMaterial2Image(Sprite spr, Material mat)
        {
            // A throwaway GameObject is created only to carry an Image component that receives the
            // sprite and material.
            GameObject shareObj = new GameObject();
            Image shareImage = shareObj.AddComponent(typeof(Image)) as Image;
            shareImage.sprite = spr;
            shareImage.material = mat;

            // Unity defers Object.Destroy until after the current frame's update, so the Image
            // returned here still exists for the rest of this frame while its GameObject is
            // already scheduled for removal.
            Destroy(shareObj);
            return shareImage;
        }

        /// <summary>
        /// commonUIから取得してある程度決まってるImageはここから引っ張ってくることにした
        /// </summary>
        private void loadImageFromAssets()
        {
            // Loads every Sprite under the Resources path Textures/UI/commonUi. Each fromCommonUI
            // entry maps a cache key such as 100_JobIconSmall to a sprite name such as
            // CardIconMini100.
            Sprite[] sprites = Resources.LoadAll<Sprite>("Textures/UI/commonUi");
            foreach(KeyValuePair<string, string> imageKey in fromCommonUI)
            {
                // FirstOrDefault gives null when no sprite has the name. That null is stored, so
                // the key is cached with an empty sprite and getImage falls back to the category
                // default for it.
                Sprite get = sprites.Where(x => x.name == imageKey.Value).FirstOrDefault();
                if(!_imageTable.ContainsKey(imageKey.Value))
                {
                    ImageContainer container = new ImageContainer();
                    container.sprite = get;
                    // The indexer overwrites an existing entry, where Add would throw, so running
                    // firstLoad again does not fail here.
                    _imageTable[imageKey.Key] = container;
                }
            }

            // The same array variable is reused for the shops folder, which supplies the facility
            // icons listed in fromShops.
            sprites = Resources.LoadAll<Sprite>("Textures/UI/shops");
            foreach(KeyValuePair<string, string> imageKey in fromShops)
            {
                Sprite get = sprites.Where(n => n.name == imageKey.Value).FirstOrDefault();
                if(!_imageTable.ContainsKey(imageKey.Value))
                {
                    ImageContainer container = new ImageContainer();
                    container.sprite = get;
                    _imageTable[imageKey.Key] = container;
                }
            }
        }

        /// <summary>
        /// リソースを固定で扱うカテゴリであるかを判別
        /// </summary>
        /// <param name="resourceCategory">リソースカテゴリ</param>
        /// <returns>ロード先を判別するbool</returns>
        private bool isLoadResources(ImageResourceCategory resourceCategory)
        {
            // These five categories are the ones filled from Resources by loadImageFromAssets, and
            // none of them has asset templates. loadImage must return before formatting templates
            // for them, and unloadImage keeps them because nothing could load them again.
            return resourceCategory == ImageResourceCategory.JobIconSmall
                || resourceCategory == ImageResourceCategory.CharaRarityMark
                || resourceCategory == ImageResourceCategory.CharaAwakeMark
                || resourceCategory == ImageResourceCategory.JobElementIcon
                || resourceCategory == ImageResourceCategory.FacilityIcon;
        }

        private void setMaterial(Material mat)
        {

        }

        #region Public
        /// <summary>
        /// Imageコンテナを取得(同期処理)
        /// 
        /// ※masterデータの制御でロードされるものに関しては
        /// ImageResourceCategory.EquipmentIcon, ImageResourceCategory.ItemIcon
        /// のみGameManager.getInstance.master.xxxInfoを通していないと読み込みを行わない
        /// </summary>
        /// <param name="key">画像取得キー</param>
        /// <param name="resourceCategory">画像種別カテゴリ</param>
        /// <returns>Imageコンテナ</returns>
        public ImageContainer getImage(string key, ImageResourceCategory resourceCategory)
        {
            // The public placeholder UNKNOWN stands for each category's own default key. For
            // example, UNKNOWN as EquipmentIcon becomes 0 and is looked up as 0_equipIcon.
            if (key == DEFAULTIMAGESTR)
            {
                key = dicDefaultKeys[resourceCategory];
            }
            string imageKey = string.Empty;
            // The cache key of the category's default picture, for example unknown_icon for
            // CharaIcon. getImageContainer uses it when the entry for imageKey is missing or
            // empty.
            string defaultKey = dicDefaultKeys[resourceCategory] + dicResourceCategoryKeys[resourceCategory];

            ImageResourceCategory category = resourceCategory;
            switch (resourceCategory)
            {
                case ImageResourceCategory.EquipmentIcon:
                    // Empty slots -1, -2 and -3 get the slot name inserted before the suffix. For
                    // example, -1 becomes -1weapon_equipIcon, which is the key loadEquipmentImage
                    // stores. unk and the empty string get only the suffix.
                    if (key == "unk"
                        || key == string.Empty
                        || key == NOT_EQUIPMENT_WEAPON
                        || key == NOT_EQUIPMENT_PROTECTOR
                        || key == NOT_EQUIPMENT_ACCESSORY)
                    {
                        string keyEquip = string.Empty;
                        if (key == NOT_EQUIPMENT_WEAPON)
                        {
                            keyEquip = "weapon";
                        }
                        else if (key == NOT_EQUIPMENT_PROTECTOR)
                        {
                            keyEquip = "protector";
                        }
                        else if (key == NOT_EQUIPMENT_ACCESSORY)
                        {
                            keyEquip = "accessory";
                        }
                        imageKey = key + keyEquip + dicResourceCategoryKeys[resourceCategory];
                    }
                    else if (key == dicDefaultKeys[UIResourceStorage.ImageResourceCategory.EquipmentIcon]
                        || key == dicLoadingKeys[UIResourceStorage.ImageResourceCategory.EquipmentIcon])
                    {
                        //ローディングか未所持の場合はそのままのキーで検索をかける
                        imageKey = key + dicResourceCategoryKeys[resourceCategory];
                    }
                    else if (GameManager.getInstance.master != null)
                    {
                        //マスタがあり、透過処理を通っている
                        //指定の番号の画像さんを引っ張ってきたうえでデータロードをかける
                        imageKey = key + dicResourceCategoryKeys[resourceCategory];
                    }
                    else
                    {
                        // Without master data, empty strings are passed instead of the id's key
                        // and the default key.
                        return getImageContainer(string.Empty, string.Empty, ImageResourceCategory.EquipmentIcon);
                    }

                    break;

                case ImageResourceCategory.StoryPlate:
                    // The key unknown, which is the name-plate default, is read as a name plate
                    // outright, giving unknown_charaNamePlate for both keys. Any other key is
                    // looked up as key_storyPlate with the name-plate default as fallback; for
                    // example, episode ep1 gives ep1_storyPlate and falls back to
                    // unknown_charaNamePlate.
                    if (key == dicDefaultKeys[ImageResourceCategory.CharaNamePlate])
                    {
                        defaultKey = key + dicResourceCategoryKeys[ImageResourceCategory.CharaNamePlate];
                        imageKey = key + dicResourceCategoryKeys[ImageResourceCategory.CharaNamePlate];
                        category = ImageResourceCategory.CharaNamePlate;
                    }
                    else
                    {
                        defaultKey = dicDefaultKeys[ImageResourceCategory.CharaNamePlate] + dicResourceCategoryKeys[ImageResourceCategory.CharaNamePlate];
                        imageKey = key + dicResourceCategoryKeys[ImageResourceCategory.StoryPlate];
                    }
                    break;
                default:
                    // Every other category just appends its suffix; for example, 3 as
                    // CharaCostImage gives 3_charaCostImage.
                    imageKey = key + dicResourceCategoryKeys[resourceCategory];
                    break;

            }

            return getImageContainer(imageKey, defaultKey, category);
        }

        /// <summary>
        /// Imageコンテナを取得（非同期）
        /// 画像の読込を行う
        /// </summary>
        /// <remarks>
        /// 呼び出されるtype毎に出しちゃいけない型を指定されて、本来出すべき型が出なくなる懸念有り
        /// </remarks>
        /// <param name="key">画像取得キー</param>
        /// <param name="resourceCategory">画像種別カテゴリ</param>
        /// <param name="loadCallback">読込完了時の呼び出しメソッド</param>
        public void loadImage(string key, ImageResourceCategory resourceCategory, UnityAction loadCallback = null)
        {
            // The placeholder is resolved first, so every branch below compares against and loads
            // the category's real default key.
            if (key == DEFAULTIMAGESTR)
            {
                key = dicDefaultKeys[resourceCategory];
            }

            switch (resourceCategory)
            {
                // Cards go to loadCharacterCardImage because their material receives the
                // character's job and cost textures before it is cached.
                case ImageResourceCategory.CharaCard:
                case ImageResourceCategory.AwakenCharaCard:
                    //	キャラクターカード（デフォルト差分を入れて渡す必要がある。例：キャシュ引っ張り回避）
                    loadCharacterCardImage(key, resourceCategory, true, loadCallback);
                    break;
                case ImageResourceCategory.EquipmentIcon:
                    //	装備
                    loadEquipmentImage(key, true, loadCallback);
                    break;
                case ImageResourceCategory.ItemIcon:
                    //	アイテム
                    loadItemImage(key, true, loadCallback);
                    break;
                case ImageResourceCategory.StoryPlate:
                    // The StoryPlate default and loading keys are never downloaded, since getImage
                    // and getLoadingImage show name plates for them; only the callback runs.
                    if (key == dicDefaultKeys[ImageResourceCategory.StoryPlate] || key == dicLoadingKeys[ImageResourceCategory.StoryPlate])
                    {

                        if (loadCallback != null)
                        {
                            loadCallback.Invoke();
                        }
                        return;
                    }

                    // The episode table is checked by dictionary key first and then searched by
                    // the episode_id field of its values. A key missing from it falls through to
                    // the name-plate default further down.
                    if (GameManager.getInstance.master.dicAdvEpisodeInfo.ContainsKey(key))
                    {
                        var episodeInfo = GameManager.getInstance.master.dicAdvEpisodeInfo.Where(x => x.Value.episode_id == key);
                        if (!episodeInfo.Any())
                        {
                            loadImage(DEFAULTIMAGESTR, ImageResourceCategory.CharaNamePlate, loadCallback);
                            return;
                        }

                        // The chapter_id of the first matching episode selects the chapter, which
                        // is searched by its chapter_id field rather than by its dictionary key.
                        string chapterId = episodeInfo.FirstOrDefault().Value.chapter_id;

                        var chapterInfo = GameManager.getInstance.master.dicAdvChapterInfo
                            .Where(x => x.Value.chapter_id == chapterId);
                        if (!chapterInfo.Any())
                        {
                            loadImage(DEFAULTIMAGESTR, ImageResourceCategory.CharaNamePlate, loadCallback);
                            return;
                        }

                        string subKey = string.Empty;
                        // The chapter category becomes the first path segment: MainStory gives
                        // story, CharacterStory gives character and EventStory gives event. Etc
                        // shows the default name plate instead, and any other value leaves subKey
                        // empty.
                        switch (chapterInfo.FirstOrDefault().Value.category_no)
                        {
                            case MasterAdvChapterInfo.StoryCategoryNo.MainStory:
                                subKey = "story";
                                break;

                            case MasterAdvChapterInfo.StoryCategoryNo.CharacterStory:
                                subKey = "character";
                                break;

                            case MasterAdvChapterInfo.StoryCategoryNo.EventStory:
                                subKey = "event";
                                break;

                            case MasterAdvChapterInfo.StoryCategoryNo.Etc:
                                loadImage(DEFAULTIMAGESTR, ImageResourceCategory.CharaNamePlate, loadCallback);
                                return;
                        }

                        // subKey and chapterId fill {1} and {2} of scenario/{1}/{2}, and the key
                        // fills the source {0}. For example, episode ep1 in main-story chapter ch1
                        // loads asset scenario/story/ch1 with source ep1, cached as
                        // ep1_storyPlate.
                        loadImage(key, resourceCategory, true, loadCallback, subKey, chapterId, string.Empty);
                    }
                    else
                    {
                        // Episodes missing from master data load the name-plate default through
                        // the generic prefab loader; if firstLoad already cached it, only the
                        // callback runs.
                        string key2 = dicDefaultKeys[ImageResourceCategory.CharaNamePlate];
                        loadImage(key2, ImageResourceCategory.CharaNamePlate, true, loadCallback);
                    }
                    break;
                case ImageResourceCategory.StoryCutIn:
                    // The cut-in default and loading keys load from the fixed folder none; for
                    // example, the default becomes asset scenario/none/default.
                    if (key == dicDefaultKeys[ImageResourceCategory.StoryCutIn] || key == dicLoadingKeys[ImageResourceCategory.StoryCutIn])
                    {
                        loadImage(key, resourceCategory,true, loadCallback, "none");
                    }
                    else
                    {
                        // Unlike story plates, cut-ins are found by the chapter table's dictionary
                        // key. A missing or Etc chapter falls back to the placeholder, which
                        // re-enters this method with the default key and ends in the branch above.
                        var chapterInfo = GameManager.getInstance.master.dicAdvChapterInfo
                            .Where(info => info.Key == key);
                        if(chapterInfo.Any())
                        {
                            string subKey = string.Empty;
                            switch (chapterInfo.First().Value.category_no)
                            {
                                case MasterAdvChapterInfo.StoryCategoryNo.MainStory:
                                    subKey = "story";
                                    break;

                                case MasterAdvChapterInfo.StoryCategoryNo.CharacterStory:
                                    subKey = "character";
                                    break;

                                case MasterAdvChapterInfo.StoryCategoryNo.EventStory:
                                    subKey = "event";
                                    break;

                                case MasterAdvChapterInfo.StoryCategoryNo.Etc:
                                    loadImage(DEFAULTIMAGESTR, resourceCategory, loadCallback);
                                    return;
                            }
                            // For example, chapter key ch1 of an event chapter loads asset
                            // scenario/event/ch1.
                            loadImage(key, resourceCategory,true, loadCallback, subKey);
                        }
                        else
                        {
                            loadImage(DEFAULTIMAGESTR, resourceCategory, loadCallback);
                            return;
                        }
                    }
                    break;
                case ImageResourceCategory.KobanIcon:
                    // The koban key serves both as cache key and as sprite id.
                    loadSpriteMaterialToImage(key, key, "1", resourceCategory, true, loadCallback);
                    break;
                case ImageResourceCategory.CharaRarityMark:
                case ImageResourceCategory.CharaAwakeMark:
                case ImageResourceCategory.JobIconSmall:
                case ImageResourceCategory.JobElementIcon:
                case ImageResourceCategory.FacilityIcon:    
                    // The five fixed categories are never downloaded on request; they are present
                    // from firstLoad or not at all, so only the callback runs.
                    if (loadCallback != null)
                    {
                        loadCallback.Invoke();
                    }
                    break;
                case ImageResourceCategory.CharaCutIn:
                case ImageResourceCategory.AwakenCharaCutIn:
                case ImageResourceCategory.CharaNamePlate:
                case ImageResourceCategory.CharaCostImage:
                case ImageResourceCategory.JobIconLarge:
                    // Cut-ins, name plates, cost images and large job icons are bare sprites, so
                    // no material is loaded or attached.
                    loadOnlySpriteImage(key, resourceCategory, true, loadCallback);
                    break;
                default:
                    //	その他
                    loadImage(key, resourceCategory, true, loadCallback);
                    break;
            }
        }


        /// <summary>
        /// 画像取得(同期処理)
        /// すでに取得しているものが対象となるImageコンテナを返し、呼び元にて改めて描くことで使用可能とする。
        /// 
        /// ※マテリアルの付与はありません
        /// </summary>
        /// <param name="key">画像取得キー</param>
        /// <param name="resourceCategory">画像種別カテゴリ</param>
        public ImageContainer getImageWithLoad(string key, ImageResourceCategory resourceCategory, UnityAction loadCallback)
        {
            // Unlike loadImage, this returns a container at once: the cached picture if present,
            // otherwise the loading picture while the download runs. Most branches pass
            // isForceCallback false, so loadCallback runs only when a download actually finishes,
            // not when the picture was already cached.
            if (key == DEFAULTIMAGESTR)
            {
                key = dicDefaultKeys[resourceCategory];
            }
            switch (resourceCategory)
            {
                case ImageResourceCategory.CharaCard:
                case ImageResourceCategory.AwakenCharaCard:
                    //	キャラクターカード（デフォルト差分を入れて渡す必要がある。例：キャシュ引っ張り回避）
                    return loadCharacterCardImage(key, resourceCategory, false, loadCallback);
                case ImageResourceCategory.EquipmentIcon:
                    //	装備
                    return loadEquipmentImage(key, false, loadCallback);
                case ImageResourceCategory.ItemIcon:
                    //	アイテム
                    return loadItemImage(key, false, loadCallback);
                case ImageResourceCategory.StoryPlate:
                    if (key == dicDefaultKeys[ImageResourceCategory.StoryPlate] || key == dicLoadingKeys[ImageResourceCategory.StoryPlate])
                    {
                        // The story default and loading keys are served directly as name plates.
                        return loadImage(key, ImageResourceCategory.CharaNamePlate, false, loadCallback);
                    }

                    if (GameManager.getInstance.master.dicAdvEpisodeInfo.ContainsKey(key))
                    {
                        var episodeInfo = GameManager.getInstance.master.dicAdvEpisodeInfo.Where(x => x.Value.episode_id == key);
                        if (!episodeInfo.Any())
                        {
                            // Fallbacks call this method again with the placeholder, which
                            // resolves to the name-plate default and loads it as a bare sprite.
                            return getImageWithLoad(DEFAULTIMAGESTR, ImageResourceCategory.CharaNamePlate, loadCallback);
                        }
                        string chapterId = episodeInfo.FirstOrDefault().Value.chapter_id;

                        var chapterInfo = GameManager.getInstance.master.dicAdvChapterInfo
                            .Where(x => x.Value.chapter_id == chapterId);
                        if (!chapterInfo.Any())
                        {
                            return getImageWithLoad(DEFAULTIMAGESTR, ImageResourceCategory.CharaNamePlate, loadCallback);
                        }

                        string subKey = string.Empty;
                        switch (chapterInfo.FirstOrDefault().Value.category_no)
                        {
                            case MasterAdvChapterInfo.StoryCategoryNo.MainStory:
                                subKey = "story";
                                break;

                            case MasterAdvChapterInfo.StoryCategoryNo.CharacterStory:
                                subKey = "character";
                                break;

                            case MasterAdvChapterInfo.StoryCategoryNo.EventStory:
                                subKey = "event";
                                break;

                            case MasterAdvChapterInfo.StoryCategoryNo.Etc:
                                return getImageWithLoad(DEFAULTIMAGESTR, ImageResourceCategory.CharaNamePlate, loadCallback);
                        }

                        return loadImage(key, resourceCategory, false, loadCallback, subKey, chapterId, string.Empty);
                    }

                    // Episodes unknown to master data get the name-plate default through the
                    // generic loader.
                    string chKey = dicDefaultKeys[ImageResourceCategory.CharaNamePlate];
                    return loadImage(chKey, ImageResourceCategory.CharaNamePlate, false, loadCallback);
                case ImageResourceCategory.StoryCutIn:
                    if (key == dicDefaultKeys[ImageResourceCategory.StoryCutIn] || key == dicLoadingKeys[ImageResourceCategory.StoryCutIn])
                    {
                        return loadImage(key, resourceCategory, true, loadCallback, "none");
                    }

                    // Same chapter resolution as in loadImage: by dictionary key, with Etc and
                    // missing chapters falling back to the cut-in default.
                    var chInfo = GameManager.getInstance.master.dicAdvChapterInfo
                        .Where(info => info.Key == key);
                    if (chInfo.Any())
                    {
                        string subKey = string.Empty;
                        switch (chInfo.First().Value.category_no)
                        {
                            case MasterAdvChapterInfo.StoryCategoryNo.MainStory:
                                subKey = "story";
                                break;

                            case MasterAdvChapterInfo.StoryCategoryNo.CharacterStory:
                                subKey = "character";
                                break;

                            case MasterAdvChapterInfo.StoryCategoryNo.EventStory:
                                subKey = "event";
                                break;

                            case MasterAdvChapterInfo.StoryCategoryNo.Etc:
                                return getImageWithLoad(DEFAULTIMAGESTR, resourceCategory, loadCallback);
                        }
                        return loadImage(key, resourceCategory, false, loadCallback, subKey);
                    }

                    return getImageWithLoad(DEFAULTIMAGESTR, resourceCategory, loadCallback);
                case ImageResourceCategory.KobanIcon:
                    return loadSpriteMaterialToImage(key, key, "1", resourceCategory, true, loadCallback);
                case ImageResourceCategory.CharaCutIn:
                case ImageResourceCategory.AwakenCharaCutIn:
                case ImageResourceCategory.CharaNamePlate:
                case ImageResourceCategory.JobIconLarge:
                    return loadOnlySpriteImage(key, resourceCategory, false, loadCallback);
                default:
                    //	その他
                    return loadImage(key, resourceCategory, false, loadCallback);
            }
        }

        /// <summary>
        /// テクスチャのアンロード
        /// </summary>
        /// <param name="key">画像取得キー</param>
        /// <param name="resourceCategory">画像種別カテゴリ</param>
        /// <returns>アンロード成功の可否</returns>
        public bool unloadImage(string key, ImageResourceCategory resourceCategory)
        {
			// Default, loading and placeholder keys are never unloaded, because every category's
			// fallback depends on them. GetValueOrDefault covers JobIconSmall and FacilityIcon,
			// which have no loading key.
			if(key == DEFAULTIMAGESTR || key == dicDefaultKeys[resourceCategory] || key == dicLoadingKeys.GetValueOrDefault(resourceCategory))
            {
                return false;
            }

            //	ロードに固定するテクスチャをアンロードさせない
            if (isLoadResources(resourceCategory))
            {
                return false;
            }

            // Uses the generic key rule; for example, 1001 as CharaIcon removes 1001_icon.
            string imageKey = key + dicResourceCategoryKeys[resourceCategory];
            if (_imageTable.ContainsKey(imageKey))
            {
                ImageContainer value = _imageTable[imageKey];
                // The references are cleared on the cached container before it is removed.
                // Containers already returned by getImage are copies and keep their references,
                // and the pieces in _spriteTable and _materialTable stay where they are.
                value.sprite = null;
                value.material = null;
                return _imageTable.Remove(imageKey);
            }
            return false;
        }
        #endregion

        #region Private

        /// <summary>
        /// 画像読込
        /// </summary>
        /// <param name="key">画像取得キー</param>
        /// <param name="resourceCategory">画像種別カテゴリ</param>
        /// <param name="loadCallback">読込完了時の呼び出しメソッド</param>
        /// <param name="subKey">取得したい画像を詳細に指定したいときに指定するサブキー。デフォルト:string.Empty</param>
        /// <returns>Imageコンテナ</returns>
        private ImageContainer loadImage(string key, ImageResourceCategory resourceCategory, bool isForceCallback, UnityAction loadCallback, string subKey = "", string subKey2 = "", string subKey3 = "")
		{
            // Resolved here as well, because the fixed-category branch below calls this method
            // again with the placeholder.
            if (key == DEFAULTIMAGESTR)
            {
                key = dicDefaultKeys[resourceCategory];
            }

            string imageKey = key + dicResourceCategoryKeys[resourceCategory];
            // Already cached: the callback runs at once only when isForceCallback is set, and the
            // cached picture is returned through getImage.
            if (_imageTable.ContainsKey(imageKey))
            {
                if (isForceCallback && loadCallback != null)
                {
                    loadCallback.Invoke();
                }
                return getImage(key, resourceCategory);
            }

            // Fixed categories are never downloaded. A missing key is retried as the category
            // default, which is either cached from firstLoad or yields getImage's fallback.
            if (isLoadResources(resourceCategory))
            {
                // The default key itself, when the sets do not hold it ("Dummy"), gives the empty
                // picture instead of being redirected to itself again.
                if (key == dicDefaultKeys[resourceCategory])
                {
                    return getImage(key, resourceCategory);
                }
                return loadImage(DEFAULTIMAGESTR, resourceCategory, isForceCallback, loadCallback, subKey, subKey2, subKey3);
            }

            // The key and up to three sub keys fill {0} to {3}, and string.Format ignores
            // arguments a template does not use. For example, CharaIcon 1001 gives asset
            // character/1001/icon with source icon_1, and CharaCostImage 3 gives asset common with
            // source cost_3_img.
            string assetStr = string.Format(dicAssetStrings[resourceCategory], key, subKey, subKey2, subKey3);
            string sourceStr = string.Format(dicSourceStrings[resourceCategory], key, subKey, subKey2, subKey3);

            // The first request for a key creates the UnityEvent and starts the download. Requests
            // made while it runs only add their callbacks, so one download serves all of them.
            if (!_dicImageLoad.ContainsKey(imageKey))
            {
                _dicImageLoad.Add(imageKey, new UnityEvent());
                if (loadCallback != null)
                {
                    _dicImageLoad[imageKey].AddListener(loadCallback);
                }

                ResourceManager.load<GameObject>(assetStr, sourceStr, (ro) =>
                {
                    // On failure nothing is cached, but the event still fires, so waiting callers
                    // run and find the default picture through getImage.
                    if (ro != null && !ro.isError)
                    {
                        GameObject resObject = ro.asset<GameObject>();
                        if (resObject != null)
                        {
                            addDicImage(imageKey, resObject);
                        }
                    }
                    // The entry is removed after invoking, so the next request for a key that is
                    // still uncached, for example after a failed load, starts a new download.
                    _dicImageLoad[imageKey].Invoke();
                    _dicImageLoad.Remove(imageKey);
                }, true, false);
            }
            else
            {
                if (loadCallback != null)
                {
                    _dicImageLoad[imageKey].AddListener(loadCallback);
                }
            }
            // Until the download finishes, the caller gets the category's loading picture.
            return getLoadingImage(resourceCategory);
        }

        /// <summary>
        /// キャラクターカード画像読込
        /// </summary>
        /// <param name="key">画像取得キー</param>
        /// <param name="resourceCategory">画像種別カテゴリ</param>
        /// <param name="loadCallback">読込完了時の呼び出しメソッド</param>
        /// <returns>Imageコンテナ</returns>
        private ImageContainer loadCharacterCardImage(string key, ImageResourceCategory resourceCategory, bool isForceCallback, UnityAction loadCallback)
        {
            // Cards use only the key in the templates. For example, CharaCard 1001 loads asset
            // character/1001 with source card_1, and AwakenCharaCard uses source card_2.
            string imageKey = key + dicResourceCategoryKeys[resourceCategory];
            if (_imageTable.ContainsKey(imageKey))
            {
                if (isForceCallback && loadCallback != null)
                {
                    loadCallback.Invoke();
                }
                return getImage(key, resourceCategory);
            }

            string assetStr = string.Format(dicAssetStrings[resourceCategory], key);
            string sourceStr = string.Format(dicSourceStrings[resourceCategory], key);
            // A copy of the key is captured for the completion callback, which looks the character
            // up in master data by it.
            string characterId = key;

            if (!_dicImageLoad.ContainsKey(imageKey))
            {
                _dicImageLoad.Add(imageKey, new UnityEvent());
                if (loadCallback != null)
                {
                    _dicImageLoad[imageKey].AddListener(loadCallback);
                }


                ResourceManager.load<GameObject>(assetStr, sourceStr, (ro) =>
                {
                    if (ro != null && !ro.isError)
                    {
                        GameObject resObject = ro.asset<GameObject>();
                        if (resObject != null)
                        {
                            MasterCharacterInfo masterCharacterInfo = GameManager.getInstance.master.getCharacterInfo(characterId);
                            if (masterCharacterInfo != null)
                            {
                                // The job and cost pictures are read from the cache, not
                                // downloaded, so they come from firstLoad's large job icons and
                                // cost images 1 to 10. firstLoad must therefore complete before
                                // cards load, or defaults or unfilled containers are used.
                                ImageContainer jobImage = getImage(((int)masterCharacterInfo.type).ToString(), ImageResourceCategory.JobIconLarge);
                                //	値設定が死んでる可能性があるキャラクターはdummyを使う
                                string stock = "dummy";
                                // Costs outside 1 to 10 use the dummy cost image. For example, 4
                                // uses 4_charaCostImage, while 0 or 11 uses dummy_charaCostImage.
                                if (0 < masterCharacterInfo.activateCost &&
                                    masterCharacterInfo.activateCost <= 10)
                                {
                                    stock = masterCharacterInfo.activateCost.ToString();
                                }
                                ImageContainer costImage = getImage(stock, ImageResourceCategory.CharaCostImage);

                                // The textures go into the shader properties _MTex3 (job) and
                                // _MTex5 (cost) of the material taken from the prefab's Image, and
                                // that same material is the one addDicImage caches.
                                Material material = resObject.GetComponent<Image>().material;
                                if (jobImage != null)
                                {
                                    material.SetTexture("_MTex3", jobImage.sprite.texture);
                                }
                                if (costImage != null)
                                {
                                    material.SetTexture("_MTex5", costImage.sprite.texture);
                                }
                            }

                            // Cached whether or not master data knows the character; without it,
                            // the card keeps the prefab's material unchanged.
                            addDicImage(imageKey, resObject);
                        }
                    }

                    _dicImageLoad[imageKey].Invoke();
                    _dicImageLoad.Remove(imageKey);
                }, true, false);
            }
            else
            {
                if (loadCallback != null)
                {
                    _dicImageLoad[imageKey].AddListener(loadCallback);
                }
            }
            return getLoadingImage(resourceCategory);
        }

        /// <summary>
        /// 装備品画像読込
        /// </summary>
        /// <param name="id">装備品ID</param>
        /// <param name="loadCallback">読込完了時の呼び出しメソッド</param>
        /// <returns>Imageコンテナ</returns>
		private ImageContainer loadEquipmentImage(string id, bool isForceCallback, UnityAction loadCallback)
        {
            // imageId chooses the sprite, frame goes into the cache key for empty slots, and
            // equipInfo's rarity and category choose the frame material.
            string imageId = string.Empty;
            string frame = string.Empty;

            MasterEquipmentInfo equipInfo;
            // Empty slots get a new MasterEquipmentInfo of rarity 0 so a frame can still be
            // chosen. The empty id leaves imageId empty and uses the unknown frame.
            if (id == string.Empty ||
                id == NOT_EQUIPMENT_WEAPON ||
                id == NOT_EQUIPMENT_PROTECTOR ||
                id == NOT_EQUIPMENT_ACCESSORY)
            {
                //	「何もつけてない状態」の判定
                equipInfo = new MasterEquipmentInfo();
                equipInfo.Rarity = 0;

                if (id == string.Empty)
                {
                    equipInfo.EquipmentCategory = EQUIPMENTCATEGORY.NOEQEUIPMENT;
                }
                else if (id == NOT_EQUIPMENT_WEAPON)
                {
                    equipInfo.EquipmentCategory = EQUIPMENTCATEGORY.WEAPON;
                    // For example, -1 gives sprite source equip_notEquipWeapon_img, frame source
                    // EquipWeaponIconFrame0 and cache key -1weapon_equipIcon.
                    imageId = "notEquipWeapon";
                    frame = "weapon";
                }
                else if (id == NOT_EQUIPMENT_PROTECTOR)
                {
                    equipInfo.EquipmentCategory = EQUIPMENTCATEGORY.PROTECTOR;
                    imageId = "notEquipProtector";
                    frame = "protector";
                }
                else if (id == NOT_EQUIPMENT_ACCESSORY)
                {
                    equipInfo.EquipmentCategory = EQUIPMENTCATEGORY.ACCESSORY;
                    frame = "accessory";
                    imageId = "notEquipAccessory";
                }
            }
            else if (id == UIResourceStorage.dicLoadingKeys[UIResourceStorage.ImageResourceCategory.EquipmentIcon]
                || id == UIResourceStorage.dicDefaultKeys[UIResourceStorage.ImageResourceCategory.EquipmentIcon])
            {
                // The default 0 and the loading key are their own image ids and use the unknown
                // frame at rarity 0.
                imageId = id;
                equipInfo = new MasterEquipmentInfo();
                equipInfo.EquipmentCategory = EQUIPMENTCATEGORY.NOEQEUIPMENT;
                equipInfo.Rarity = 0;
            }
            else
            {
                // Real ids take their sprite id, rarity and category from master data.
                equipInfo = GameManager.getInstance.master.GetEquipmentInfo(id);
                imageId = equipInfo.imageId.ToString();
            }

            // Matches the key getImage builds for the same id, so the getImage call below finds
            // this entry.
            string imageKey = id + frame + dicResourceCategoryKeys[ImageResourceCategory.EquipmentIcon];

            if (_imageTable.ContainsKey(imageKey))
            {
                if (isForceCallback && loadCallback != null)
                {
                    loadCallback.Invoke();
                }
                return getImage(id, ImageResourceCategory.EquipmentIcon);
            }

            if (!_dicImageLoad.ContainsKey(imageKey))
            {
                _dicImageLoad.Add(imageKey, new UnityEvent());
                if (loadCallback != null)
                {
                    _dicImageLoad[imageKey].AddListener(loadCallback);
                }
                
                int rarity = equipInfo.Rarity;
                // Frames are shared: the material key combines rarity and category name, so for
                // example rarity 3 WEAPON gives 3WEAPON_equipIcon, and once it is cached every
                // piece of equipment of that rarity and kind reuses it.
                string materialKey = string.Format("{0}{1}{2}", rarity, equipInfo.EquipmentCategory, dicResourceCategoryKeys[ImageResourceCategory.EquipmentIcon]);
                if (_materialTable.ContainsKey(materialKey))
                {
                    // The frame is already cached, so only the sprite is downloaded and then
                    // joined with the cached material.
                    string assetSpriteStr = string.Format(dicAssetStrings[ImageResourceCategory.EquipmentIcon], imageId);
                    string sourceSpriteStr = string.Format(dicSourceStrings[ImageResourceCategory.EquipmentIcon], imageId);

                    ResourceManager.load<UnityEngine.Sprite>(assetSpriteStr, sourceSpriteStr, (ro) =>
                     {
                         if (ro != null && !ro.isError)
                         {
                             Sprite resObject = ro.asset<Sprite>();
                             _spriteTable[imageKey] = resObject;
                         }
                         addDicImage(imageKey, imageKey, materialKey);
                         _dicImageLoad[imageKey].Invoke();
                         _dicImageLoad.Remove(imageKey);

                     }, true, false);
                }
                else
                {
                    // isOneSideDone lets whichever of the two downloads finishes second build the
                    // entry and fire the event, while the first callback only sets the flag. Both
                    // callbacks capture the same local, so their order does not matter.
                    bool isOneSideDone = false;
                    string assetSpriteStr = string.Format(dicAssetStrings[ImageResourceCategory.EquipmentIcon], imageId);
                    // The material asset path has no placeholder, so the rarity goes only into the
                    // source name, for example EquipProtectorIconFrame2.
                    string assetMaterialStr = string.Format(dicMaterialAssetStrings[ImageResourceCategory.EquipmentIcon], rarity);
                    string sourceSpriteStr = string.Format(dicSourceStrings[ImageResourceCategory.EquipmentIcon], imageId);
                    string sourceMaterialStr = string.Format(dicEquipMaterialSourceStrings[equipInfo.EquipmentCategory], rarity);

                    ResourceManager.load<UnityEngine.Sprite>(assetSpriteStr, sourceSpriteStr, (ro) =>
                    {
                        if (ro != null && !ro.isError)
                        {
                            Sprite resObject = ro.asset<Sprite>();
                            // The sprite of an image that unloadImage removed may still be held
                            // under this key, and is replaced.
                            _spriteTable[imageKey] = resObject;
                        }

                        if (isOneSideDone)
                        {
                            addDicImage(imageKey, imageKey, materialKey);
                            _dicImageLoad[imageKey].Invoke();
                            _dicImageLoad.Remove(imageKey);
                        }
                        isOneSideDone = true;
                    }, true, false);

                    ResourceManager.load<Material>(assetMaterialStr, sourceMaterialStr, (ro) =>
                    {
                        if (ro != null && !ro.isError)
                        {
                            // Two pictures with the same frame can download it at the same time.
                            // Only the first result is kept, since Add would throw on a duplicate
                            // key.
                            if (!_materialTable.ContainsKey(materialKey))
                            {
                                Material resObject = ro.asset<Material>();
                                setMaterial(resObject);
                                _materialTable.Add(materialKey, resObject);
                            }
                        }

                        if (isOneSideDone)
                        {
                            addDicImage(imageKey, imageKey, materialKey);
                            _dicImageLoad[imageKey].Invoke();
                            _dicImageLoad.Remove(imageKey);
                        }

                        isOneSideDone = true;
                    }, true, false);
                }
            }
            else
            {
                // A request made while the download runs joins the pending event.
                _dicImageLoad[imageKey].AddListener(loadCallback);
            }
            return getLoadingImage(ImageResourceCategory.EquipmentIcon);
        }


        /// <summary>
        /// アイテム画像読込
        /// </summary>
        /// <param name="key">アイテム画像取得キー</param>
        /// <param name="loadCallback">読込完了時の呼び出しメソッド</param>
        /// <returns>Imageコンテナ</returns>
        private ImageContainer loadItemImage(string key, bool isForceCallback, UnityAction loadCallback)
        {
            // The default 0 and the loading key use frame 0: material key 0_itemIcon with source
            // ItemIconFrame0; for example, loading takes its sprite from source item_loading_img.
            if (key == dicDefaultKeys[ImageResourceCategory.ItemIcon] || key == dicLoadingKeys[ImageResourceCategory.ItemIcon])
            {
                return loadSpriteMaterialToImage(key, key, dicDefaultKeys[ImageResourceCategory.ItemIcon], ImageResourceCategory.ItemIcon, isForceCallback, loadCallback);
            }

            MasterItemInfo itemInfo = GameManager.getInstance.master.GetItemInfo(key);
			if (itemInfo != null)
			{
                string imageId = itemInfo.ImageId;      //	画像IDがImageResourceCategoryのkeyになる形で基本取得にいけるようにしておいた。
                string frameId = itemInfo.FrameId;      //	フレームIDが取得しにいくマテリアルのkeyになる形で基本取得にいけるようにしておいた。

                // The item key names the cache entry, while the master data's image id and frame
                // id choose the sprite and the frame, so items sharing an image still get separate
                // entries.
                return loadSpriteMaterialToImage(key, imageId, frameId, ImageResourceCategory.ItemIcon, isForceCallback, loadCallback);
			}

            // Items unknown to master data are cached under the bare suffix _itemIcon, without a
            // frame.
            return loadSpriteMaterialToImage(string.Empty, string.Empty, null, ImageResourceCategory.ItemIcon, isForceCallback, loadCallback);
        }

        /// <summary>
        /// 単一スプライト取得時用途の処理
        /// </summary>
        private ImageContainer loadOnlySpriteImage(string key, ImageResourceCategory resourceCategory, bool isForceCallback, UnityAction loadCallback)
        {
            // A null material id turns off the frame in loadSpriteMaterialToImage, and the key
            // doubles as the sprite id.
            return loadSpriteMaterialToImage(key, key, null, resourceCategory, isForceCallback, loadCallback);
        }

        /// <summary>
        /// Spriteに紐づいたMaterialをImageに入れて取ってくるパターンの仕様
        /// </summary>
        /// <param name="key">取得キー</param>
        /// <param name="imageId">Image側の取得キー</param>
        /// <param name="materialId">Material側の取得キー</param>
        /// <param name="resourceCategory">リソースカテゴリ</param>
        /// <param name="isForceCallback">強制Callback可否</param>
        /// <param name="loadCallback">読み込み完了時Callback</param>
        /// <returns>画像コンテナ</returns>
        private ImageContainer loadSpriteMaterialToImage(string key, string imageId, string materialId, ImageResourceCategory resourceCategory, bool isForceCallback, UnityAction loadCallback)
        {
            // Example: item 5001 with image 12 and frame 3 gives cache key 5001_itemIcon, material
            // key 3_itemIcon, sprite asset item with source item_12_img, and frame asset
            // item/common with source ItemIconFrame3.
            string imageKey = key + dicResourceCategoryKeys[resourceCategory];
            string materialKey = string.Empty;

            bool useMaterial = true;
            if (!string.IsNullOrEmpty(materialId))
            {
                materialKey = materialId + dicResourceCategoryKeys[resourceCategory];
            }
            else
            {
                useMaterial = false;
            }

            if (_imageTable.ContainsKey(imageKey))
            {
                if (isForceCallback && loadCallback != null)
                {
                    loadCallback.Invoke();
                }
                return getImage(key, resourceCategory);
            }

            if (!_dicImageLoad.ContainsKey(imageKey))
            {
                _dicImageLoad.Add(imageKey, new UnityEvent());

                if (loadCallback != null)
                {
                    _dicImageLoad[imageKey].AddListener(loadCallback);
                }

                // An empty material key matches nothing here, so sprite-only requests take this
                // branch through !useMaterial.
                if (_materialTable.ContainsKey(materialKey) || !useMaterial)
                {
                    //  マテリアルを使うが、対応表にあるなら、SpriteだけDLしにいく
                    //  マテリアルを使わないなら、ドロップ品などアルバム以外からのアイコン呼び出しなので、マテリアルを使わないようにする。
                    string assetSpriteStr = string.Format(dicAssetStrings[resourceCategory], imageId);
                    string sourceSpriteStr = string.Format(dicSourceStrings[resourceCategory], imageId);

                    ResourceManager.load<UnityEngine.Sprite>(assetSpriteStr, sourceSpriteStr, (ro) =>
                    {
                        if (ro != null && !ro.isError)
                        {
                            Sprite resObject = ro.asset<Sprite>();
                            // A sprite already stored under this key is kept rather than replaced.
                            if (!_spriteTable.ContainsKey(imageKey))
                            {
                                _spriteTable.Add(imageKey, resObject);
                            }
                        }
                        addDicImage(imageKey, imageKey, materialKey);
                        _dicImageLoad[imageKey].Invoke();
                        _dicImageLoad.Remove(imageKey);
                    }, true, false);

                }
                else
                {
                    //  マテリアルを使うが、対応表にないなら、マテリアルも確保しにいく
                    bool isOneSideDone = false;
                    // The same two-sided completion as in the equipment loader applies here.
                    string assetSpriteStr = string.Format(dicAssetStrings[resourceCategory], imageId);
                    string sourceSpriteStr = string.Format(dicSourceStrings[resourceCategory], imageId);
                    string assetMaterialStr = string.Format(dicMaterialAssetStrings[resourceCategory], materialId);
                    // Only ItemIcon and KobanIcon have material source templates, so only those
                    // categories may pass a material id.
                    string sourceMaterialStr = string.Format(dicMaterialSourceStrings[resourceCategory], materialId);

                    ResourceManager.load<UnityEngine.Sprite>(assetSpriteStr, sourceSpriteStr, (ro) =>
                    {
                        if (ro != null && !ro.isError)
                        {
                            Sprite resObject = ro.asset<Sprite>();
                            _spriteTable[imageKey] = resObject;
                        }
                        if (isOneSideDone)
                        {
                            addDicImage(imageKey, imageKey, materialKey);
                            _dicImageLoad[imageKey].Invoke();
                            _dicImageLoad.Remove(imageKey);
                        }
                        isOneSideDone = true;
                    }, true, false);

                    ResourceManager.load<UnityEngine.Material>(assetMaterialStr, sourceMaterialStr, (ro) =>
                    {
                        if (ro != null && !ro.isError)
                        {
                            // A frame that arrived twice keeps its first copy, since Add would
                            // throw on the duplicate.
                            if (!_materialTable.ContainsKey(materialKey))
                            {
                                Material resObject = ro.asset<Material>();
                                setMaterial(resObject);
                                _materialTable.Add(materialKey, resObject);
                            }
                        }

                        if (isOneSideDone)
                        {
                            addDicImage(imageKey, imageKey, materialKey);
                            _dicImageLoad[imageKey].Invoke();
                            _dicImageLoad.Remove(imageKey);
                        }

                        isOneSideDone = true;
                    }, true, false);
                }
            }
            else
            {
                _dicImageLoad[imageKey].AddListener(loadCallback);
            }
            // Pending or just started: the caller gets the category's loading picture.
            return getLoadingImage(resourceCategory);
        }

        #endregion

        /// <summary>
        /// job系のjobtypeを指定したときのスプライトに入っているアイコン取得メソッド
        /// </summary>
        /// <param name="jobType">jobtype</param>
        /// <returns>アイコン</returns>
        [Obsolete("getXXXIconは推奨されない呼び出し方です。getImageを使用してください。")]
        public Sprite getJobTypeMiniIcon(JOBTYPE jobType)
        {
            // Returns the sprite of the cached default small job icon, 000_JobIconSmall.
            return getImage(dicDefaultKeys[ImageResourceCategory.JobIconSmall], ImageResourceCategory.JobIconSmall).sprite;
        }

        /// <summary>
        /// テキストファイルロード
        /// </summary>
        /// <param name="loadSuccessCallBack">ロード正常終了時</param>
        /// <param name="loadFailedCallBack">ロードの結果エラーを吐いた時</param>
        public void loadText(string id, UnityAction<string> loadSuccessCallback, UnityAction loadFailedCallback = null)
        {
            // Text assets come from the text bundle, with the id as source name. Each outcome
            // calls one of the two callbacks if it was supplied: success receives the text, and
            // failure covers an error result, a null result and a missing TextAsset.
            string assetStr = "text";
			ResourceManager.load<TextAsset>(assetStr, id, (ro) =>
            {
                if (ro != null && !ro.isError)
                {
                    TextAsset textAsset = ro.asset<TextAsset>();

                    if (textAsset != null)
                    {
                        if (loadSuccessCallback != null)
                        {
                            loadSuccessCallback.Invoke(textAsset.text);
                        }
                    }
                    else
                    {
                        if (loadFailedCallback != null)
                        {
                            loadFailedCallback.Invoke();
                        }
                    }
                }
                else
                {
                    if (loadFailedCallback != null)
                    {
                        loadFailedCallback.Invoke();
                    }
                }
			}, true, false);
        }

        /// <summary>
        /// Not an iterator itself: loadImageFromAssets runs as soon as firstLoad is called, while
        /// the returned loadDummyIcons enumerator does nothing until it is stepped, for example by
        /// StartCoroutine.
        /// </summary>
        public IEnumerator firstLoad(Action callback = null)
        {
            loadImageFromAssets();
            return loadDummyIcons(callback);
        }

        private IEnumerator loadDummyIcons(Action callback)
        {
            // counter is raised before each request and lowered by that request's callback, so it
            // counts unfinished loads. A callback that fires synchronously for a cached picture
            // lowers it again at once.
            int counter = 0;
            foreach(KeyValuePair<ImageResourceCategory, string> dummy in dicDefaultKeys)
            {
                // Fixed categories were filled by loadImageFromAssets and have no asset templates,
                // so they are skipped.
                if(dummy.Key == ImageResourceCategory.JobIconSmall ||
                    dummy.Key == ImageResourceCategory.JobElementIcon ||
                    dummy.Key == ImageResourceCategory.CharaRarityMark ||
                    dummy.Key == ImageResourceCategory.CharaAwakeMark ||
                    dummy.Key == ImageResourceCategory.FacilityIcon)
                {
                    continue;
                }

                counter++;
                // The public loadImage routes each default by category: the story plate default
                // only runs its callback, and item and equipment defaults load together with their
                // frames.
                loadImage(dummy.Value, dummy.Key, () =>
                {
                    counter--;
                });
            }

            // Loading pictures are what every loader returns while downloading. Keys shared with
            // the default loop, such as dummy for CharaCostImage, either join the pending download
            // or hit the cache, and still lower the counter.
            foreach (KeyValuePair<ImageResourceCategory, string> loading in dicLoadingKeys)
            {
                if(loading.Key == ImageResourceCategory.JobIconSmall ||
                    loading.Key == ImageResourceCategory.JobElementIcon ||
                    loading.Key == ImageResourceCategory.CharaRarityMark ||
                    loading.Key == ImageResourceCategory.CharaAwakeMark ||
                    loading.Key == ImageResourceCategory.FacilityIcon)
                {
                    continue;
                }

                counter++;
                loadImage(loading.Value, loading.Key, () =>
                {
                    counter--;
                });
            }

            // Cost images 1 to 10, the range loadCharacterCardImage accepts, are loaded here for
            // card materials.
            for(int i=1; i <= 10; i++)
            {
                counter++;
                loadImage(i.ToString(), ImageResourceCategory.CharaCostImage, () =>
                {
                    counter--;
                });
            }

            // One large job icon per job type in master data, keyed by the enum's integer value.
            // Master data must already be loaded when the coroutine reaches this loop.
            foreach(JOBTYPE job in GameManager.getInstance.master.dicJobInfo.Keys)
            {
                counter++;
                loadImage(((int)job).ToString(), ImageResourceCategory.JobIconLarge, () =>
                {
                    counter--;
                });
            }

            // Polls once per frame, and the coroutine finishes only after every callback has
            // lowered the counter back to zero.
            while (counter > 0)
            {
                yield return null;
            }

            if (callback != null)
            {
                // Runs only after every default, loading, cost and large job picture has finished
                // loading, successfully or not.
                callback.Invoke();
            }
        }
	}
}
