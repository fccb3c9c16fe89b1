/*
 * Shared callback signatures for lection load and search, plus MessageType severities given to
 * AppendMessage and ThreadType work kinds.
 */
using LectionEncoder2.MODI;
using LectionEncoder2.WME;

namespace LectionEncoder2
{
	public delegate void LectionLoadHandler (string LectionType, string UssfMenuFilePath);
	public delegate void LectionSearchHandler (string LectionType, int [] Numbers);

	public enum MessageType
	{
		Ok,
		Information,
		Warning,
		Error
	}

	public enum ThreadType
	{
		Build,
		Compress
	}
}
