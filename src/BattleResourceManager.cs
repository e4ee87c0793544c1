/*
 * Caches resources used in battle: the stage prefab, per-job soldier models with ally and enemy
 * materials, character sprites, lamp, UI and job icons, and base materials. Character entries are
 * stored under keys built by getCharKey. cacheCharImage keeps only the first entry for a key. The
 * getters return null for unknown keys, and some of them fall back to dummy sprites that are
 * loaded on demand through LoadDummyImage. Init clears the character and job-icon caches when a
 * battle starts. initResourceLoad loads the battle UI sprites and rebuilds the three base-material
 * dictionaries from their name maps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// バトルで使われるリソースの一括管理
    /// </summary>
    [Serializable]
    public class BattleResourceManager
    {
        [SerializeField]
        private GameObject _stageModelPrefab;

        /// <summary>ユニット(兵士)モデルのプレハブ</summary>
        [SerializeField]
        private Dictionary<JOBTYPE, ModelResources> _soldierModelPrefabs;
        /// <summary>ランプアイコン</summary>
        [SerializeField]
        private Sprite[] _lampIcons;

        [SerializeField]
        private Sprite[] _battleUI;
        [SerializeField]
        private Sprite[] _common;

        /// <summary>キャラアイコンDict</summary>
        [SerializeField]
        private Dictionary<string, CharResource> _dicCharRes;
        /// <summary>キャラ立ち絵Dict</summary>
        [SerializeField]
        private Dictionary<string, CharacterResource> _dicCharacterRes;
        /// <summary>エピソードタイトル画像</summary>
        private Sprite _episodeTitleImage;

        /// <summary>オフライン時の敵兵士の名前用特殊テクスチャ</summary>
        private Sprite _offlineEnemyName;

        /// <summary>
        /// Filled lazily by LoadDummyJobIcon, one entry per requested job type. An entry may be
        /// null when no sprite matched; getJobIcon then substitutes the dummy job icon.
        /// </summary>
        private Dictionary<JOBTYPE, Sprite> _dicJobTypeIcons = new Dictionary<JOBTYPE, Sprite>();

        #region 内部で使うResInfo

        /// <summary>
        /// Holds one entry per JOBTYPE. The prefab and the two materials are set independently by
        /// SetSoldierModelObject and SetSoldierModelMaterial, so any of them can still be null.
        /// </summary>
        public class ModelResources
        {
            public GameObject prefab;
            public Material allyMaterial;
            public Material enemyMaterial;
        }

        /// <summary>
        /// 読み込んだキャラの顔画像情報。
        /// </summary>
        public class CharacterResource
        {
            /// <summary>HOT画像</summary>
            public Sprite hotImage;
            /// <summary>顔画像</summary>
            public Sprite faceImage;
            /// <summary>大きい立ち絵</summary>
            public Sprite LImage;
            /// <summary>小さい立ち絵</summary>
            public Sprite MImage;
            /// <summary>ミニ立ち絵</summary>
            public Sprite SImage;
        }

        /// <summary>
        /// キャッシュするリソース情報。pngは一度設定されたらWorldが終わるまで開放しない。
        /// </summary>
        public class CharResource
        {
            /// <summary>アイコン画像（１回目に使ったやつキャッシュ）</summary>
            public Sprite iconImage = null;
            /// <summary>アイコンマテリアル（Textureだけ変える事も出来るから保持）</summary>
            public Material iconMaterial = null;
            /// <summary>アイコンオブジェクト（1回目の生成。残しておかないとシェーダーが残留する）</summary>
            public GameObject icon = null;
            /// <summary>ミニキャラ画像（１回目に使ったやつキャッシュ。戦場に出るときのやつ）</summary>
            public Sprite smallIcon = null;

            /// <summary>カットイン用画像</summary>
            public Sprite cutInImage = null;
            /// <summary>バトル出撃演出とかオート戦闘とかで使う画像</summary>
            public Sprite largeImage = null;
        }

        public enum CharImageType
        {
            ICON,
            CUTIN,
            LARGE
        }

        /// <summary>
        /// Selects which CharacterResource field getCharactorImage returns.
        /// </summary>
        public enum CharactorImageType
        {
            /// <summary>立ち絵 HOT</summary>
            HOT,
            /// <summary>立ち絵 Face</summary>
            FACE,
            /// <summary>立ち絵 L</summary>
            LARGE,
            /// <summary>立ち絵 M</summary>
            MIDDLE,
            /// <summary>立ち絵 S</summary>
            SMALL,
        }
        #endregion

        #region プロパティ
        /// <summary>ステージモデルのプレハブ</summary>
        public GameObject stageModelPrefab
        {
            get
            {
                return _stageModelPrefab;
            }
            set
            {
                _stageModelPrefab = value;
            }
        }


        /// <summary>エピソードタイトル画像</summary>
        public Sprite episodeTitleImage
        {
            get
            {
                return _episodeTitleImage;
            }

            set
            {
                _episodeTitleImage = value;
            }
        }

        /// <summary>オフライン時の敵兵士の名前用特殊テクスチャ</summary>
        public Sprite offlineEnemyName
        {
            get
            {
                return _offlineEnemyName;
            }

            set
            {
                _offlineEnemyName = value;
            }
        }

        #endregion

        /// <summary>
        /// Only the character cache is created here, so its lookups work before Init. The
        /// soldier-model dictionary is created lazily by its setters.
        /// </summary>
        public BattleResourceManager()
        {
            _dicCharRes = new Dictionary<string, CharResource>();
        }

        /// <summary>
        /// Dictionaryの初期化。戦闘が始まるときに呼ぶ
        /// </summary>
        public void Init()
        {
            // Replaces both dictionaries, dropping every cached entry; the referenced objects are
            // not destroyed here.
            _dicJobTypeIcons = new Dictionary<JOBTYPE, Sprite>();
            _dicCharRes = new Dictionary<string, CharResource>();
        }

        public Sprite getLampIcon(string name)
        {
            if (_lampIcons == null)
            {
                // Loaded only on the first call; later calls reuse the array.
                _lampIcons = Resources.LoadAll<Sprite>("Textures/UI/LmapIcon");
                if (_lampIcons == null)
                {
                    return null;
                }
            }
            // Matches the sprite name exactly; Array.Find returns null when nothing matches.
            Sprite resSprite = System.Array.Find<Sprite>(_lampIcons, spr => spr.name.Equals(name));

            return resSprite;
        }

        /// <summary>
        /// キャラのアイコン画像の取得
        /// </summary> 
        public Sprite getCharaIconImage(string id, bool isAwake)
        {
            string key = getCharKey(id, isAwake);
            // For a cached key, the stored iconImage is returned only when the icon GameObject is
            // set; otherwise the dummy icon is returned. An uncached key gives null.
            if (_dicCharRes.ContainsKey(key))
            {
                if (_dicCharRes[key].icon != null)
                {
                    return _dicCharRes[key].iconImage;
                }
                else
                {
                    return getDummyIcon();
                }
            }
            return null;
        }

        /// <summary>
        /// キャラのアイコンマテリアルの取得
        /// </summary>
        public Material getCharaIconMaterial(string id, bool isAwake)
        {
            string key = getCharKey(id, isAwake);
            // The material is returned only when both the entry and its icon GameObject exist.
            if (_dicCharRes.ContainsKey(key) && _dicCharRes[key].icon != null)
            {
                return _dicCharRes[key].iconMaterial;
            }
            return null;
        }

        /// <summary>
        /// キャラのミニキャラ画像の取得
        /// </summary> 
        public Sprite getCharImageSmall(string id, bool isAwake)
        {
            string key = getCharKey(id, isAwake);
            // A cached entry without a small icon falls back to the dummy small sprite; an
            // uncached key gives null.
            if (_dicCharRes.ContainsKey(key))
            {
                if (_dicCharRes[key].smallIcon != null)
                {
                    return _dicCharRes[key].smallIcon;
                }
                else
                {
                    return getDummySmallIcon();
                }
            }
            return null;
        }

        /// <summary>
        /// キャラのカットイン画像の取得
        /// </summary> 
        public Sprite getCharImageCutIn(string id, bool isAwake)
        {
            string key = getCharKey(id, isAwake);
            if (_dicCharRes.ContainsKey(key))
            {
                // Unlike the icon getters, there is no dummy fallback here, so a cached entry may
                // still return null.
                return _dicCharRes[key].cutInImage;
            }
            return null;
        }

        /// <summary>
        /// キャラの大きい画像の取得
        /// </summary> 
        public Sprite getCharImageLarge(string id, bool isAwake)
        {
            string key = getCharKey(id, isAwake);
            if (_dicCharRes.ContainsKey(key))
            {
                return _dicCharRes[key].largeImage;
            }
            return null;
        }

        /// <summary>ダミーIcon求めたので読み込み</summary>
        public void LoadDummyImage()
        {
            // The "H" suffix is used for both the dummy icon and the dummy small image. Each call
            // reloads every dummy and the common UI sprites, then picks "CardIcon000" from them as
            // the dummy job icon.
            dummyIcon = Resources.Load<Sprite>(dummyPath + "H");
            dummyCutInImage = Resources.Load<Sprite>(dummyPath + "M");
            dummyLargeImage = Resources.Load<Sprite>(dummyPath + "L");
            dummySmallImage = Resources.Load<Sprite>(dummyPath + "H");
            _common = Resources.LoadAll<Sprite>("Textures/UI/commonUi");
            dummyJobIcon = System.Array.Find<Sprite>(_common, spr => spr.name.Equals("CardIcon000"));
        }

        //===============================【ダミー画像】==========================
        private Sprite dummyIcon;
        public Sprite getDummyIcon()
        {
            // Loads the dummies only on first use, or again if this field is still null.
            if (dummyIcon == null)
            {
                LoadDummyImage();
            }
            return dummyIcon;
        }

        /// <summary>
        /// Base path that LoadDummyImage appends its size suffix to.
        /// </summary>
        private string dummyPath = "Textures/Character/C000003/C000003";
        private Sprite dummyCutInImage;
        private Sprite dummyLargeImage;
        private Sprite dummySmallImage;
        public void getDummyImage()
        {
        }

        public Sprite getDummySmallIcon()
        {
            if (dummySmallImage == null)
            {
                LoadDummyImage();
            }
            return dummySmallImage;
        }

        /// <summary>キャラ情報のキャッシュを作る</summary>
        public void cacheCharImage(string id, bool isAwake, CharResource resInfo)
        {
            string key = getCharKey(id, isAwake);
            // The first registration for a key wins and later ones are ignored, so replacing an
            // entry needs Init first.
            if (!_dicCharRes.ContainsKey(key))
            {
                _dicCharRes.Add(key, resInfo);
            }
        }

        /// <summary>キャライメージをキャッシュしているかチェック</summary>
        public bool isCharImage(string id, bool isAwake)
        {
            string key = getCharKey(id, isAwake);
            if (_dicCharRes.ContainsKey(key))
            {
                return true;
            }
            return false;
        }

        /// <summary>外れた時用のアイコン画像がセットされているかチェックする</summary>
        public bool CheckCharaBattleIcon(string id, bool isAwake)
        {
            string key = getCharKey(id, isAwake);
            if (!_dicCharRes.ContainsKey(key))
            {
                return false;
            }
            // Tests iconImage, whereas getCharaIconImage decides by the icon GameObject, so the
            // two can disagree for the same key.
            if (_dicCharRes[key].iconImage == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>Dictionaryのキー作っておく</summary>
        public string getCharKey(string id, bool isAwake)
        {
            // Example: id "C1" with isAwake true becomes "C1_2", and with false becomes "C1_1". A
            // null id concatenates as empty, giving "_2" or "_1".
            string key = id;
            if (isAwake)
            {
                key = key + "_2";
            }
            else
            {
                key = key + "_1";
            }
            return key;
        }

        /// <summary>
        /// 立ち絵画像取得
        /// </summary>
        public Sprite getCharactorImage(CharactorImageType type, string key)
        {
            // The key is used as given, without getCharKey, so callers pass whatever key the
            // character dictionary was filled with.
            if (_dicCharacterRes.ContainsKey(key))
            {
                switch (type)
                {
                    case CharactorImageType.HOT:
                        return _dicCharacterRes[key].hotImage;
                    case CharactorImageType.FACE:
                        return _dicCharacterRes[key].faceImage;
                    case CharactorImageType.LARGE:
                        return _dicCharacterRes[key].LImage;
                    case CharactorImageType.MIDDLE:
                        return _dicCharacterRes[key].MImage;
                    case CharactorImageType.SMALL:
                        return _dicCharacterRes[key].SImage;
                }
            }
            return null;
        }

        /// <summary>Soliderの3Dモデルを格納している連想配列を作る</summary>
        public void InitSoliderModel()
        {
            // Discards every prefab and material registered so far.
            _soldierModelPrefabs = new Dictionary<JOBTYPE, ModelResources>();
        }

        /// <summary>Soliderの3Dモデルのprefabを連想配列に格納する</summary>
        public void SetSoldierModelObject(JOBTYPE jobType, GameObject prefab)
        {
            if (_soldierModelPrefabs == null)
            {
                _soldierModelPrefabs = new Dictionary<JOBTYPE, ModelResources>();
            }
            // An existing entry keeps its materials; only its prefab is replaced.
            if (!_soldierModelPrefabs.ContainsKey(jobType))
            {
                _soldierModelPrefabs.Add(jobType, new ModelResources());
                _soldierModelPrefabs[jobType].prefab = prefab;
            }
            else
            {
                _soldierModelPrefabs[jobType].prefab = prefab;
            }
        }

        /// <summary>Soliderの3Dモデルのmaterialを連想配列に格納する</summary>
        public void SetSoldierModelMaterial(ARMY army, JOBTYPE jobType, Material material)
        {
            if (_soldierModelPrefabs == null)
            {
                _soldierModelPrefabs = new Dictionary<JOBTYPE, ModelResources>();
            }
            ModelResources resource = null;
            // Creates the entry when it is missing, so materials may be registered before the
            // prefab, which stays null until set.
            if (!_soldierModelPrefabs.ContainsKey(jobType))
            {
                resource = new ModelResources();
                _soldierModelPrefabs.Add(jobType, resource);
            }
            else
            {
                resource = _soldierModelPrefabs[jobType];
            }
            // Every army value other than ALLY writes the enemy material.
            if (army == ARMY.ALLY)
            {
                resource.allyMaterial = material;
            }
            else
            {
                resource.enemyMaterial = material;
            }
        }

        /// <summary>Soliderの3Dモデルのpreafabを返す</summary>
        public GameObject GetSoliderModelObject(JOBTYPE jobType)
        {
            // Returns null when there is no dictionary or no entry. The prefab itself is still
            // null if only materials were registered.
            if (_soldierModelPrefabs == null)
            {
                return null;
            }
            if (!_soldierModelPrefabs.ContainsKey(jobType))
            {
                return null;
            }
            return _soldierModelPrefabs[jobType].prefab;
        }

        /// <summary>Soliderの3Dモデルの指定されたmaterialを返す</summary>
        public Material GetSoliderModelMatrial(ARMY army, JOBTYPE jobType)
        {
            if (_soldierModelPrefabs == null)
            {
                return null;
            }
            if (!_soldierModelPrefabs.ContainsKey(jobType))
            {
                return null;
            }
            // Every army value other than ALLY reads the enemy material.
            return army == ARMY.ALLY ? _soldierModelPrefabs[jobType].allyMaterial : _soldierModelPrefabs[jobType].enemyMaterial;
        }

        /// <summary>
        /// UIにつかう画像を取得
        /// </summary>
        public Sprite getUI01(string name)
        {
            // Searches _battleUI, which initResourceLoad fills from the battle UI folder, by exact
            // sprite name.
            Sprite resSprite = System.Array.Find<Sprite>(_battleUI, spr => spr.name.Equals(name));
            return resSprite;
        }

        /// <summary>
        /// 兵科アイコンの取得
        /// </summary>
        public Sprite getJobIcon(JOBTYPE type)
        {
            // The first request for a type caches whatever LoadDummyJobIcon finds, including null,
            // so a missing sprite is searched for only once per Init.
            if (!_dicJobTypeIcons.ContainsKey(type))
            {
                LoadDummyJobIcon(type);
            }
            if (_dicJobTypeIcons[type] == null)
            {
                // Null cache entries fall back to the "CardIcon000" dummy, which is loaded on
                // demand.
                if (dummyJobIcon == null)
                {
                    LoadDummyImage();
                }
                return dummyJobIcon;
            }
            return _dicJobTypeIcons[type];
        }
        private Sprite dummyJobIcon;
        public void LoadDummyJobIcon(JOBTYPE type)
        {
            // Makes sure the common UI sprites are loaded before they are searched.
            if (_common == null)
            {
                LoadDummyImage();
            }
            // The enum's integer value is appended without padding; for example, a type with value
            // 3 searches for "CardIcon3".
            Sprite resSprite = System.Array.Find<Sprite>(_common, spr => spr.name.Equals("CardIcon" + (int)type));
            // Call this only for a type that is not cached yet, because Dictionary.Add throws on a
            // duplicate key; getJobIcon ensures this.
            _dicJobTypeIcons.Add(type, resSprite);
        }
        [SerializeField]
        private Dictionary<BASEMAT, Material> _dicAllyBaseMaterial;
        [SerializeField]
        private Dictionary<BASEMAT, Material> _dicEnemyBaseMaterial;
        [SerializeField]
        private Dictionary<BASEMAT, Material> _dicNormalBaseMaterial;
        /// <summary>
        /// Maps each BASEMAT to a load name; initResourceLoad turns every entry into a Material for
        /// the matching dictionary.
        /// </summary>
        private Dictionary<BASEMAT, string> dicAllyBaseMaterialName = new Dictionary<BASEMAT, string>();
        private Dictionary<BASEMAT, string> dicEnemyBaseMaterialName = new Dictionary<BASEMAT, string>();
        private Dictionary<BASEMAT, string> dicNormalBaseMaterialName = new Dictionary<BASEMAT, string>();
        /// <summary>
        /// 拠点に貼るマテリアルを取得
        /// </summary>
        public Material getBaseMaterial(ARMY army, BASEMAT basemat)
        {
            Dictionary<BASEMAT, Material> tempDict;
            // ENEMY uses the enemy dictionary. ALLY uses the ally dictionary for CASTLE and the
            // normal one for anything else. Any other army uses the ally dictionary.
            if (army == ARMY.ENEMY)
            {
                tempDict = _dicEnemyBaseMaterial;
            }
            else if (army == ARMY.ALLY)
            {
                if (basemat == BASEMAT.CASTLE)
                {
                    tempDict = _dicAllyBaseMaterial;
                }
                else
                {
                    tempDict = _dicNormalBaseMaterial;
                }
            }
            else
            {
                tempDict = _dicAllyBaseMaterial;
            }
            // Returns null when the chosen dictionary was never built or has no entry for this
            // key.
            if (tempDict != null && tempDict.ContainsKey(basemat))
            {
                return tempDict[basemat];
            }
            return null;
        }
        /// <summary>アプリ起動時に使用するテクスチャ画像などの読み込みを行います。</summary>
        public void initResourceLoad(Action endCallback)
        {
            _battleUI = Resources.LoadAll<Sprite>("Textures/UI/battle");

            // The callback runs synchronously before the base materials below are rebuilt, so code
            // inside it cannot rely on the new material dictionaries.
            if (endCallback != null)
            {
                endCallback();
            }
            // Each dictionary is recreated on every call, so repeated calls do not hit duplicate
            // keys on Add.
            _dicAllyBaseMaterial = new Dictionary<BASEMAT, Material>();
            foreach (var tempMatName in dicAllyBaseMaterialName)
            {
                Material tempMat = (Material)LoadManager.load(tempMatName.Value);
                _dicAllyBaseMaterial.Add(tempMatName.Key, tempMat);
            }
            _dicEnemyBaseMaterial = new Dictionary<BASEMAT, Material>();
            foreach (var tempMatName in dicEnemyBaseMaterialName)
            {
                Material tempMat = (Material)LoadManager.load(tempMatName.Value);
                _dicEnemyBaseMaterial.Add(tempMatName.Key, tempMat);
            }
            _dicNormalBaseMaterial = new Dictionary<BASEMAT, Material>();
            foreach (var tempMatName in dicNormalBaseMaterialName)
            {
                Material tempMat = (Material)LoadManager.load(tempMatName.Value);
                _dicNormalBaseMaterial.Add(tempMatName.Key, tempMat);
            }
        }
    }
}
