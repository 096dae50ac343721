/*
 * Pairs a requestor string with a WillBlock flag, both public mutable fields.
 */
namespace ATCGUI.BusinessClasses
{
	public class UserLogInBlockRequest
	{
		public string Requestor;
		public bool WillBlock;
	}
}
