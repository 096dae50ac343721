/*
 * Carries a region's height, width and X/Y position as public fields. It converts them into a new
 * WcfRoiCoordinates, formats them as log text, and copies itself through a protected copy
 * constructor.
 */
#region Using Directives

using System.ComponentModel;
using System.Text;
using AtcDataContracts;


#endregion


namespace DranoRio
{
	public class RoiCoordinateDisplay : INotifyPropertyChanged
	{
		#region Class Data

		/// <summary>
		/// These are plain fields, so assigning them raises no PropertyChanged; nothing in this
		/// class calls OnPropertyChanged.
		/// </summary>
		public int Height;
		public int Width;
		public int X;
		public int Y;

		#endregion


		#region Public Methods

		public WcfRoiCoordinates CopyToWcfRoiCoordinates( WcfRoiCoordinates wcfRoi )
		{
			// The argument only decides the outcome: null gives null. Otherwise its contents are
			// ignored and a new object holds this instance's values.
			if ( wcfRoi == null )
			{
				return null;
			}

			return new WcfRoiCoordinates
			{
				Height = Height,
				Width = Width,
				X = X,
				Y = Y
			};
		}

		public virtual string LogInfo()
		{
			// Builds four space-prefixed lines, the last without a trailing newline; Height 10
			// gives " Height = 10".
			StringBuilder sb = new StringBuilder();
			sb.Append( $" Height = {Height}\n" );
			sb.Append( $" Width = {Width}\n" );
			sb.Append( $" X = {X}\n" );
			sb.Append( $" Y = {Y}" );

			return sb.ToString();
		}

		#endregion


		#region Constructors

		public RoiCoordinateDisplay()
		{
		}

		protected RoiCoordinateDisplay( RoiCoordinateDisplay roi )
		{
			Height = roi.Height;
			Width = roi.Width;
			X = roi.X;
			Y = roi.Y;
		}

		/// <summary>
		/// A subclass can override this to copy its own type through the protected constructor.
		/// </summary>
		public virtual object Copy()
		{
			return new RoiCoordinateDisplay( this );
		}

		#endregion


		#region Property Changed Event Handling

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged( string propertyName )
		{
			if ( PropertyChanged != null )
			{
				PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}

		#endregion
	}
}
