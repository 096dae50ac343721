/*
 * Three public boolean fields hold the door state, and no code here ties any one of them to
 * another.
 */
namespace ATCGUI.BusinessClasses
{
	public class DoorStatusInfo
	{
		public bool Unlocked;
		public bool Open;
		public bool Unlocking;
	}
}
