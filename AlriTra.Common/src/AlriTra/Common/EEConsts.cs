using System;
using System.Text;

namespace AlriTra.Common
{
	/// <summary>
	/// Constants and range checks shared by the service, the admin and the data layer.
	/// </summary>
	public static class EEConsts
	{
		/// <summary>Key and IV of the older Rijndael password format.</summary>
		public static readonly byte[] RijndaelKey = Encoding.ASCII.GetBytes("AtcRijndaelKey16");
		public static readonly byte[] RijndaelIv = Encoding.ASCII.GetBytes("AtcRijndaelIv016");

		/// <summary>The charger shutdown delay is 0 (off) or 30 to 600 seconds.</summary>
		public static bool IsChargerShutdownDelayValid(int seconds)
		{
			return seconds == 0 || (seconds >= 30 && seconds <= 600);
		}

		/// <summary>The overdue-tool time is 0 (off) or at least 10 minutes.</summary>
		public static TimeSpan IssuedToolPastDueTimelengthValidate(TimeSpan length)
		{
			if (length <= TimeSpan.Zero)
				return TimeSpan.Zero;
			return length < TimeSpan.FromMinutes(10) ? TimeSpan.FromMinutes(10) : length;
		}

		/// <summary>The same check on a length in minutes.</summary>
		public static int IssuedToolPastDueTimelengthValidate(int minutes)
		{
			return (int)IssuedToolPastDueTimelengthValidate(TimeSpan.FromMinutes(minutes)).TotalMinutes;
		}
	}
}
