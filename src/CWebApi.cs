/*
 * The constructor starts the POST at once. It copies the params, adds uuid from PlayerPrefs and
 * the installation source as market, and sends them as JSON to the type's URL. The caller polls
 * IsEnd and, once it is true, calls GetErrorCode, which parses the answer into
 * m_send_data.m_result.
 */
using UnityEngine;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

/// <summary>
/// One API call: a POST of the saved uuid, the market and the params; the JSON answer.
/// </summary>
public class CWebApi
{
	public class CSendData
	{
		public CWebApiUrl.eTYPE m_type;
		public Hashtable m_params;
		public Hashtable m_result;
	}

	//! 通信できなかった時のエラーコード
	public const int ERROR_CONNECT = -1;

	private static HttpClient m_Client = new HttpClient();

	public CSendData m_send_data;
	private Task<string> m_Task;

	public CWebApi(CWebApiUrl.eTYPE type, Hashtable param)
	{
		m_send_data = new CSendData { m_type = type, m_params = param };
		// Cloned so adding uuid and market leaves the caller's table unchanged; Complete reads
		// that table back as m_params.
		Hashtable body = param == null ? new Hashtable() : (Hashtable)param.Clone();
		body["uuid"] = PlayerPrefs.GetString("uuid");
		body["market"] = CCommonManager.Instance.m_InstallationSource;
		m_Task = Post(CWebApiUrl.GetUrl(type), JsonSerializer.Serialize(body));
	}

	private static async Task<string> Post(string url, string json)
	{
		HttpResponseMessage response = await m_Client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));
		response.EnsureSuccessStatusCode();
		return await response.Content.ReadAsStringAsync();
	}

	public bool IsEnd()
	{
		return m_Task.IsCompleted;
	}

	// 終了後に呼ぶ: 0 が正常
	public int GetErrorCode()
	{
		// A faulted or cancelled task, including a non-success HTTP status from
		// EnsureSuccessStatusCode, gives ERROR_CONNECT and leaves m_result null.
		if (m_Task.Status != TaskStatus.RanToCompletion)
		{
			return ERROR_CONNECT;
		}
		m_send_data.m_result = CJsonmap.getData(m_Task.Result);
		// The cast needs a whole number, which CJsonmap gives as int.
		return (int)m_send_data.m_result["error_code"];
	}
}
