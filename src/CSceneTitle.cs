/*
 * Runs the title screen as a per-frame state machine. _Start loads the title sounds, starts the
 * fade-in and sets FADE_WAIT; _Update then branches on m_UpdateState each frame, and a finished
 * touch moves the scene on. If the local play-status file loads, a tap leads through the product
 * ID fetch and the purchase check to ChangeScene, which reads that file to pick the next scene. If
 * the file does not load, the scene requests RESTORE_ALL_DATA and then INIT_GAME. Complete is the
 * web API callback that moves the waiting states on after a successful call.
 */
using UnityEngine;
using System.Collections;

public class CSceneTitle : CSceneBase, CWebApiUserDataDelegate
{
   /// <summary>
   /// Title BGM number set in the inspector; SoundInit loads it and _Start plays it.
   /// </summary>
   [SerializeField]
   private int TITLE_BGM_NO;		// タイトルBGM

   [SerializeField]
   private int TITLE_START_SE_NO;		// スタート時SE

   //! 変更軸ディレイタイマー
   private int m_AddonCheckTimer;

   //! 初期設定を終わらせるフラグ
   private bool m_InitCheckflag;

   // シーケンスの状態
   private enum eSCENETITLE_UPDATE_STATE
   {
		/// <summary>
		/// _Update does nothing in this state.
		/// </summary>
		GET_UUID_WAIT,    ///< 新規のUUID待ち
	   FADE_WAIT,        ///< 演出終了の待ち
		TOUCH_CHECK,          ///< タッチ
      NOT_PLAYER_DATA,  ///< プレイヤーデータがなかった時
      ADDON_CHECK,      ///< Google課金チェック
      PRODUCT_ID_GET,   ///< プロダクトIDのサーバー取得
      ADDON_END_CHECK,  ///< Google課金終了後の処理	   

      CHANGE_SCENE,     ///< シーン遷移
      
      APICALL_RESTORE_ALL_DATA_WAIT,	// プレイヤーデータ存在チェック、WebAPI通信
      APICALL_INIT_GAME,				// サーバデータをクライアントデータに変換する処理、WebAPI通信
      APICALL_INIT_GAME_WAIT,			// サーバデータをクライアントデータに変換する処理
      /// <summary>
      /// _Update has no case for this state, so the scene idles until
      /// OnPopupNoareSubscriptionsSupported returns it to ADDON_CHECK.
      /// </summary>
      REINIT_POPUP_WAIT, 				// GoogleのRestoreAPIが動かない時のポップアップ
      APICALL_PLAY_SCENARIO,			// プレイヤーのロケーション完了済みか取得処理、WebAPI通信
      APICALL_PLAY_ADV,					//!< ADV
	  REREGIST_WAIT,	//< 査定リージョンの更新中

   }
   
   // フェード演出 
   private const float SOUND_FADE_TIME = 500f;

   //! 課金チェックウェイト時間
   private const int ADDON_CHECK_WAIT_TIME = 60;

   // シーケンス
	private eSCENETITLE_UPDATE_STATE m_UpdateState;

    //! プロスセスステータス初期名称
    private const int PROGRESS_STATUS_INIT_NAME = 1;

    //! プロセスステータス プロローグ終了
    private const int PROGRESS_STATUS_PROLOGUE_END = 8;

	/// <summary>
	/// Initialises the add-on, the download revision data and the filters, and removes any
	/// TAB_DISP_OFF entry waiting for this scene. It then sets FADE_WAIT so _Update waits for the
	/// fade-in started here.
	/// </summary>
	protected override void _Start() 
	{
	    CAddOn.Instance.Init();
	    CDownloadList.ResourceRevisionDataLoad();
		CFilterManager.Instance.LoadAll(false);
	   if (m_csmanager.getNextSceneData("TAB_DISP_OFF") != null)
	   {
		   m_csmanager.clearSceneData("TAB_DISP_OFF");
		}
       
      m_InitCheckflag = false;
     
      m_AddonCheckTimer = ADDON_CHECK_WAIT_TIME;

      // サウンド初期化
      if( SoundInit() == true )		// サウンドに必要なデータがアタッチされていたら
      {
         // その他初期化
         if( CSoundManager.LoadCheckCommonBGM( TITLE_BGM_NO ) == true && CSoundManager.LoadCheckCommonSE( TITLE_START_SE_NO ) == true )
         {
            // Skipped when the title BGM is reported as already playing, so reloading Title, as
            // Complete does after INIT_GAME, does not restart the track.
            if( CSoundManager.IsPlayCommonBGM( TITLE_BGM_NO ) == false )
            {
               CSoundManager.PlayCommonBGM( TITLE_BGM_NO );
            }
         }
      }

      // 状態初期化
      m_UpdateState = eSCENETITLE_UPDATE_STATE.FADE_WAIT;
      m_FadeAnimeObj.StartFadeInAnime(CGlobalConfig.FadeTime);

      // When mainrevision has no stored value and LoadInt returns the error code, update_count 0
      // and restore 1 are saved, the same pair OnUUIDReceived writes.
      if (CSaveLoadManager.LoadInt("mainrevision") == CSaveLoadManager.GetErrorCode())
      {
         CSaveLoadManager.Save("update_count", 0);
         CSaveLoadManager.Save("restore", 1);
      }
   }

