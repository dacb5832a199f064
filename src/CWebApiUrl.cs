/// <summary>
/// The server's base URLs and the path of each API.
/// </summary>
public class CWebApiUrl
{
	public static string url_web = "http://localhost:8080/";
	public static string url_api = "http://localhost:8080/api/";

	public enum eTYPE
	{
		RESTORE_ALL_DATA,
		INIT_GAME,
		REREGIST,
		PLAY_SCENARIO,
		PRODUCT_ID_LIST,
		PURCHASE,
	}

	public static string GetUrl(eTYPE type)
	{
		return url_api + type.ToString().ToLower();
	}
}
