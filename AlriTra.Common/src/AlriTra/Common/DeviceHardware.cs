/*
 * Static helpers that decide what a device hardware type supports and turn hardware and detection
 * types into display text for the current UI culture.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Globalization;
using Common.Resources;

namespace AlriTra.Common
{
	public static class DeviceHardware
	{
		public static bool HasDrawers( DeviceHardwareTypes type )
		{
			return type == DeviceHardwareTypes.Toolbox ||
				type == DeviceHardwareTypes.RFID_Toolbox;
		}

		public static bool CanManuallyAddInventoryItem( DeviceHardwareTypes type )
		{
			return type == DeviceHardwareTypes.Locker;
		}

		public static string ConvertToLocalizedString( DeviceHardwareTypes type )
		{
			// The enum's registered type converter produces the text, and CurrentUICulture rather
			// than CurrentCulture selects the language.
			return TypeDescriptor.GetConverter( typeof( DeviceHardwareTypes ) ).ConvertToString( null, CultureInfo.CurrentUICulture, type );
		}

		/// <summary>
		/// Matches single values exactly, so a combined flag value, or any other value, reaches the
		/// throw.
		/// </summary>
		public static string ConvertToLocalizedString( DetectionTypeFlags type )
		{
			if( type == DetectionTypeFlags.CameraSystem )
				return GUIStrings.DetectionTypeCameraSystem;
			if( type == DetectionTypeFlags.RFIDSystem )
				return GUIStrings.DetectionTypeRfidSystem;

			throw new NotImplementedException( "Detection Type not yet implemented" );
		}
	}
}