   // サウンド関連の初期化
   private bool SoundInit()
   {
      // Stays false when no SoundManagerObject is in the scene, and _Start then skips loading
      // checks and playback.
      bool    Result = false;
      
      GameObject Obj = GameObject.Find("SoundManagerObject");
      if( Obj != null )
      {
         CSoundManager.LoadCommonBGM( TITLE_BGM_NO );
         CSoundManager.LoadCommonSE( TITLE_START_SE_NO );

         Result = true;
      }
      return Result;
   }
   
   /// <summary>
   /// Called every frame; states with an empty case, or with no case such as REINIT_POPUP_WAIT,
   /// just wait for Complete or a popup callback.
   /// </summary>
   protected override void _Update() 
	{
      // ステータスによる処理の分岐
      switch (m_UpdateState)
      {
         case eSCENETITLE_UPDATE_STATE.GET_UUID_WAIT:
            break;

         case eSCENETITLE_UPDATE_STATE.FADE_WAIT:		// フェードが終わっているか
            if (m_FadeAnimeObj.IsFadeAnimeEnd() == true)
            {
                m_UpdateState = eSCENETITLE_UPDATE_STATE.TOUCH_CHECK;
            }
            break;

      	case eSCENETITLE_UPDATE_STATE.TOUCH_CHECK:
			TouchCheck();
            break;

      	case eSCENETITLE_UPDATE_STATE.NOT_PLAYER_DATA:
           NotPlayerData();		// ＤＢからリストア
			 break;

      	// With the appmart market the server product list is skipped; other markets stay here,
      	// polling each frame, until getServerProductIDList returns true.
      	case eSCENETITLE_UPDATE_STATE.PRODUCT_ID_GET:
           // プロダクトIDのサーバー取得が終了したら課金チェックへ
           if( CCommonManager.Instance.m_Market == "appmart" )
           {
               m_UpdateState = eSCENETITLE_UPDATE_STATE.ADDON_CHECK;
           }
           else if( CAddOnCheck.Instance.getServerProductIDList() == true )
           {
               m_UpdateState = eSCENETITLE_UPDATE_STATE.ADDON_CHECK;
           }
           break;
         
            case eSCENETITLE_UPDATE_STATE.REREGIST_WAIT:		//査定リージョンの更新中
            break;

         case eSCENETITLE_UPDATE_STATE.ADDON_CHECK:
            //課金のチェック
            CheckOldBuy();
            break;

         // AddOnEndCheck is polled every frame and changes nothing while m_buyendflg or
         // m_buypopupflg is still true.
         case eSCENETITLE_UPDATE_STATE.ADDON_END_CHECK:
            // 課金のチェックが終了したらシーン変更
            AddOnEndCheck();
            break;
         case eSCENETITLE_UPDATE_STATE.CHANGE_SCENE:
            break; 
         case eSCENETITLE_UPDATE_STATE.APICALL_RESTORE_ALL_DATA_WAIT:
            break; 

         case eSCENETITLE_UPDATE_STATE.APICALL_INIT_GAME:		// サーバデータをクライアントデータへ変換処理
             // The call is made once and the state moves to the wait state at once, so the next
             // frame does not send it again; Complete then changes scene.
             CWebApiUserData.Instance.ApiCall(this, CWebApiUrl.eTYPE.INIT_GAME, null);
             m_UpdateState = eSCENETITLE_UPDATE_STATE.APICALL_INIT_GAME_WAIT;
            break;

      	case eSCENETITLE_UPDATE_STATE.APICALL_INIT_GAME_WAIT:
       	break;
         }      
	}

