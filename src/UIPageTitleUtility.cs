/*
 * Supplies the header text for each screen as TITLE_ and DESC_ constant pairs: a title and a
 * navigation message. setPage writes one pair to the common header registered on GameManager and
 * does nothing when no header is registered.
 */
using UnityEngine;

namespace Lambda
{
public class UIPageTitleUtility : MonoBehaviour
{
    /// <summary>
    /// Pairs are linked only by their shared name suffix. Nothing ties a TITLE_ constant to its
    /// DESC_ constant, so each caller passes both to setPage.
    /// </summary>
    public const string TITLE_HERO = "武将一覧";
    public const string DESC_HERO = "所持している武将を確認";

    public const string TITLE_SOUL = "将魂一覧";
    public const string DESC_SOUL = "所持している将魂を確認";

    public const string TITLE_EDIT = "部隊編成";
    public const string DESC_EDIT = "出撃武将や総大将の設定";

    public const string TITLE_TRAINING = "武将強化";
    public const string DESC_TRAINING = "訓練者を消費して武将を強化";

    public const string TITLE_CONCEDED = "武将献上";
    public const string DESC_CONCEDED = "特産品を消費して武将との絆を強化";

    public const string TITLE_AWAKEING = "武将覚醒";
    public const string DESC_AWAKEING = "訓練者を消費して武将を覚醒";

    public const string TITLE_SELECTEQUIPMENT = "装備選択";
    public const string DESC_SELECTEQUIPMENT = "武将の装備の選択";

    public const string TITLE_BLACKSMITH = "鍛冶屋";
    /// <summary>
    /// The blacksmith title has two descriptions, one for creating and one for dismantling, and the
    /// caller picks which one to pass.
    /// </summary>
    public const string DESC_BLACKSMITH_CREATE = "素材を選択して装備を作製";
    public const string DESC_BLACKSMITH_DISMANTLING = "装備を解体して素材を入手";

    public const string TITLE_FACILITY = "施設";
    public const string DESC_FACILITY = "銭や兵糧の生産施設拡張";

    public const string TITLE_SHOP = "商店";
    public const string DESC_SHOP = "便利なアイテムの購入";

    public const string TITLE_GACHA = "召喚";
    public const string DESC_GACHA = "特別な八咫烏召喚で武将獲得";

    public const string TITLE_STORY = "物語";
    public const string DESC_STORY_TOP = "";

    public const string TITLE_BATTLE = "決戦";
    public const string DESC_BATTLE = "対人戦で上の階級を目指そう";

    public const string TITLE_NEWS = "お知らせ";
    public const string DESC_NEWS = "運営からのお知らせ";

    public const string TITLE_GIFT = "贈り物";
    public const string DESC_GIFT = "贈り物の受取や履歴確認";

    public const string TITLE_MENU = "機能";
    public const string DESC_MENU = "持ち物の確認や設定変更など";

    public const string TITLE_BELONGINGS = "持ち物";
    public const string DESC_BELONGINGS = "所持装備や特産品などの確認";

    public const string TITLE_GAMESETTINGS = "ゲーム設定";
    public const string DESC_GAMESETTINGS = "自動売却・GPS・音量設定など";

    public const string TITLE_DICTIONARY = "図鑑";
    public const string DESC_DICTIONARY = "すべての武将情報を確認";

    public const string TITLE_FRIENDS = "戦友";
    public const string DESC_FRIENDS = "戦友申請や申請中リストなど";

    public const string TITLE_PROFILE = "プロフィール";
    public const string DESC_PROFILE = "ユーザー名やコメント設定";

    public const string TITLE_HELP = "指南";
    public const string DESC_HELP = "戦国クロニクルの遊び方";

    public const string TITLE_TAKINGOVER = "引継ぎ";
    public const string DESC_TAKINGOVER = "機種変更時などのデータ引継ぎ";

    public const string TITLE_DATAMANAGEMENT = "データ管理";
    public const string DESC_DATAMANAGEMENT = "一括ダウンロード・キャッシュクリア";

    // マップ上
    public const string TITLE_MAP = "探索";
    public const string DESC_MAP = "";

    // マイページ対象
    public const string TITLE_MYPAGE_MAIN = "拠点";
    public const string DESC_MYPAGE_MAIN = "";

    /// <summary>
    /// Several constants below repeat earlier text under another name. TITLE_MENU_FRIEND matches
    /// TITLE_FRIENDS, DESC_MENU_FRIEND matches DESC_FRIENDS, and TITLE_MENU_DATAMANAGEMENT matches
    /// TITLE_DATAMANAGEMENT, so editing one leaves its twin unchanged.
    /// </summary>
    public const string TITLE_HERO_DETAIL = "武将詳細";
    public const string DESC_HERO_DETAIL = "武将強化や装備確認など";

    public const string TITLE_SCENARIO_MAIN = "物語";
    public const string DESC_SCENARIO_MAIN = "物語を進めて報酬獲得";

    public const string TITLE_SCENARIO_HERO = "挿話";
    public const string DESC_SCENARIO_HERO = "挿話を進めて報酬獲得";

    public const string TITLE_SCENARIO_EVENT = "イベント";
    public const string DESC_SCENARIO_EVENT = "イベントを進めて報酬獲得";

    public const string TITLE_MENU_PROFILE = "プロフィール";
    public const string DESC_MENU_PROFILE = "設定やユーザーID確認など";

    public const string TITLE_MENU_GAMESETTING = "設定";
    public const string DESC_MENU_GAMESETTING = "GPSや音量設定など";

    public const string TITLE_MENU_DATACONNECTION = "データ引継ぎ";
    public const string DESC_MENU_DATACONNECTION = "引継ぎID確認・設定など";

    public const string TITLE_MENU_DATAMANAGEMENT = "データ管理";
    public const string DESC_MENU_DATAMANAGEMENT = "一括DLやキャッシュクリア";

    public const string TITLE_MENU_BELONGING = "持ち物";
    public const string DESC_MENU_BELONGING = "所持しているアイテムを確認";

    public const string TITLE_MENU_DICTIONARY = "図鑑";
    public const string DESC_MENU_DICTIONARY = "獲得済み武将の確認";

    public const string TITLE_MENU_FRIEND = "戦友";
    public const string DESC_MENU_FRIEND = "戦友申請や申請中リストなど";

    public static void setPage(string title, string desc = "")
    {
        // The header is looked up on every call rather than cached, so the header registered at
        // call time is the one updated.
        var uiHeader = GameManager.getInstance.UI.uiCommonHeader;
        // When uiCommonHeader is null, neither the title nor the message is written and no error
        // is raised.
        if (uiHeader != null)
        {
            uiHeader.setTitleName(title);
            // Both setters run together, so a call that gives only a title still calls
            // setNaviMessage, passing desc's default in place of the previous message.
            uiHeader.setNaviMessage(desc);
        }
    }
}
}
