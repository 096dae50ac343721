using System.Linq;
using DranoRio.DisplayClasses;
using AtcDataContracts;

namespace ATC_Admin.BusinessClasses
{
	/// <summary>
	/// The titles of the two user-defined tool fields, held as a reference copy plus an optional
	/// edit copy (like the other admin parameter displays).
	/// </summary>
	public class UserDefinedFieldsDisplay : EditableCopy
	{
		private string mTool01;
		private string mTool02;

		public string Tool01
		{
			get { return mTool01; }
			set
			{
				if (value != mTool01)
				{
					mTool01 = value;
					OnPropertyChanged("Tool01");
				}
			}
		}

		public string Tool02
		{
			get { return mTool02; }
			set
			{
				if (value != mTool02)
				{
					mTool02 = value;
					OnPropertyChanged("Tool02");
				}
			}
		}

		public UserDefinedFieldsDisplay(string tool01, string tool02)
		{
			mTool01 = tool01;
			mTool02 = tool02;
		}

		/// <summary>
		/// Tool[0] and Tool[1] are the titles; missing entries are empty.
		/// </summary>
		public UserDefinedFieldsDisplay(WcfUserDefinedTitles titles)
			: this(titles == null || titles.Tool == null ? null : titles.Tool.ElementAtOrDefault(0),
				   titles == null || titles.Tool == null ? null : titles.Tool.ElementAtOrDefault(1))
		{
		}

		protected override object MakeEditCopy()
		{
			return new UserDefinedFieldsDisplay(Tool01, Tool02);
		}

		protected override void ShallowCopyFrom(object copy)
		{
			var source = (UserDefinedFieldsDisplay)copy;
			mTool01 = source.Tool01;
			mTool02 = source.Tool02;
		}

		public WcfUserDefinedTitles ToWcf()
		{
			return new WcfUserDefinedTitles { Tool = new[] { mTool01, mTool02 } };
		}

		/// <summary>Update changes to reference copy and reference copy to edit copy.</summary>
		public void Update(UserDefinedFieldsDisplay update)
		{
			var editCopy = (UserDefinedFieldsDisplay)EditCopy;
			if (editCopy != null)
			{
				if (editCopy.mTool01 == mTool01)
				{
					editCopy.mTool01 = update.mTool01;
				}
				if (editCopy.mTool02 == mTool02)
				{
					editCopy.mTool02 = update.mTool02;
				}
				editCopy.Refresh();
			}
			ShallowCopyFrom(update);
			Refresh();
		}
	}
}