   /// <summary>
   /// Requests a full restore; a successful reply makes Complete set APICALL_INIT_GAME, whose reply
   /// reloads the Title scene.
   /// </summary>
   void NotPlayerData()
   {
      CWebApiUserData.Instance.ApiCall(this, CWebApiUrl.eTYPE.RESTORE_ALL_DATA, null);
      m_UpdateState = eSCENETITLE_UPDATE_STATE.APICALL_RESTORE_ALL_DATA_WAIT;
   }

   /// <summary>
   /// Reacts only when the first touch reaches the Ended phase, that is when the finger lifts.
   /// </summary>
   void TouchCheck()
   {
      // タッチ
      if( Input.touchCount > 0 )
      {
         TouchPhase   FirstTouchPhase = Input.GetTouch(0).phase;
         if( FirstTouchPhase == TouchPhase.Ended )
         {
			CSoundManager.PlayCommonSE( TITLE_START_SE_NO );

			if (IsGetPlayerStatus() == true)		// プレイヤーデータがあるかどうか
			{
				// Setting the flag to true makes CheckOldBuy, on markets other than appmart, start
				// a new purchase check instead of ending at once.
				CAddOn.Instance.setBuyEndFlg(true);
				m_UpdateState = eSCENETITLE_UPDATE_STATE.PRODUCT_ID_GET;
			}
			else
			{
				NotPlayerData();
			}
         }
      }
   }

   // 課金チェック終了後の処理
   void AddOnEndCheck()
   {
      // ポップアップがなかった場合はシーン変更へ進める
      if( CAddOn.Instance.m_buyendflg == false && CAddOn.Instance.m_buypopupflg == false)
      {
         // プレイヤーの査定地域がiPhone・Android間で違い、かつ端末を乗り換えた時データが上書きされていたらプレイヤーに教える
         if (CCommonManager.Instance.m_InstallationSource != CCommonManager.Instance.m_PreviousMarket)
         {
             // The state is set before the call; Complete's REREGIST case then saves
             // previous_market and calls ChangeScene.
             m_UpdateState = eSCENETITLE_UPDATE_STATE.REREGIST_WAIT;
             CWebApiUserData.Instance.ApiCall(this, CWebApiUrl.eTYPE.REREGIST, null);
         }
            else
            {
                // The markets match, so the install source becomes the current market and the
                // scene changes at once.
                CCommonManager.Instance.m_Market = CCommonManager.Instance.m_InstallationSource;
                ChangeScene();
            }
      }
   }

   // シーン遷移
   void ChangeScene()
   {
      // タイトル画面入力キャンセル
      GameObject TextureObject = GameObject.Find("StartTexture");
      // Puts the blinking start texture back to full opacity before leaving the title.
      TextureObject.GetComponent<CStartTextureAnime>().AnimeReset();
        
        CheckPlayerStatus();
   }


    // プレイヤーデータがあるかどうか
    void CheckPlayerStatus()
    {
        // Assumes the status file exists and holds both integer keys; IsGetPlayerStatus only
        // checked that it loads.
        string _Key = "player.play_status/header.json";
        string _data = CFileManager.LoadObject(_Key, true);
        Hashtable decoded = CJsonmap.getData(_data);

        // Both direct casts need the values to be stored as boxed int.
        int param1 = (int)decoded["player_status"];
        int param2 = (int)decoded["progress_status"];

        Debug.Log("player_status: " + param1);
        Debug.Log("progress_status: " + param2);

        // player_status 1 leads to LocalTakeOver whatever progress_status holds.
        if(param1 == 1)
        {
            m_csmanager.NextSceneFadeAnime("LocalTakeOver", 0.17f, false, false, string.Empty);
        }
        // progstatsプロダクトステータスによる処理の分岐
        else if ((param2 & PROGRESS_STATUS_PROLOGUE_END) != 0)
        {
            // The prologue-end bit (8) is tested before the name bit (1): progress_status 9 goes
            // to MyPage, 1 to scenario B, and 0 or 2 to scenario A.
            Debug.Log("to mypage: " + param2);
            m_csmanager.NextSceneFadeAnime("MyPage", 0.17f, false, false, string.Empty);            
        }
       else if ((param2 & PROGRESS_STATUS_INIT_NAME) != 0)
        {
           //本編ロケ後　
            // セーブ先ディレクトリを全削除
            CAdventureSaveLoadManager.DeleteAllSaveData();
            Hashtable Param = new Hashtable();
            // The target key is "prologescenario.B." plus the game key; Complete takes no state
            // action on PLAY_SCENARIO and only runs any pending web API command.
            Param.Add(CWebApiUserData.APIKEY_NAME_TARGET_KEY, "prologescenario.B." + CGlobalConfig.GameKey);
            CWebApiUserData.Instance.ApiCall(this, CWebApiUrl.eTYPE.PLAY_SCENARIO, Param);
         } 
        else 
        {   //プロローグ
            // セーブ先ディレクトリを全削除
            CAdventureSaveLoadManager.DeleteAllSaveData();
            Hashtable Param = new Hashtable();
            Param.Add(CWebApiUserData.APIKEY_NAME_TARGET_KEY, "prologescenario.A." + CGlobalConfig.GameKey);
            CWebApiUserData.Instance.ApiCall(this, CWebApiUrl.eTYPE.PLAY_SCENARIO, Param);
        }

        
        // CHANGE_SCENE has an empty case, so _Update does nothing more once the next step is
        // chosen.
        m_UpdateState = eSCENETITLE_UPDATE_STATE.CHANGE_SCENE;
    }


