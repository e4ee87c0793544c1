/*
 * Groups the serializable data records that UI elements receive as DataInfoBase, so
 * UIBaseInfo.setItemIcon and its callbacks can take any of them and subclasses cast to the type
 * they expect. The records hold only public fields and no behaviour. Characters nest three levels:
 * a UserEquipUnitSet holds units, and each unit holds characters. Chapters hold their episodes,
 * and reinforcement cards carry a whole unit.
 */
using System.Collections.Generic;
using System;

namespace Lambda
{
    public class UIDataInfo
    {
        /// <summary>
        /// The attribute applies to the class below even though it comes before the doc comment.
        /// </summary>
        [Serializable]
        /// 投入なし装備アイテムデータ クラス
        public class EquipItemDataInfo : DataInfoBase
        {
            public Int32 uniqueId;
            public String name;
            public String flavorText;
            public String ability;
            public Int32 reitetsuAmount;
            public Int32 reishiAmount;
            public Int32 reijuAmount;
            public Int32 enpuAmount;
            public Int32 zeniAmount;
            public UIItemDef.EquipItem itemType;
            public bool isProtect;
            public bool isProtect2;
            public bool isInteractable;
            public bool isSelected;
        }

        [Serializable]
        /// 投入なし武器装備アイテムデータ クラス
        public class EquipWeaponInfo : EquipItemDataInfo
        {
            /// <summary>
            /// Weapons add attack on top of the equipment fields; a new instance starts at 100
            /// until a value is assigned.
            /// </summary>
            public int attackPoint = 100;
        }

        /// 設備ショップ購入用アイテムデータ クラス
        [Serializable]
        public class BuyItemDataInfo : DataInfoBase
        {
            public Int32 itemId;
            public String itemName;
            public String itemFlavorText;
            public UIItemDef.EquipItem itemType;
            /// <summary>
            /// Price, deadline and remaining amount are plain integers whose meaning is set by the
            /// code that fills them.
            /// </summary>
            public Int32 price;
            public Int32 purchaseDeadline;
            public Int32 remainingAmount;
        }

        /// ユーザ
        [Serializable]
        public class UserDataInfo : DataInfoBase
        {
            /// <summary>
            /// The user's currencies, levels, smith progress and material totals are Int32 values,
            /// so each is limited to 2,147,483,647.
            /// </summary>
            public Int32 userId;
            public Int32 userEquipZeni;
            public Int32 userEquipHyourou;
            public Int32 userEquipKoban;
            public Int32 userLevel;
            public Int32 userExp;
            public Int32 userBlackSmithLevel;
            public Int32 userBlackSmithExp;
            public Int32 userEquipReitetsuAmount;
            public Int32 userEquipReishiAmount;
            public Int32 userEquipReijuAmount;
            public Int32 userEquipEnpuAmount;
            public Int32 favoriteCharaId;
            public bool isAsc;
        }

        /// 設備
        [Serializable]
        public class FacilityDataInfo : DataInfoBase
        {
            public Int32 facilityId;
            public String facilityName;
            public String facilityComment;
            /// <summary>
            /// Each value that changes with an upgrade is kept as a current and next pair, such as
            /// facilityLevel with nextFacilityLevel, so a view can show both sides.
            /// </summary>
            public Int32 facilityLevel;
            public Int32 nextFacilityLevel;
            public int productionVolume;
            public int nextProductionVolume;
            public int productionLimit;
            public int nextProductionLimit;
            public Int32 needZeni;
            public Int32 needFood;
            public Int32 needKoban;
            public int completionTime;
            /// <summary>
            /// The three release flags pair by number with the three condition strings.
            /// </summary>
            public bool releaseFlg1;
            public bool releaseFlg2;
            public bool releaseFlg3;
            public String releaceCondition1;
            public String releaceCondition2;
            public String releaceCondition3;
            public UIItemDef.FacilityState facilityState;
        }

