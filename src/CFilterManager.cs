/*
 * Loads filter.json into m_Filters once; later calls keep it unless reload is true, and a missing
 * file gives an empty table.
 */
using System.Collections;

/// <summary>
/// The saved filter data.
/// </summary>
public class CFilterManager : CSingleton<CFilterManager>
{
	private const string FILTER_FILE = "filter.json";

	public Hashtable m_Filters;

	public void LoadAll(bool reload)
	{
		if (m_Filters != null && !reload)
		{
			return;
		}
		string data = CFileManager.LoadObject(FILTER_FILE, false);
		m_Filters = data == null ? new Hashtable() : CJsonmap.getData(data);
	}
}
