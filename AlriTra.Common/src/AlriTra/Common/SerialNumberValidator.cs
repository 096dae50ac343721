using System;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace AlriTra.Common
{
	/// <summary>
	/// Hardware revisions of the cabinet electronics (part of the serial number).
	/// </summary>
	public enum DeviceHardwareRevisions
	{
		RevA,
		RevB,
		RevC,
	}

	/// <summary>
	/// What a serial number says about the cabinet's hardware.
	/// </summary>
	public class HardwareConfigurationValues
	{
		public DeviceHardwareTypes HardwareType { get; set; }
		public ChargerConfig ChargerConfig { get; set; }
		public DeviceHardwareRevisions HardwareRevision { get; set; }
	}

	/// <summary>
	/// Builds (key by key, as the kiosk's serial number keyboard enters it), checks and parses cabinet
	/// serial numbers. Format: a hardware letter (T toolbox, R RFID toolbox, L locker, C tool crib), two digits
	/// giving the charger configuration flags, a revision letter (A, B, C), then at least four digits of
	/// unit number; for example T00A10234.
	/// </summary>
	public class SerialNumberValidator : INotifyPropertyChanged
	{
		private const int MaxLength = 16;
		private static readonly Regex Format = new Regex("^([TRLC])([0-9]{2})([ABC])([0-9]{4,})$");

		private string mSerialNumber = string.Empty;

		public event PropertyChangedEventHandler PropertyChanged;

		public string SerialNumber
		{
			get { return mSerialNumber; }
			private set
			{
				mSerialNumber = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SerialNumber"));
			}
		}

		public void AddNext(string character)
		{
			if (!string.IsNullOrEmpty(character) && mSerialNumber.Length < MaxLength)
				SerialNumber = mSerialNumber + character.ToUpperInvariant();
		}

		public void RemoveChar()
		{
			if (mSerialNumber.Length > 0)
				SerialNumber = mSerialNumber.Substring(0, mSerialNumber.Length - 1);
		}

		public static bool IsValidSerialNumber(string serialNumber)
		{
			var match = serialNumber == null ? null : Format.Match(serialNumber);
			return match != null && match.Success && int.Parse(match.Groups[2].Value) <= (int)(ChargerConfig.InternalBattery |
				ChargerConfig.ExternalBatteries | ChargerConfig.ChargerPi | ChargerConfig.Lockboard | ChargerConfig.Locker);
		}

		/// <summary>True when the revision in the entered serial number is the cabinet's own.</summary>
		public bool ValidateHardwareRevision(DeviceHardwareRevisions revision)
		{
			return IsValidSerialNumber(mSerialNumber) && SerialNumberToHardwareConfig(mSerialNumber).HardwareRevision == revision;
		}

		/// <exception cref="ArgumentException">The serial number is not in the format.</exception>
		public HardwareConfigurationValues SerialNumberToHardwareConfig(string serialNumber)
		{
			if (!IsValidSerialNumber(serialNumber))
				throw new ArgumentException("Invalid serial number: " + serialNumber);
			var match = Format.Match(serialNumber);
			return new HardwareConfigurationValues
			{
				HardwareType = HardwareFromLetter(match.Groups[1].Value[0]),
				ChargerConfig = (ChargerConfig)int.Parse(match.Groups[2].Value),
				HardwareRevision = (DeviceHardwareRevisions)(match.Groups[3].Value[0] - 'A'),
			};
		}

		/// <summary>The model part of the serial number (hardware, charger flags, revision); empty when invalid.</summary>
		public static string GetModelDescription(string serialNumber)
		{
			if (!IsValidSerialNumber(serialNumber))
				return string.Empty;
			var config = new SerialNumberValidator().SerialNumberToHardwareConfig(serialNumber);
			return string.Format("{0} {1} {2}", serialNumber.Substring(0, 4), config.ChargerConfig, config.HardwareRevision);
		}

		private static DeviceHardwareTypes HardwareFromLetter(char letter)
		{
			switch (letter)
			{
				case 'R': return DeviceHardwareTypes.RFID_Toolbox;
				case 'L': return DeviceHardwareTypes.Locker;
				case 'C': return DeviceHardwareTypes.Tool_Crib;
				default: return DeviceHardwareTypes.Toolbox;
			}
		}
	}
}