    /// <summary>
    /// Only checks that the file loads to a non-null string; its contents are parsed later in
    /// CheckPlayerStatus.
    /// </summary>
    bool IsGetPlayerStatus()
    {
        string _Key = "player.play_status/header.json";
        string _data = CFileManager.LoadObject(_Key, false);

        if (_data == null)
        {
            return false;
        }

        return true;
    }


   //--------------------------------------------
   // 課金処理
   //--------------------------------------------
   private void CheckOldBuy()
   {
      // For appmart both purchase flags are cleared and the state goes straight to
      // ADDON_END_CHECK, so AddOnEndCheck's condition holds on the next frame.
      if( CCommonManager.Instance.m_Market == "appmart" )
      {
         if( CAddOn.Instance.m_buyendflg == true )
         {
            CAddOn.Instance.setBuyEndFlg( false );
         }
         if( CAddOn.Instance.m_buypopupflg == true )
         {
            CAddOn.Instance.m_buypopupflg = false;
         }
         m_UpdateState = eSCENETITLE_UPDATE_STATE.ADDON_END_CHECK;
      }
      else
      {
         // もし以前課金チェックが終わっていたら終了処理をさせる
         if( CAddOn.Instance.m_buyendflg == false )
         {
            // 課金チェックの制限時間終了処理
            CAddOnCheck.Instance.callTimeOutStop();


            // A false m_buyendflg means the check has finished, so its time limit is stopped and
            // the end handling runs.
            m_UpdateState = eSCENETITLE_UPDATE_STATE.ADDON_END_CHECK;
         }
         else
         {
            // 課金チェック終了フラグが立っていなかったら新規で課金チェックを始める
            // Googleだったらここが処理を開始
            if( m_InitCheckflag == false && GoogleIAB.areSubscriptionsSupported() && GoogleIABEventListener.Instance.m_iabsupport == GoogleIABEventListener.IAB_SPSTATE.UNINIT )
            {
               // Set first, and m_buyendflg is set true just below, so later frames in ADDON_CHECK
               // start nothing new and wait until m_buyendflg reads false.
               m_InitCheckflag = true;
          
               // 課金チェックの制限時間計算
               CAddOnCheck.Instance.callTimeOutCheck();

               // popupcountレジューム
               CAddOnCheck.Instance.resetPopupCount();

               // 復帰に使った課金ファイルを引数に設定する
               int _receiptfactor = ReceiptSyori.ReceiptManager.Instance.getFactor();
               int _buyaddon = CSaveLoadManager.LoadInt("buyaddon");
               bool _datacheckflag = false;
               CAddOn.Instance.setBuyEndFlg(true);
               // With a positive receipt factor the inventory is queried with the product ID list
               // and the stored buyaddon value is checked against the android receipt; otherwise
               // dataCheck gets 1 and null.
               if(_receiptfactor>0)
               {
                  GoogleIAB.queryInventory( CAddOn.Instance.getProductIDList() );

                  _datacheckflag = CAddOnCheck.Instance.dataCheck(_buyaddon, ReceiptSyori.ReceiptManager.Instance.getData(1, "android_receipt"));

               }
               else
               {
                  _datacheckflag = CAddOnCheck.Instance.dataCheck(1, null);
               }
            }
            else if( GoogleIAB.areSubscriptionsSupported() == false && (GoogleIABEventListener.Instance.m_iabsupport == GoogleIABEventListener.IAB_SPSTATE.DISABLE || GoogleIABEventListener.Instance.m_iabsupport == GoogleIABEventListener.IAB_SPSTATE.CONNECT_FAILED))
            {
               // The state changes before the popup opens, so CheckOldBuy does not run again while
               // it is showing.
               m_UpdateState = eSCENETITLE_UPDATE_STATE.REINIT_POPUP_WAIT;
            
               CPopup Popup = new GameObject().AddComponent<CPopup>();
               Popup.PopupID = 1;
               Popup.OnButtonPressed = this.OnPopupNoareSubscriptionsSupported;
               Popup.CreatePopup(CPopup.eWINDOW_TYPE.NORMAL, CPopup.eTITLE_TYPE.confirm, 615, "GooglePlayにアクセスできません。\n端末の[設定]⇒[アカウント]よりGoogleアカウントを登録ください。", CPopup.eBUTTON_TYPE.OK, CPopup.eBUTTON_TYPE.none);
            }
         }
      }
   }

