/*
 * Wraps every server request the client makes as a static call that the caller hands a result
 * callback to. GetURL alone goes over HTTP: callHTTP fetches a JSON envelope from NetEnv's base
 * address, and GetURL parses its body into a host list that it registers with NetEnv. The other
 * public methods build a send message from their arguments or from GameManager user and master
 * state, then queue it through APIManager.instance.APIRequest. The coroutine versions poll the
 * returned APIInfo once per frame in callWebSocket and then pass its result to the callback.
 * SetGameOption and the two NoWait methods instead return at once and call back with null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using System.Linq;

namespace Lambda.Net
{
  public static class APICall
  {
    #region APICall
    /// <summary>
    /// Runs one HTTP request as a Unity coroutine and reports through _finishedCallBack as (body,
    /// errorCode). Each failure path passes null as the body plus a fixed error string and ends the
    /// coroutine. On success the second argument is the envelope's ErrorCD, which may itself be
    /// empty. The caller must yield on this enumerator, or start it as a coroutine, for the request
    /// to run at all.
    /// </summary>
    static IEnumerator callHTTP(APIConst.API _api, string _query, Dictionary<string, string> _params, UnityAction<string, string> _finishedCallBack)
    {
      // Set only on the success path. They stay null on every early exit.
      string response = null;
      string errorCode = null;

      // url and method start empty and GET, so an _api with no case below keeps those defaults.
      string url = string.Empty;
      string postData = string.Empty;
      APIConst.METHOD method = APIConst.METHOD.GET;
      switch(_api)
      {
        // GetURL is the only API mapped here. Its address is NetEnv's BaseUrl, fetched with GET.
        case APIConst.API.GetURL:
          url = NetEnv.instance.BaseUrl;
          method = APIConst.METHOD.GET;
          break;
      }

      // Quesy文字列が含まれる
      if(!string.IsNullOrEmpty(_query))
      {
        // The query is appended as given, with no escaping. For example, "v=1.2&n=34" turns base
        // into base?v=1.2&n=34.
        url += "?" + _query;
      }

      // 送信っデータ
      if(_params != null && _params.Count > 0)
      {
        // Joins the pairs as key=value with '&' in the dictionary's enumeration order, without URL
        // encoding. For example, {a:1, b:2} becomes "a=1&b=2". The result is used only when the
        // method is POST.
        postData = string.Join("&", _params.Select(_kvp => string.Format("{0}={1}", _kvp.Key, _kvp.Value)).ToArray());
      }

      // リクエスト作成
      UnityWebRequest request = null;
      // Only GET and POST produce a request. Any other method value falls to the null branch
      // below.
      switch (method)
      {
        case APIConst.METHOD.GET:
          request = UnityWebRequest.Get(url);
          break;
        case APIConst.METHOD.POST:
          request = UnityWebRequest.Post(url, postData);
          break;
        default:
          request = null;
          break;
      }

      // 作成に失敗時
      if (request == null)
      {
        // The callback is optional. A callback that throws is swallowed, so the coroutine can
        // still stop cleanly after reporting.
        if (_finishedCallBack != null)
        {
          try
          {
            // "Request Error" is reported when no UnityWebRequest could be built for the method.
            _finishedCallBack(null, "Request Error");
          }
          catch
          {
          }
        }
        yield break;
      }

      // コネクションタイムアウト時間設定 （5秒）
      request.timeout = 5;

      // 通信開始
      yield return request.SendWebRequest();

      // An HTTP error status or a transport failure, including the timeout set above, is reported
      // as the single string "Network Error". The request is disposed before the coroutine stops.
      if (request.isHttpError || request.isNetworkError)
      {
        if (_finishedCallBack != null)
        {
          try
          {
            // The server's response text is not passed on here, only the fixed error string.
            _finishedCallBack(null, "Network Error");
          }
          catch
          {
          }
        }
        // Dispose releases the request's native resources. The success path also disposes, but
        // only after the body text has been read.
        request.Dispose();
        yield break;
      }

      // 取得データ
      string json = request.downloadHandler.text;

      // goodbye
      request.Dispose();

      // 取得データ
      RcvMessage message = JsonUtility.FromJson<RcvMessage>(json);
      // A body that is missing, empty, or unparseable as the envelope is treated as an empty
      // response. JsonUtility returns null or an object with a null Body in those cases.
      if (message == null || string.IsNullOrEmpty(message.Body))
      {
        if (_finishedCallBack != null)
        {
          try
          {
            // "Response is Null" is reported here. There is no need to dispose again, because the
            // request was already released before parsing.
            _finishedCallBack(null, "Response is Null");
          }
          catch
          {
          }
        }
        yield break;
      }

      // Only the inner Body string goes back to the caller. The caller parses it into its own
      // message type.
      response = message.Body;
      // ErrorCD comes from the server. GetURL treats any non-empty value as a failure.
      errorCode = message.ErrorCD;

      // コールバック呼び出し
      if (_finishedCallBack != null)
      {
        try
        {
          // A callback exception is swallowed here as well, so it never escapes into the coroutine
          // runner.
          _finishedCallBack(response, errorCode);
        }
        catch
        {
        }
      }
    }
    #endregion

    #region WebSocketAPI呼出
    /// <summary>
    /// Fire-and-forget send. It queues the request with APIManager and then immediately calls the
    /// callback with a null result. The callback therefore only signals that the request was handed
    /// off, not that the server answered.
    /// </summary>
    static void callWebSocketNoResponse(APIConst.API _api, BaseMessageDto _message, UnityAction<APIResult> _finishedCallBack)
    {
      // The same callback is also given to APIManager. Depending on what APIManager does with it,
      // the callback may run again when the server replies.
      APIManager.APIInfo apiinfo = APIManager.instance.APIRequest(_api, _message, _finishedCallBack, false);
      if (_finishedCallBack != null)
      {
        try
        {
          // Runs synchronously, before any server reply can have arrived.
          _finishedCallBack(null);
        }
        catch
        {
        }
      }
    }
    
    /// <summary>
    /// Queues the request, then waits frame by frame until APIManager marks the returned APIInfo
    /// completed. Only then is apiinfo.result passed to the callback. If the request never
    /// completes, this coroutine never ends.
    /// </summary>
    static IEnumerator callWebSocket(APIConst.API _api, BaseMessageDto _message, UnityAction<APIResult> _finishedCallBack)
    {
      APIManager.APIInfo apiinfo = APIManager.instance.APIRequest(_api, _message, _finishedCallBack, false);

      // isCompleted is re-read once per frame. That relies on APIManager updating this same
      // APIInfo object.
      while(!apiinfo.isCompleted)
      {
        // yield return null in a Unity coroutine resumes on the next frame, so this wait does not
        // block the main thread.
        yield return null;
      }

      if (_finishedCallBack != null)
      {
        try
        {
          // Delivers whatever result APIManager stored, success or error alike. Interpreting it is
          // left to the caller.
          _finishedCallBack(apiinfo.result);
        }
        catch
        {
        }
      }
    }
    #endregion

    /// <summary>
    /// Fetches the host list over HTTP and registers it with NetEnv before reporting. It should
    /// therefore run before websocket calls that depend on those hosts.
    /// </summary>
    public static IEnumerator GetURL(UnityAction<APIResult> _finishedCallBack)
    {
      string response = null;
      string errorCode = null;
      // Sends the app version and build number as the query. For example, version 1.2 and build 34
      // give "v=1.2&n=34".
      string query = string.Format("v={0}&n={1}", SystemInfo.AppVersion, SystemInfo.BuildNumber);
      // Yielding the inner enumerator runs callHTTP to completion first, so the captured response
      // and errorCode are filled in by the time the next line runs.
      yield return callHTTP(APIConst.API.GetURL, query, null, (_resp, _err) =>
      {
        response = _resp;
        errorCode = _err;
      });

      // This covers both local failures ("Network Error" and the others) and a non-empty server
      // ErrorCD. All of them go back as APIResult(errorCode), and no hosts are registered.
      if(!string.IsNullOrEmpty(errorCode))
      {
        if(_finishedCallBack != null)
        {
          // Unlike the private helpers, this path does not wrap the callback in try/catch, so an
          // exception from it propagates out of the coroutine.
          _finishedCallBack(new APIResult(errorCode));
        }
        yield break;
      }

      // The Body text from the envelope is itself JSON and is parsed as the host list.
      GetURLMessage _getUrlMessage = JsonUtility.FromJson<GetURLMessage>(response);
      // Registration happens before the callback, so the callback can already use the new hosts.
      NetEnv.instance.registsHosts(_getUrlMessage);

      if(_finishedCallBack != null)
      {
        _finishedCallBack(new APIResult(_getUrlMessage));
      }
      // Waits one more frame before the coroutine ends.
      yield return null;
    }

    public static IEnumerator Ping(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.Ping, null, _finishedCallBack);
    }

    public static IEnumerator GetServerStatus(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.GetServerStatus, null, _finishedCallBack);
    }

    public static IEnumerator CheckVersion(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.CheckVersion, null, _finishedCallBack);
    }

    /// <summary>
    /// Sends the locally held master data version so the server can compare it with its own.
    /// </summary>
    public static IEnumerator UpdateMaster(UnityAction<APIResult> _finishedCallBack)
    {
      BasicSendMessage message = new BasicSendMessage(GameManager.getInstance.master.Version);

      yield return callWebSocket(APIConst.API.UpdateMaster, message, _finishedCallBack);
    }

    /// <summary>
    /// Identifies the device by the stored UUID, along with OS, app version and build number.
    /// </summary>
    public static IEnumerator Login(UnityAction<APIResult> _finishedCallBack)
    {
      LoginSendMessage message = new LoginSendMessage();

      message.UUID = UserInfo.GetUUID();
      message.OS = SystemInfo.OSType;
      // The user-agent text is "OSType OSVersion; DeviceName", for example "X 10; Y" when OSType
      // is X, OSVersion is 10 and DeviceName is Y.
      message.UA = string.Format("{0} {1}; {2}", SystemInfo.OSType, SystemInfo.OSVersion, SystemInfo.DeviceName);
      message.AppVersion = SystemInfo.AppVersion;
      message.BuildNo = SystemInfo.BuildNumber;

      yield return callWebSocket(APIConst.API.Login, message, _finishedCallBack);
    }
    #region 退避
    
    /// <summary>
    /// Builds the same fields as Login, but sends an empty UUID instead of the stored one.
    /// </summary>
    public static IEnumerator CreateUser(UnityAction<APIResult> _finishedCallBack)
    {
      CreateUserSendMessage message = new CreateUserSendMessage();

      message.UUID = string.Empty;
      message.OS = SystemInfo.OSType;
      message.UA = string.Format("{0} {1}; {2}", SystemInfo.OSType, SystemInfo.OSVersion, SystemInfo.DeviceName);
      message.AppVersion = SystemInfo.AppVersion;
      message.BuildNo = SystemInfo.BuildNumber;

      yield return callWebSocket(APIConst.API.CreateUser, message, _finishedCallBack);
    }
    #endregion

    /// <summary>
    /// _name defaults to an empty string, which is sent as is in the basic message.
    /// </summary>
    public static IEnumerator TakeOver(UnityAction<APIResult> _finishedCallBack, string _name = "")
    {
      BasicSendMessage message = new BasicSendMessage(_name);
      yield return callWebSocket(APIConst.API.TakeOver, message, _finishedCallBack);
    }

    public static IEnumerator SetPassword(UnityAction<APIResult> _finishedCallBack, string _password)
    {
      BasicSendMessage message = new BasicSendMessage(_password);
      yield return callWebSocket(APIConst.API.SetPassword, message, _finishedCallBack);
    }

    /// <summary>
    /// APIManager.enable is called before the switch request is built and queued, so the manager is
    /// enabled whenever this request goes out.
    /// </summary>
    public static IEnumerator SwitchUser(UnityAction<APIResult> _finishedCallBack, string _userid, string _password)
    {

      APIManager.instance.enable();

      SwitchUserSendMessage message = new SwitchUserSendMessage();
      // Carries the current device UUID along with the target user id and password.
      message.UUID = UserInfo.GetUUID();
      message.NewUserID = _userid;
      message.Password = _password;
      yield return callWebSocket(APIConst.API.SwitchUser, message, _finishedCallBack);
    }

    /// <summary>
    /// Reads the profile entirely from the locally cached user state, so that state must be updated
    /// before the call. The name, comment and favorite hero come from three separate user info
    /// objects.
    /// </summary>
    public static IEnumerator UpdateProfil(UnityAction<APIResult> _finishedCallBack)
    {
      UserInfo userInfo = GameManager.getInstance.user.userInfo;
      UserBasicInfo userBasicInfo = GameManager.getInstance.user.userBaseInfo;
      UserHeroInfo userHeroInfo = GameManager.getInstance.user.userHeroInfo;

      UpdateProfilSendMessage message = new UpdateProfilSendMessage();
      message.Name = userInfo.userName;
      message.Comment = userBasicInfo.userComment;
      message.FaviorHeroID = userHeroInfo.favoriteCharaId;
      message.FaviorIsAwaken = userHeroInfo.favoriteHeroIsAwaken;
      yield return callWebSocket(APIConst.API.UpdateProfil, message, _finishedCallBack);
    }

    /// <summary>
    /// When a demo object exists, it is told to expect rank-up and blacksmith level-up events
    /// before the user data is requested. Without a demo object, only the request is sent.
    /// </summary>
    public static IEnumerator GetUserData(UnityAction<APIResult> _finishedCallBack)
    {
      if (GameManager.getInstance.demo != null)
      {
        GameManager.getInstance.demo.setCommunication(DemoInvokeUtility.DemoKind.RankUp);
        GameManager.getInstance.demo.setCommunication(DemoInvokeUtility.DemoKind.BlacksmithLevelUp);
      }
      yield return callWebSocket(APIConst.API.GetUserData, null, _finishedCallBack);
    }

    public static IEnumerator GetGameOption(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.GetGameOption, null, _finishedCallBack);
    }

    /// <summary>
    /// Copies the eleven locally stored setting flags into a GameOptionSubMessage and sends them
    /// without waiting. The callback fires with null right away, through callWebSocketNoResponse.
    /// </summary>
    public static void SetGameOption(UnityAction<APIResult> _finishedCallBack)
    {
      SetGameOptionSendMessage message = new SetGameOptionSendMessage();
      UserSettingInfo setting = GameManager.getInstance.user.userSettingInfo;
      GameOptionSubMessage option = new GameOptionSubMessage();
      // The three equipment flags map star-1 to star-3 auto-sell settings onto AutoSaleEquipment1
      // to 3. The three hero flags below map onto AutoSaleHero1 to 3 the same way.
      option.AutoSaleEquipment1 = setting.autoSellStar1ItemFlg;
      option.AutoSaleEquipment2 = setting.autoSellStar2ItemFlg;
      option.AutoSaleEquipment3 = setting.autoSellStar3ItemFlg;
      option.AutoSaleHero1 = setting.autoSellStar1CharaFlg;
      option.AutoSaleHero2 = setting.autoSellStar2CharaFlg;
      option.AutoSaleHero3 = setting.autoSellStar3CharaFlg;
      // The notification fields are filled from the flags named beside them, one flag per field.
      option.NotifyWeeklyEventOpen = setting.dailyEventStartNotificationFlg;
      option.NotifyEventOpen = setting.eventStartNotificationFlg;
      option.NotifyFacilityUpdate = setting.facilityCompleteNotificationFlg;
      option.NotifyProvisionsMax = setting.maxFoodNotificationFlg;
      option.NotifyMoneyMax = setting.maxMoneyNotificationFlg;
      message.GameOption = option;

      callWebSocketNoResponse(APIConst.API.SetGameOption, message, _finishedCallBack);
    }

    public static IEnumerator GetTutorialStatus(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.GetTutorialStatus, null, _finishedCallBack);
    }

    /// <summary>
    /// _category is sent by its enum name. When status is null, the user's current local status for
    /// that category is sent instead.
    /// </summary>
    public static IEnumerator SetTutorialStatus(UnityAction<APIResult> _finishedCallBack, TUTORIAL _category, int? status = null)
    {
      SetTutorialSendMessage message = new SetTutorialSendMessage();
      message.TutorialID = _category.ToString();
      // For example, SetTutorialStatus(cb, cat, 3) sends 3 regardless of local state, while
      // SetTutorialStatus(cb, cat) sends user.TutorialStatus(cat).
      if (status == null)
      {
        message.Status = GameManager.getInstance.user.TutorialStatus(_category);
      }
      else
      {
        message.Status = (int)status;
      }
      yield return callWebSocket(APIConst.API.SetTutorialStatus, message, _finishedCallBack);
    }

    /// <summary>
    /// A present demo object is primed for facility level-up events before facility data is
    /// requested.
    /// </summary>
    public static IEnumerator GetFacilityData(UnityAction<APIResult> _finishedCallBack)
    {
      if (GameManager.getInstance.demo != null)
      {
        GameManager.getInstance.demo.setCommunication(DemoInvokeUtility.DemoKind.FacilityLevelUp);
      }
      yield return callWebSocket(APIConst.API.GetFacilityData, null, _finishedCallBack);
    }

    public static IEnumerator Research(UnityAction<APIResult> _finishedCallBack, string _facilityId)
    {
      // ToString on a string returns the same value. A null _facilityId throws before anything is
      // queued.
      BasicSendMessage message = new BasicSendMessage(_facilityId.ToString());
      yield return callWebSocket(APIConst.API.Research, message, _finishedCallBack);
    }

    /// <summary>
    /// _useKoban is forwarded as UseKobanFlg together with the facility id.
    /// </summary>
    public static IEnumerator CompleteResearch(UnityAction<APIResult> _finishedCallBack, string _facilityId, bool _useKoban)
    {
      CompleteResearchSendMessage message = new CompleteResearchSendMessage();
      message.FacilityID = _facilityId.ToString();
      message.UseKobanFlg = _useKoban;
      yield return callWebSocket(APIConst.API.CompleteResearch, message, _finishedCallBack);
    }

    /// <summary>
    /// Turns a material map of master item id to count into item entries resolved against the
    /// master data. If any id is unknown, the caller gets APIResult("Error") and no request is
    /// sent.
    /// </summary>
    public static IEnumerator ComposeEquipment(UnityAction<APIResult> _finishedCallBack, Dictionary<string, int> _materials)
    {
      MasterGameInfo master = GameManager.getInstance.master;

      ComposeEquipmentSendMessage message = new ComposeEquipmentSendMessage();
      bool isError = false;

      // ToList forces the lambda to run for every entry right here, so isError is final by the
      // time of the check below.
      message.ComsumeItem = _materials.Select(item =>
      {
        ItemSubMessage m = new ItemSubMessage();
        MasterItemInfo info = master.GetItemInfo(item.Key);
        // An id missing from the master data yields a null list entry and flags the whole request
        // as an error.
        if (info == null)
        {
          isError = true;
          return null;
        }
        // Materials are identified by master ItemId and category rather than a user item id, so
        // UserItemID is left at 0. For example, {"A": 2} gives ItemID = A's ItemId and Num = 2.
        m.UserItemID = 0;
        m.ItemID = info.ItemId;
        m.ItemCategory = (int)info.ItemCategory;
        m.Num = item.Value;
        return m;
      }).ToList();

      // On error the callback is called without a null check, so a null callback throws here.
      if (isError)
      {
        _finishedCallBack(new APIResult("Error"));
        yield break;
      }
      yield return callWebSocket(APIConst.API.ComposeEquipment, message, _finishedCallBack);
    }

    public static IEnumerator DecomposeEquipment(UnityAction<APIResult> _finishedCallBack, List<long> _equipments)
    {
      DecomposeEquipmentSendMessage message = new DecomposeEquipmentSendMessage();
      message.UserEquipmentIDs = _equipments;
      yield return callWebSocket(APIConst.API.DecomposeEquipment, message, _finishedCallBack);
    }

    public static IEnumerator GetUserEquipmentList(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.GetUserEquipmentList, null, _finishedCallBack);
    }

    /// <summary>
    /// Builds one protect entry per id, in input order, and reads each flag from the local
    /// equipment list. The caller must therefore set isProtect locally before sending. An id absent
    /// from the list makes First throw InvalidOperationException. A repeated id produces a repeated
    /// entry.
    /// </summary>
    static UpdateProtectEquipmentSendMessage makeUpdateProtectEquipmentSendMessage(List<long> _equipments)
    {
      UpdateProtectEquipmentSendMessage message = new UpdateProtectEquipmentSendMessage();
      message.ProtectInfo = new List<UpdateProtectEquipmentSendMessage.ProtectInfoSubMessage>();
      List<EquipItemInfo> equipmentList = GameManager.getInstance.user.userItemInfo.equipmentList;
      foreach (long userEquipmentId in _equipments)
      {
        UpdateProtectEquipmentSendMessage.ProtectInfoSubMessage pie = new UpdateProtectEquipmentSendMessage.ProtectInfoSubMessage();
        pie.UserEquipmentID = userEquipmentId;
        // When several items share a guid, the first match's flag is used.
        pie.IsProtect = equipmentList.Where(eq => eq.guid == userEquipmentId).First().isProtect;
        message.ProtectInfo.Add(pie);
      }
      return message;
    }

    public static IEnumerator UpdateProtectEquipment(UnityAction<APIResult> _finishedCallBack, List<long> _equipments)
    {
      UpdateProtectEquipmentSendMessage message = makeUpdateProtectEquipmentSendMessage(_equipments);
      yield return callWebSocket(APIConst.API.UpdateProtectEquipment, message, _finishedCallBack);
    }

    #region Map

    /// <summary>
    /// Sends the same protect message as UpdateProtectEquipment, but calls back with null
    /// immediately instead of waiting for the server.
    /// </summary>
    public static void UpdateProtectEquipmentNoWait(UnityEngine.Events.UnityAction<APIResult> _finishedCallBack, List<long> _equipments)
    {
      UpdateProtectEquipmentSendMessage message = makeUpdateProtectEquipmentSendMessage(_equipments);
      callWebSocketNoResponse(APIConst.API.UpdateProtectEquipment, message, _finishedCallBack);
    }

    /// <summary>
    /// The area is a box given by its south-west and north-east corners in latitude and longitude,
    /// and _gachaID is sent as the SearchID.
    /// </summary>
    public static IEnumerator Search(UnityAction<APIResult> _finishedCallBack, string _gachaID, double sw_lat, double sw_lon, double ne_lat, double ne_lon)
    {
      SearchSendMessage message = new SearchSendMessage();
      message.SearchID = _gachaID;
      message.SWLat = sw_lat;
      message.SWLon = sw_lon;
      message.NELat = ne_lat;
      message.NELon = ne_lon;
      yield return callWebSocket(APIConst.API.Search, message, _finishedCallBack);
    }

    /// <summary>
    /// Sends a single latitude/longitude pair as the new HQ position.
    /// </summary>
    public static IEnumerator UpdateHQ(UnityAction<APIResult> _finishedCallBack, double _lat, double _lon)
    {
      UpdateHQSendMessage message = new UpdateHQSendMessage();
      message.Latitude = _lat;
      message.Longitude = _lon;
      yield return callWebSocket(APIConst.API.UpdateHQ, message, _finishedCallBack);
    }

    /// <summary>
    /// Sends a single latitude/longitude pair whose geographic information is requested.
    /// </summary>
    public static IEnumerator GetGeoInfo(UnityAction<APIResult> _finishedCallBack, double _lat, double _lon)
    {
      GetGeoInfoSendMessage message = new GetGeoInfoSendMessage();
      message.Latitude = _lat;
      message.Longitude = _lon;
      yield return callWebSocket(APIConst.API.GetGeoInfo, message, _finishedCallBack);
    }

    /// <summary>
    /// Uses the same corner-box layout as Search, with SearchID fixed to "1".
    /// </summary>
    public static IEnumerator UpdateCurrentPosition(UnityAction<APIResult> _finishedCallBack, double sw_lat, double sw_lon, double ne_lat, double ne_lon)
    {
      UpdateCurrentPositionSendMessage message = new UpdateCurrentPositionSendMessage();
      message.SearchID = "1";
      message.SWLat = sw_lat;
      message.SWLon = sw_lon;
      message.NELat = ne_lat;
      message.NELon = ne_lon;
      yield return callWebSocket(APIConst.API.UpdateCurrentPosition, message, _finishedCallBack);
    }

    /// <summary>
    /// The gacha and detail ids travel together with the current map box, using the same corner
    /// fields as Search.
    /// </summary>
    public static IEnumerator ExecGacha(UnityAction<APIResult> _finishedCallBack, string _gachaId, string _gachaDetailID, double sw_lat, double sw_lon, double ne_lat, double ne_lon)
    {
      ExecGachaSendMessage message = new ExecGachaSendMessage();
      message.GachaID = _gachaId;
      message.GachaDetailID = _gachaDetailID;
      message.SWLat = sw_lat;
      message.SWLon = sw_lon;
      message.NELat = ne_lat;
      message.NELon = ne_lon;
      yield return callWebSocket(APIConst.API.ExecGacha, message, _finishedCallBack);
    }

    public static IEnumerator GetGachaRate(UnityAction<APIResult> _finishedCallBack, string _gachaId, string _gachaDetailID)
    {
      GetGachaRateSendMessage message = new GetGachaRateSendMessage();
      message.GachaID = _gachaId;
      message.GachaDetailID = _gachaDetailID;
      yield return callWebSocket(APIConst.API.GetGachaRate, message, _finishedCallBack);
    }

    public static IEnumerator GetLastGachaResult(UnityAction<APIResult> _finishedCallBack, string _gachaId, string _gachaDetailID)
    {
      GetLastGachaResutlSendMessage message = new GetLastGachaResutlSendMessage();
      message.GachaID = _gachaId;
      message.GachaDetailID = _gachaDetailID;
      yield return callWebSocket(APIConst.API.GetLastGachaResult, message, _finishedCallBack);
    }

    public static IEnumerator GetGachaList(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.GetGachaList, null, _finishedCallBack);
    }

    /// <summary>
    /// _mission is sent as given, one bool per mission result.
    /// </summary>
    public static IEnumerator EpisodeClear(UnityAction<APIResult> _finishedCallBack, string _episodeId, string _battleID, List<bool> _mission)
    {
      EpisodeClearSendMessage message = new EpisodeClearSendMessage();
      message.EpisodeID = _episodeId;
      message.BattleID = _battleID;
      message.MissionResult = _mission;
      yield return callWebSocket(APIConst.API.EpisodeClear, message, _finishedCallBack);
    }

    public static IEnumerator GetStoryProgress(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.GetStoryProgress, null, _finishedCallBack);
    }


    #endregion


    /// <summary>
    /// The arena category is sent as decimal text in a basic message, so 2 becomes "2".
    /// </summary>
    public static IEnumerator GetRoom(UnityAction<APIResult> _finishedCallBack, int _ArenaCategory)
    {
      BasicSendMessage message = new BasicSendMessage(_ArenaCategory.ToString());
      yield return callWebSocket(APIConst.API.GetRoom, message, _finishedCallBack);
    }

    /// <summary>
    /// _matchType defaults to 0 when the caller omits it.
    /// </summary>
    public static IEnumerator CreateRoom(UnityAction<APIResult> _finishedCallBack, string _roomID, int _arenaCategory, int _matchType = 0)
    {
      CreateRoomSendMessage message = new CreateRoomSendMessage();
      message.RoomID = _roomID;
      message.ArenaCategory = _arenaCategory;
      message.MatchType = _matchType;
      yield return callWebSocket(APIConst.API.CreateRoom, message, _finishedCallBack);
    }

    public static IEnumerator ExitRoom(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.ExitRoom, null, _finishedCallBack);
    }

    /// <summary>
    /// The room id and the NPC flag go into the message constructor. IsNPCBattle defaults to false.
    /// </summary>
    public static IEnumerator PvPBattleStart(UnityAction<APIResult> _finishedCallBack, string _roomID, bool IsNPCBattle = false)
    {
      PvPBattleStartSendMessage message = new PvPBattleStartSendMessage(_roomID, IsNPCBattle);
      yield return callWebSocket(APIConst.API.PvPBattleStart, message, _finishedCallBack);
    }

    public static IEnumerator PvPBattleEnd(UnityAction<APIResult> _finishedCallBack, string _roomID, int _result, int _destroyed, int _broken)
    {
      PvPBattleEndSendMessage message = new PvPBattleEndSendMessage();
      message.RoomID = _roomID;
      message.Result = _result;
      message.Destroyed = _destroyed;
      message.Broken = _broken;
      yield return callWebSocket(APIConst.API.PvPBattleEnd, message, _finishedCallBack);
    }


    /// <summary>
    /// The episode id is the only payload.
    /// </summary>
    public static IEnumerator BattleStart(UnityAction<APIResult> _finishedCallBack, string _episodeID)
    {
      BasicSendMessage message = new BasicSendMessage(_episodeID);
      yield return callWebSocket(APIConst.API.BattleStart, message, _finishedCallBack);
    }

    /// <summary>
    /// The three per-id count maps are wrapped in sDicLongInt before sending. The deck number and
    /// duration go alongside the result.
    /// </summary>
    public static IEnumerator BattleEnd(UnityAction<APIResult> _finishedCallBack, string _battleID, bool _result, int _deckno, Dictionary<long, int> _fortout, Dictionary<long, int> _killed, Dictionary<long, int> _died, float _duration)
    {
      BattleEndSendMessage message = new BattleEndSendMessage();
      message.BattleID = _battleID;
      message.BattleResult = _result;
      message.DeckNo = _deckno;
      message.FortOut = new sDicLongInt(_fortout);
      message.Killed = new sDicLongInt(_killed);
      message.Died = new sDicLongInt(_died);
      message.Duration = _duration;

      yield return callWebSocket(APIConst.API.BattleEnd, message, _finishedCallBack);
    }

    public static IEnumerator GetBattleResult(UnityAction<APIResult> _finishedCallBack, string _battleid, int _result)
    {
      GetBattleResultSendMessage message = new GetBattleResultSendMessage();
      message.BattleID = _battleid;
      message.Result = _result;
      yield return callWebSocket(APIConst.API.GetBattleResult, message, _finishedCallBack);
    }

    public static IEnumerator SendBattleResult(UnityAction<APIResult> _finishedCallBack, string _battleid, int _result, List<bool> _mission)
    {
      SendBattleResultSendMessage message = new SendBattleResultSendMessage();
      message.BattleID = _battleid;
      message.Result = _result;
      message.MissionResult = _mission;

      yield return callWebSocket(APIConst.API.SendBattleResult, message, _finishedCallBack);
    }

    public static IEnumerator GetDeck(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.GetDeck, null, _finishedCallBack);
    }

    /// <summary>
    /// Sends the locally edited squad at _deckno, so the local squad must be updated first. An
    /// index outside squads throws before anything is sent.
    /// </summary>
    public static IEnumerator EditDeck(UnityAction<APIResult> _finishedCallBack, int _deckno)
    {
      EditDeckSendMessage message = new EditDeckSendMessage();
      SquadInfo deckinfo = GameManager.getInstance.user.userSquadInfo.squads[_deckno];
      message.DeckNo = _deckno;
      message.LeaderIndex = deckinfo.generalIndex;
      message.DeckHeroInfos = new List<EditDeckSendMessage.HeroIDsMessage>();
      {
        // Index records each hero's position in the squad's hero list. For example, heros [101,
        // 205] become (101, 0) and (205, 1). The extra braces limit i to this block.
        int i = 0;
        foreach (long heroid in deckinfo.heros)
        {
          EditDeckSendMessage.HeroIDsMessage heroids = new EditDeckSendMessage.HeroIDsMessage();
          heroids.UserHeroID = heroid;
          heroids.Index = i++;
          message.DeckHeroInfos.Add(heroids);
        }
      }
      yield return callWebSocket(APIConst.API.EditDeck, message, _finishedCallBack);
    }

    /// <summary>
    /// Only the deck number and leader index are sent, not the hero list.
    /// </summary>
    public static IEnumerator SetLeader(UnityAction<APIResult> _finishedCallBack, int _deckno, int _leaderindex)
    {
      SetLeaderSendMessage message = new SetLeaderSendMessage();
      message.DeckNo = _deckno;
      message.LeaderIndex = _leaderindex;
      yield return callWebSocket(APIConst.API.SetLeader, message, _finishedCallBack);
    }

    public static IEnumerator GetUserHeroList(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.GetUserHeroList, null, _finishedCallBack);
    }

    public static IEnumerator GetUserHeroSoulList(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.GetUserHeroSoulList, null, _finishedCallBack);
    }

    public static IEnumerator RemoveHero(UnityAction<APIResult> _finishedCallBack, List<long> _removeHeros)
    {
      RemoveHeroSendMessage message = new RemoveHeroSendMessage();
      message.UserHeroIDs = _removeHeros;
      yield return callWebSocket(APIConst.API.RemoveHero, message, _finishedCallBack);
    }

    public static IEnumerator EquipItem(UnityAction<APIResult> _finishedCallBack, long _heroId, long _equipId, bool _equip)
    {
      EquipItemMessage message = new EquipItemMessage();
      message.UserHeroID = _heroId;
      message.UserEquipmentID = _equipId;
      message.IsEquip = _equip;
      yield return callWebSocket(APIConst.API.EquipItem, message, _finishedCallBack);
    }

    /// <summary>
    /// A present demo object is primed for hero synthesis before the request. The material hero ids
    /// are sent as SubUserHeroID.
    /// </summary>
    public static IEnumerator GrowHeroStatus(UnityAction<APIResult> _finishedCallBack, long _heroId, List<long> _materials)
    {
      if (GameManager.getInstance.demo != null)
      {
        GameManager.getInstance.demo.setCommunication(DemoInvokeUtility.DemoKind.HeroSynthesis);
      }
      GrowHeroStatusSendMessage message = new GrowHeroStatusSendMessage();
      message.BaseUserHeroID = _heroId;
      message.SubUserHeroID = _materials;
      yield return callWebSocket(APIConst.API.GrowHeroStatus, message, _finishedCallBack);
    }

    /// <summary>
    /// Each map entry becomes one item with the key as UserItemID and the value as Num. For
    /// example, {55: 3} gives UserItemID 55, Num 3, and the other item fields keep their defaults.
    /// </summary>
    public static IEnumerator SendHeroPresent(UnityAction<APIResult> _finishedCallBack, string _heroId, Dictionary<long, int> _items)
    {
      if (GameManager.getInstance.demo != null)
      {
        GameManager.getInstance.demo.setCommunication(DemoInvokeUtility.DemoKind.HeroPresent);
      }
      SendHeroPresentSendMessage message = new SendHeroPresentSendMessage();
      message.HeroID = _heroId;
      message.Items = _items.Select(kv => { return new ItemSubMessage { UserItemID = kv.Key, Num = kv.Value }; }).ToList();
      yield return callWebSocket(APIConst.API.SendHeroPresent, message, _finishedCallBack);
    }

    /// <summary>
    /// A present demo object is primed for hero awakening, then the base hero and the single
    /// material hero are sent.
    /// </summary>
    public static IEnumerator AwakenHero(UnityAction<APIResult> _finishedCallBack, long _heroId, long _materialHeroId)
    {
      if (GameManager.getInstance.demo != null)
      {
        GameManager.getInstance.demo.setCommunication(DemoInvokeUtility.DemoKind.HeroAwakening);
      }
      AwakenHeroSendMessage message = new AwakenHeroSendMessage();
      message.BaseUserHeroID = _heroId;
      message.SubUserHeroID = _materialHeroId;
      yield return callWebSocket(APIConst.API.AwakenHero, message, _finishedCallBack);
    }

    /// <summary>
    /// Mirrors the equipment version. Each id's current isProtect is read from the local hero list,
    /// in input order. An id not in the list makes First throw, and a repeated id gives a repeated
    /// entry.
    /// </summary>
    static updateProtectHeroSendMessage makeUpdateProtectHeroSendMessage(List<long> _heroIds)
    {
      updateProtectHeroSendMessage message = new updateProtectHeroSendMessage();
      message.ProtectInfo = new List<updateProtectHeroSendMessage.ProtectInfoSubMessage>();
      List<HeroInfo> heros = GameManager.getInstance.user.userHeroInfo.heros;
      foreach (long userheroid in _heroIds)
      {
        updateProtectHeroSendMessage.ProtectInfoSubMessage uph = new updateProtectHeroSendMessage.ProtectInfoSubMessage();
        uph.UserHeroID = userheroid;
        uph.IsProtect = heros.Where(hero => hero.guid == userheroid).First().isProtect;
        message.ProtectInfo.Add(uph);
      }
      return message;
    }

    public static IEnumerator UpdateProtectHero(UnityAction<APIResult> _finishedCallBack, List<long> _heroIds)
    {
      updateProtectHeroSendMessage message = makeUpdateProtectHeroSendMessage(_heroIds);
      yield return callWebSocket(APIConst.API.UpdateProtectHero, message, _finishedCallBack);
    }

    #region Map

    /// <summary>
    /// Sends the same protect message without waiting, and the callback gets null immediately.
    /// </summary>
    public static void UpdateProtectHeroNoWait(UnityAction<APIResult> _finishedCallBack, List<long> _heroIds)
    {
      updateProtectHeroSendMessage message = makeUpdateProtectHeroSendMessage(_heroIds);
      callWebSocketNoResponse(APIConst.API.UpdateProtectHero, message, _finishedCallBack);
    }

    #endregion

    /// <summary>
    /// A present demo object is primed for new-hero events before the summary is requested.
    /// </summary>
    public static IEnumerator GetHeroSummary(UnityAction<APIResult> _finishedCallBack)
    {
      if (GameManager.getInstance.demo != null)
      {
        GameManager.getInstance.demo.setCommunication(DemoInvokeUtility.DemoKind.NewHero);
      }

      yield return callWebSocket(APIConst.API.GetHeroSummary, null, _finishedCallBack);
    }

    public static IEnumerator GetUserItemList(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.GetUserItemList, null, _finishedCallBack);
    }

    /// <summary>
    /// Sends a user item id together with the id of the target it is used on.
    /// </summary>
    public static IEnumerator UseItem(UnityAction<APIResult> _finishedCallBack, long _useritemid, long _target)
    {
      UseItemSendMessage message = new UseItemSendMessage();
      message.UserItemID = _useritemid;
      message.TargetID = _target;
      yield return callWebSocket(APIConst.API.UseItem, message, _finishedCallBack);
    }

    public static IEnumerator GetShopItem(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.GetShopItem, null, _finishedCallBack);
    }

    /// <summary>
    /// Identifies the purchase by shop id and shop item id, with _num as the quantity.
    /// </summary>
    public static IEnumerator SendItemBuy(UnityAction<APIResult> _finishedCallBack, string _shopid, string _shopitemid, int _num)
    {
      SendItemBuySendMessage message = new SendItemBuySendMessage();
      message.ShopID = _shopid;
      message.ShopItemID = _shopitemid;
      message.Num = _num;
      yield return callWebSocket(APIConst.API.SendItemBuy, message, _finishedCallBack);
    }


    public static IEnumerator GetGiftData(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.GetGiftData, null, _finishedCallBack);
    }

    /// <summary>
    /// The gift id list is sent exactly as the caller passed it.
    /// </summary>
    public static IEnumerator OpenGift(UnityAction<APIResult> _finishedCallBack, List<long> _gifts)
    {
      OpenGiftSendMessage message = new OpenGiftSendMessage();
      message.GiftIDs = _gifts;
      yield return callWebSocket(APIConst.API.OpenGift, message, _finishedCallBack);
    }

    public static IEnumerator GetNewsList(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.GetNewsList, null, _finishedCallBack);
    }

    public static IEnumerator GetNewsDetail(UnityAction<APIResult> _finishedCallBack, string _newsID)
    {
      BasicSendMessage message = new BasicSendMessage(_newsID);
      yield return callWebSocket(APIConst.API.GetNewsDetail, message, _finishedCallBack);
    }

    public static IEnumerator ReadNews(UnityAction<APIResult> _finishedCallBack, string _newsID)
    {
      BasicSendMessage message = new BasicSendMessage(_newsID);
      yield return callWebSocket(APIConst.API.ReadNews, message, _finishedCallBack);
    }

    /// <summary>
    /// Sends a freshly constructed, default LoginBonusSendMessage rather than a null message.
    /// </summary>
    public static IEnumerator GetLoginbonus(UnityAction<APIResult> _finishedCallBack)
    {
      LoginBonusSendMessage message = new LoginBonusSendMessage();
      yield return callWebSocket(APIConst.API.GetLoginbonus, message, _finishedCallBack);
    }

    public static IEnumerator GetCurrentPurchaseTransaction(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.GetCurrentPurchaseTransaction, null, _finishedCallBack);
    }

    /// <summary>
    /// Sends the shop product id to the server. The server's reply comes back through the callback
    /// as an APIResult.
    /// </summary>
    public static IEnumerator StartPurchase(UnityAction<APIResult> _finishedCallBack, string shopProductId)
    {
      StartPurchaseSendMessage message = new StartPurchaseSendMessage();
      message.ShopProductID = shopProductId;
      yield return callWebSocket(APIConst.API.StartPurchase, message, _finishedCallBack);
    }

    /// <summary>
    /// Cancels one transaction, identified by its purchase token.
    /// </summary>
    public static IEnumerator CancelPurchase(UnityAction<APIResult> _finishedCallBack, string purchaseToken)
    {
      CancelPurchaseSendMessage message = new CancelPurchaseSendMessage();
      message.PurchaseToken = purchaseToken;
      yield return callWebSocket(APIConst.API.CancelPurchase, message, _finishedCallBack);
    }

    public static IEnumerator CancelAllPurchase(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.CancelAllPurchase, null, _finishedCallBack);
    }

    public static IEnumerator CommitPurchase(UnityAction<APIResult> _finishedCallBack, string purchaseToken)
    {
      CommitPurchaseSendMessage message = new CommitPurchaseSendMessage();
      message.PurchaseToken = purchaseToken;

      yield return callWebSocket(APIConst.API.CommitPurchase, message, _finishedCallBack);
    }

    /// <summary>
    /// Sends the store receipt and its signature alongside the purchase token.
    /// </summary>
    public static IEnumerator CheckReceipt(UnityAction<APIResult> _finishedCallBack, string purchaseToken, string receipt, string signature)
    {
      CheckReceiptSendMessage message = new CheckReceiptSendMessage();
      message.PurchaseToken = purchaseToken;
      message.Receipt = receipt;
      message.Signature = signature;

      yield return callWebSocket(APIConst.API.CheckReceipt, message, _finishedCallBack);
    }

    public static IEnumerator GetSupportInfo(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.GetSupportInfo, null, _finishedCallBack);
    }

    public static IEnumerator RequestFriend(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.RequestFriend, null, _finishedCallBack);
    }

    public static IEnumerator AgreeFriend(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.AgreeFriend, null, _finishedCallBack);
    }

    public static IEnumerator ShowSupport(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.ShowSupport, null, _finishedCallBack);
    }

    public static IEnumerator HomeInfo(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.HomeInfo, null, _finishedCallBack);
    }

    public static IEnumerator GetFriendList(UnityAction<APIResult> _finishedCallBack)
    {
      yield return callWebSocket(APIConst.API.Ping, null, _finishedCallBack);
    }
  }
}
