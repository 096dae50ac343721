/*
 * Reports whether the connected batteries, the UPS battery included, all have distinct serial
 * numbers, and logs a warning when they do not.
 */
using System.Collections.Generic;
using System.Linq;

namespace AlriTra.Common
{
	public static class ChargerStatusExtensions
	{
		public static bool Validate(this ChargerStatus status)
		{
			var list = new List<BatteryStatus> { status.UPS_Status }.Concat( status.BatteryStatuses );

			// Disconnected entries are dropped before grouping, so they never conflict; All stops
			// at the first false, so only the first conflicting serial is logged.
			return list
				.Where( b => b.BatteryState != BatteryState.Disconnected )
				.GroupBy( b => b.SerialNumber )
				.All( grp =>
				{
					if( grp.Count() == 1 )
						return true;

					Log.Write( Log.Type.Warning, string.Format( "Battery SerialNumber Conflict: {0} (x{1})", grp.Key, grp.Count() ) );
					return false;
				} );
		}
	}
}
