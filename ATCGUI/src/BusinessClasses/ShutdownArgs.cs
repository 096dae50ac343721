/*
 * Reference-type wrapper holding one ShutdownOptions value in a public, mutable field.
 */
using DranoRio;

namespace ATCGUI.BusinessClasses
{
	public class ShutdownArgs
	{
		public ShutdownOptions ShutdownType;
	}
}
