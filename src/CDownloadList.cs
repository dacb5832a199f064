using System.Collections;

/// <summary>
/// The resource revisions the game has downloaded.
/// </summary>
public class CDownloadList
{
	private const string REVISION_FILE = "resource_revision.json";

	public static Hashtable m_ResourceRevision;

	public static void ResourceRevisionDataLoad()
	{
		string data = CFileManager.LoadObject(REVISION_FILE, false);
		m_ResourceRevision = data == null ? new Hashtable() : CJsonmap.getData(data);
	}
}