        /// ストーリーエピソード
        [Serializable]
        public class StoryEpisodeDataInfo : DataInfoBase
        {
            public Int32 episodeId;
            public String chapterNum;
            public String episodeNum;
            public String episodeName;
            public Int32 consumeFood;
            public Int32 difficulty;
            public bool UnreadFlg;
            public bool completeFlg;
            /// <summary>
            /// Flags and conditions 1 to 3 pair by index, so achievementFlg2 goes with
            /// achievementCondition2; the five drop item ids are fixed slots rather than a list.
            /// </summary>
            public bool achievementFlg1;
            public bool achievementFlg2;
            public bool achievementFlg3;
            public String achievementCondition1;
            public String achievementCondition2;
            public String achievementCondition3;
            public String winCondition;
            public bool clearFlg;
            public Int32 dropItem1Id;
            public Int32 dropItem2Id;
            public Int32 dropItem3Id;
            public Int32 dropItem4Id;
            public Int32 dropItem5Id;
            public string battlefieldPlace;
            /// <summary>
            /// Instances created with new start with this list null until it is assigned.
            /// </summary>
            public List<Int32> enemyUnitCharaTypeId;
            public int firstRemunerationItemId;         //初回報酬アイテムID
            public int starCompleteRemunerationItemId;  //全達成報酬アイテムID
            public bool firstRemunerationReceiveFlg;    //初回報酬 受け取り状態/ture:受け取り、false:未受け取り

        }

        /// ストーリーチャプター
        [Serializable]
        public class StoryChapterDataInfo : DataInfoBase
        {
            public int chapterId;
            public int characterId;
            public String chapterName;
            public String kizunaLevel;
            /// <summary>
            /// Holds the chapter's episodes; completeFlg is stored separately and is not derived
            /// from them here.
            /// </summary>
            public List<StoryEpisodeDataInfo> episodeList;
            public bool completeFlg;
        }

        /// ユーザ装備ユニット
        [Serializable]
        public class UserEquipUnitSet : DataInfoBase
        {
            /// <summary>
            /// Characters are reached through two lists, as
            /// userEquipCharaUnitList[u].userEquipCharaList[c].
            /// </summary>
            public List<UserEquipCharaUnit> userEquipCharaUnitList;
        }

        /// ユーザ装備ユニット
        [Serializable]
        public class UserEquipCharaUnit : DataInfoBase
        {
            public List<UserEquipCharacter> userEquipCharaList;
        }

        /// ユーザ装備キャラクタ
        [Serializable]
        public class UserEquipCharacter : DataInfoBase
        {
            /// <summary>
            /// Both id and uniqueId are stored; ReinforcementDataInfo.id is filled with the
            /// uniqueId value.
            /// </summary>
            public int id;
            public int uniqueId;
            public String name;
            public String kana;

            // キャラクタタイプ
            public int charaType;

            // 所持スキル
            public int skillId;
            public String skillName;

            public String skillInfo;

            // 現在のレベル
            public int level;
            // 攻撃力
            public int attack;

            // 防御力
            public int defence;

            // HP
            public int hp;

            // 必要資源
            public int needFood;

            // 現在の経験値
            public int exp;

            // 次のレベルに行くまでの経験値
            public int maxExp;

            public bool isLock;

            public int rarity;

            public int revolution;

            public bool isRevolutionIcon;
            public int friendly;

            // 装備スロット1
            public int weaponId;
            public String weaponName;
            public String weaponInfo;

            // 装備スロット2
            public int protectorId;
            public String protectorName;
            public String protectorInfo;

            // 装備スロット3
            public int accessoryId;
            public String accessoryName;
            public String accessoryInfo;
            public DateTime getdate;
        }


        // 強化キャラ用のデータ-----------------------------------

        /// <summary>
        /// 強化キャラ用（Cardの方）
        /// </summary>
        [Serializable]
        public class ReinforcementDataInfo : DataInfoBase
        {
            public int id;            // キャラ固有のユニークID（uniqueId）が格納される
            public String name;
            public int level;
            /// <summary>
            /// Holds a whole unit rather than a single character, so one card can refer to a list
            /// of characters.
            /// </summary>
            public UIDataInfo.UserEquipCharaUnit CharaUnit;
            public bool selectedFlg; //選択中かフラグ
            public bool friendFlg;    // false :  プライベート（固有）装備所持 : ture ： フレンド（共有）装備所持
        }

        /// <summary>
        /// フレンドキャラ選択用
        /// </summary>
        [Serializable]
        public class FriendsDataInfo : DataInfoBase
        {
            public int userId;           //フレンドユーザーID
            public string name;          //名前
            public string userComment;   //ユーザー挨拶コメント
            public int level;              //ユーザーレベル
            public string charaName;     //フレンドキャラ名
            public int charaId;       //フレンドキャラ固有ID（フレンド登録なし=-1:NPC=-2）
            public int charaTypeId;   //フレンドキャラタイプID（キャラNo）
            public int charaLevel;    //フレンドキャラのレベル
            public DateTime lastLoginTime; //最後にログインした日時
        }
    }
}
