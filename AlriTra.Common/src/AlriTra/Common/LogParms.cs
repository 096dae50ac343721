/*
 * Plain container for log-file limits; it applies no defaults or checks.
 */
namespace AlriTra.Common
{
	public class LogParms
	{
		public int MaxLogFiles { get; set; }
		public int DaysToKeepLogFiles { get; set; }
		public int MinLogFiles { get; set; }
		public int MaxLogFileSize { get; set; }
	}
}