   //--------------------------------------------
   // データ通信が終了した時の処理(CWebApiUserData用)
   //--------------------------------------------
   public void Complete(int _error_code, CWebApi.CSendData _send_data, bool _download_flag)
   {
      // Only the success path moves the state on; after any successful call a pending web API
      // command, if one exists, is run.
      if (_error_code == 0)
      {
         switch (_send_data.m_type)
         {
            case CWebApiUrl.eTYPE.RESTORE_ALL_DATA:  // プレイヤー存在チェック
                  m_UpdateState = eSCENETITLE_UPDATE_STATE.APICALL_INIT_GAME;
                  break;  

            case CWebApiUrl.eTYPE.INIT_GAME:      // サーバ⇒クライアントデータ
               m_UpdateState = eSCENETITLE_UPDATE_STATE.CHANGE_SCENE;
               // Leaves through a fresh load of the Title scene, so _Start runs again.
               m_csmanager.NextSceneFadeAnime("Title", CGlobalConfig.FadeTime, false, false, string.Empty);
               break;
         // プレイヤーの査定リージョンの変更(iPhone⇔Android)

           case CWebApiUrl.eTYPE.REREGIST:
                  // Records the install source as previous_market and adopts it as the current
                  // market, matching the equal-market path in AddOnEndCheck.
                  CSaveLoadManager.Save("previous_market", CCommonManager.Instance.m_InstallationSource);
                  CCommonManager.Instance.m_Market = CCommonManager.Instance.m_InstallationSource;
           
                  ChangeScene();
               break;

            case CWebApiUrl.eTYPE.PLAY_SCENARIO:   //連携シナリオ
               break;
         }

         if( CWebApiCommand.Instance.CommandActionCheck() != CWebApiCommand.eCOMMAND_ACTION.NONE )
         {
            CWebApiCommand.Instance.CommandAction();
         }
      }
      else
      {
         // Every listed type just breaks on error, so m_UpdateState keeps its wait state, for
         // example APICALL_INIT_GAME_WAIT.
         switch (_send_data.m_type)
         {
            case CWebApiUrl.eTYPE.INIT_GAME:     
            case CWebApiUrl.eTYPE.RESTORE_ALL_DATA:    
               break;
            case CWebApiUrl.eTYPE.PLAY_SCENARIO:    
               break;
         }
      }
   }

   private void OnPopupNoareSubscriptionsSupported(CPopup popup, int index)
   {
      // Destroys the popup, restarts the add-on, and returns to ADDON_CHECK so CheckOldBuy tries
      // again.
      Destroy( popup.gameObject );
      CAddOn.Instance.ReInit();
      m_UpdateState = eSCENETITLE_UPDATE_STATE.ADDON_CHECK;
   }

   //--------------------------------------------
   // UUIDの取得終了
   //--------------------------------------------
   private void OnUUIDReceived(string uuid)
   {
      // Goes back to FADE_WAIT, so _Update waits for the fade and then a touch, and saves the
      // values that force a master update and a restore.
      m_UpdateState = eSCENETITLE_UPDATE_STATE.FADE_WAIT;
      CSaveLoadManager.Save("update_count", 0);      // 強制的にマスタを更新させる
      CSaveLoadManager.Save("restore", 1);            // 復帰処理を動かす
      CSaveLoadManager.Save("uuid", uuid);
   }
}
