/*
 * ApiCall queues a CWebApi request with the delegate to tell. Each Update removes every call that
 * has ended. On error code 0 it writes each entry of the answer's files table to disk and sets the
 * answer's command in CWebApiCommand. Then it calls the delegate's Complete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Calls the server for the player's data; checks each call every frame and tells its delegate.
/// </summary>
public class CWebApiUserData : CSingleton<CWebApiUserData>
{
	public const string APIKEY_NAME_TARGET_KEY = "target_key";

	private List<KeyValuePair<CWebApiUserDataDelegate, CWebApi>> m_Calls = new List<KeyValuePair<CWebApiUserDataDelegate, CWebApi>>();

	public void ApiCall(CWebApiUserDataDelegate _delegate, CWebApiUrl.eTYPE _type, Hashtable _param)
	{
		m_Calls.Add(new KeyValuePair<CWebApiUserDataDelegate, CWebApi>(_delegate, new CWebApi(_type, _param)));
	}

	void Update()
	{
		// Walks a copy so ended calls can be removed inside the loop; calls that Complete adds
		// wait for the next frame.
		foreach (KeyValuePair<CWebApiUserDataDelegate, CWebApi> call in m_Calls.ToArray())
		{
			if (!call.Value.IsEnd())
			{
				continue;
			}
			m_Calls.Remove(call);
			CWebApi.CSendData send_data = call.Value.m_send_data;
			int error_code = call.Value.GetErrorCode();
			Debug.Log("WebApi " + send_data.m_type + " error_code " + error_code);
			bool download_flag = false;
			if (error_code == 0)
			{
				// サーバのデータをクライアントのファイルへ
				Hashtable files = send_data.m_result["files"] as Hashtable;
				if (files != null)
				{
					foreach (DictionaryEntry file in files)
					{
						// For example, a files entry player.play_status/header.json is saved at
						// that path under persistentDataPath.
						CFileManager.SaveObject((string)file.Key, (string)file.Value);
					}
					// True whenever a files table came back, even an empty one.
					download_flag = true;
				}
				// An answer without a command sets NONE, dropping any pending command.
				CWebApiCommand.Instance.SetCommand(send_data.m_result["command"] as string);
			}
			call.Key.Complete(error_code, send_data, download_flag);
		}
	}
}
