/// <summary>
/// Told when a CWebApiUserData call has ended.
/// </summary>
public interface CWebApiUserDataDelegate
{
	void Complete(int _error_code, CWebApi.CSendData _send_data, bool _download_flag);
}
