namespace AlriTra
{
    /// <summary>
    /// Fixed calibration values. Nothing here checks them against each other.
    /// </summary>
    public static class CalConsts
    {
        public const int WINDOW_MIN = 400;
        public const int WINDOW_MAX = 1400;

        public const int START_ROW = 940;
        /// <summary>
        /// 672 lies inside MIN_START_COL..MAX_START_COL (0..1470).
        /// </summary>
        public const int START_COL = 672;

        public const int CALIBRATION_COLS = 85;
        public const int CALIBRATION_ROWS = 5;

        public const int POSITION_COLS = 2;
        public const int POSITION_ROWS = 22;

        /// <summary>
        /// Padding i.e. magnification factor for the dewarp table, so floating
        /// point computations can be avoided on the target
        /// </summary>
        public const int DEWARP_TABLE_SCALE = 4;

        public const int MAX_CANDIDATES     = 4;
        public const int CONTRAST_LIMIT     = 47;

        public const int MIN_START_COL = 0;
        public const int MAX_START_COL = 1470;

        /// <summary>
        /// Same value as CAMERA_DEFAULT_WINDOW_HEIGHT (288), but the two are separate constants.
        /// </summary>
        public const int VERT_ALIGNMENT_EXPANSION_ROWS = 288;

        //Camera HW parameters
        public const int CAMERA_DEFAULT_WINDOW_HEIGHT = 288;
        public const int CAMERA_DEFAULT_WINDOW_WIDTH = 1280;
    }
}
