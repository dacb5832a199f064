/*
 * Shows a web view for the URL the scene manager supplies and holds the fade-in until the page has
 * loaded and a set wait has passed. _Start builds the view through InitWebView and sets FADE_WAIT;
 * _Update calls FadeWait each frame, which then unlocks web view commands, starts the fade and
 * switches to URL_COMMAND_ACTION, where CommandAction runs every frame.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// CWebViewRoomテンプレートクラス.
/// </summary>
public class CSceneWebViewRoom : CSceneBase
{
    // シーケンスの状態
    private enum eSCENE_UPDATE_STATE
    {
        FADE_WAIT, // 演出終了の待ち
        URL_COMMAND_ACTION, // 反応終了待ち
    }
   
    /// <summary>
    /// Counts frames only after the page reports loaded; it starts at 0.
    /// </summary>
    private int m_fade_wait_count;
    
    // シーケンス
    private eSCENE_UPDATE_STATE m_UpdateState;

    protected override void _Start()
    {
        InitWebView();

        m_UpdateState = eSCENE_UPDATE_STATE.FADE_WAIT;
    }
 
    protected override void _Update()
    {
        // ステータスによる処理の分岐
        switch (m_UpdateState)
        {
            case eSCENE_UPDATE_STATE.FADE_WAIT:
                FadeWait();
               break;

            case eSCENE_UPDATE_STATE.URL_COMMAND_ACTION:
                CommandAction();
                break;
        }
    }

    private void FadeWait()
    {
        if (CWebView.Instance.CheckOnLoad(0) == true)
        {
            // The count is cast to float before dividing, so 45 frames at a FrameRate of 30 give
            // 1.5 seconds; the fade starts only when this is strictly above
            // WebViewSceneFadeWaitTime.
            float wait_time = (float)m_fade_wait_count / CGlobalConfig.FrameRate;
            if (CGlobalConfig.WebViewSceneFadeWaitTime < wait_time)
            {
                m_UpdateState = eSCENE_UPDATE_STATE.URL_COMMAND_ACTION;
                // Web view commands stay locked until the fade starts, and CommandAction runs only
                // from this point on.
                CWebView.Instance.IsCommandLock = false;
                m_FadeAnimeObj.StartFadeInAnime(CGlobalConfig.FadeTime, m_csmanager.FadeHeaderType, m_csmanager.FadeFooterType, 0f, 0f);
            }
            else
            {
                m_fade_wait_count++;
            }
        }
    }

    void InitWebView()
    {
        // WebViewのURLを生成
        string url = m_csmanager.SceneURL;
        // Relative URLs lose their first character before being joined to url_web, so "/room"
        // becomes url_web plus "room".
        if (!url.StartsWith("http"))
        {
            url = CWebApiUrl.url_web + url.Remove(0, 1);
        }
        // The common keys are added after the base URL is settled, so they apply to both absolute
        // and relative URLs.
        url = CWebViewMakeURL.Instance.AddCommonKey(url);

        // ヘッダー・タブを更新する
        string scene_name = m_csmanager.GetSceneName();
        CCommonManager.Instance.UpdateView(scene_name);
        CCommonManager.Instance.SetCurrentScene(scene_name);

        // WebViewのタイトル・ヘッダー・タブを更新する
        string scene_title = m_csmanager.SceneTitle;
        string scene_header = m_csmanager.SceneHeader;
        string scene_tab = m_csmanager.SceneTab;
        CCommonManager.Instance.SetData(scene_name, scene_header, scene_title, scene_tab);

        // 共通コンテンツの設定(有りなしのみ)を反映する
        CCommonManager.Instance.SetCurrentScene(scene_name);

        //　確実にProgressBarを消したいので、ここを明示的なコードにしています
        CCommonManager.eCOMMON_HEADER_TYPE header_type = CCommonManager.Instance.GetHeaderType();
        CCommonManager.eCOMMON_FOOTER_TYPE footer_type = CCommonManager.Instance.GetFooterType();

        // WebViewを生成
        Debug.Log("webroom webview_url: " + url);
        // The header and footer types are read just above and passed in directly.
        CWebView.Instance.CreateByType(url, header_type, footer_type, true, null);
    }
}
