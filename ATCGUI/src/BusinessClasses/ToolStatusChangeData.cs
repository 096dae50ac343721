/*
 * Groups a tool display, its inventory status display and an Added flag as fields.
 */
using System.Runtime.CompilerServices;
using DranoRio.DisplayClasses;

namespace ATCGUI.BusinessClasses
{
	public class ToolStatusChangeData
	{
		public BoxToolDisplay UpdateTool;
		public InventoryStatusDisplay Status;
		public bool Added;
	}
}
