/*
 * Carries an updated tool with flags; part number and RFID tag changes also keep their previous
 * values.
 */
namespace ATCGUI.BusinessClasses
{
	public class ToolUpdateNotice
	{
		public BoxToolDisplay UpdatedTool;
		public bool Deactivated;

		public bool PartNumberChanged;
		public string PrevPartNumber;

    public bool RfidTagChanged;
    public string PrevRfidTag;
  }
}
