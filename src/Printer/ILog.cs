namespace PritaVan.Printer
{
	/// <summary>
	/// ILog
	/// </summary>
	public interface ILog
	{
		/// <summary>
		/// LogEvent
		/// </summary>
		/// <param name="stEvent"></param>
		void LogEvent(string stEvent);
	}
}
