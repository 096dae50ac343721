using AlriTra.Common;

namespace AlriTra
{
    /// <summary>
    /// CAMERA CALIBRATION DATA STRUCTURES
    /// </summary>
    /// <summary>
    /// General purpose integer range. Has Min value and Max value
    /// </summary>
    public struct IntRange
    {
        /// <summary>
        /// Nothing enforces Min &lt;= Max.
        /// </summary>
        public int Min;
        public int Max;
    }

    public struct DewarpTable
    {
        /// <summary>
        /// A two dimensional array of double floatting point values
        /// </summary>
        public pointDouble[, ] table;
        /// <summary>
        /// width and height are stored apart from table. Nothing here keeps them equal to the
        /// array's dimensions.
        /// </summary>
        public int width, height;
        public Error error;
    }

    /// <summary>
    /// Result of calibration image horizontal adjustment
    /// </summary>
    public struct CameraHorizontalAdjustment
    {
        /// <summary>
        /// An array reference, so copies of this struct share the same adjustment array.
        /// </summary>
        public int[] adjustment;
        public Error error;
    }

    /// <summary>
    /// Result of horizontal processing of calibration image
    /// </summary>
    public struct HorizontalInfo
    {
        public double start;
        public double end;
        public double spacing;
        public double slope;
        public Error error;
    }

    /// <summary>
    /// Code indicating result of finding calibration dots
    /// </summary>
    public enum CalDotFindResults
    {
        /// <summary>
        /// Success is the zero value, so default(CalDotFindResults) reads as Success.
        /// </summary>
        Success,
        IncreaseExposure,
        DecreaseExposure,

        NoContrastError,
        OutOfBoundsError,
        CalStripUpsideDown,
        StripNotCenteredTooHigh,
        StripNotCenteredTooLow,
        BreakInStrip,
    }

    /// <summary>
    /// Classification of calibration column.
    /// Used for horizontal classification of images to account for skew
    /// </summary>
    public enum ColumnClass
    {
        /// <summary>
        /// Space4 is the zero value and therefore the default.
        /// </summary>
        Space4,
        Space3,
        Deviant
    }
}
