using System;

using System.Drawing;
using EvreRex.Common.Layout;

namespace EvreRex.LineChart
{
    /// <summary>
    /// Process-wide defaults for chart, axis, series, limit line, region and indicator properties.
    /// The static Color and Point fields are mutable, so changing one affects every later use.
    /// </summary>
    static class Settings
    {

        /// <summary>
        /// Scale factor shared by all charts. Nothing in this class sets it, so its value is
        /// whatever a caller last assigned.
        /// </summary>
        public static SizeF s_ScaleFactor;            //mod 2012.11.14
        // Mouse mode for LineChart
        public const MouseMode KDefaultLineChartMouseMode = MouseMode.None;
        // Animation mode for LineChart
        public const AnimationMode KDefaultLineChartAnimationMode = AnimationMode.None;
        // Scroll direction
        public const ScrollDirection KDefaultLineChartScrollDirection = ScrollDirection.Both;
        // linechart mouse mode line width
        public const float KDefaultLineChartMouseSelectWidth = 1f;
        // linechart mouse mode line color
        public static Color KDefaultLineChartMouseSelectColor = Color.Black;
        // linechart mouse mode line min length
        public const int KDefaultLineChartMouseSelectMinLength = 10;

        // Indicates wether indicators are visible or not
        public const bool KDefaultLineChartIndicatorsVisible = false;

        // Gets/sets the highlight point width
        public const int KDefaultLineChartHighlightPointWidth = 1;

        // Gets/sets the highlight point color
        public static Color KDefaultLineChartHighlightPointColor = Color.Indigo;

        // Gets/sets the highlight point fonr color
        public static Color KDefaultLineChartHighlightPointFontColor = Color.Black;

        // Gets/sets the highlight point background color
        public static Color KDefaultLineChartHighlightPointBackgroundColor = Color.White;

        // Gets/sets the highlighting range,which means that the mouse can be at least this near to a data point to highlight it
        public const int KDefaultLineChartHighlightingRange = 5;

        // Threshold differentiating if there is or not a line when a mouse is moved over the chart
        public static double s_ThressholdForChartLineSelection = 10.0f;

        // Gets/sets the offset between the highlighted key and the mousePoint
        public const int KDefaultLineChartKeyOffset = 1;

        // Gets/sets the line color for crossing the vertical axes
        public static Color KDefaultLineChartSweepLineColor = Color.Transparent;

        //Default back color for line chart
        public static Color KDefaultBackColor = Color.Transparent;

        // default margins for line chart from left side
        public const int KDefaultChartBaseMarginsLeft=40;
        // default margins for line chart from right side
        public const int KDefaultChartBaseMarginsRight = 10;
        // default margins for line chart from top side
        public const int KDefaultChartBaseMarginsTop = 10;
        // default margins for line chart from bottom side
        public const int KDefaultChartBaseMarginsBottom = 40;
        // Indicates wether an axis is visible or not
        public const bool KDefaultAxisVisible = true;
        // Humane readable description of the physical value represented. Shown beside
        // axis if its not empty.
        public const string KDefaultAxisDescription = "";
        // Gets/sets the starting point of the axis in pixels
        public static Point KDefaultAxisStartingPoint = new Point(40, 110);
        // Gets/sets the visualized length of the axis in pixel
        public const int KDefaultAxisLength = 100;
        // Gets/sets the Axis' color.
        public static Color KDefaultAxisColor = Color.Black;
        // Gets/sets the Axis' gridline color
        public static Color KDefaultAxisGridColor = Color.Chocolate;
        // Gets/sets wether axis' gridlines are visible or not
        public const bool KDefaultAxisGridLinesVisible = true;
        // Gets/sets the font to use to label the axis with.
        public const string KDefaultAxisFontName = "Tahoma";
        // Font size the axis labels are shown.
        public const float KDefaultAxisFontSize = 7.0F;
        // Font style the labels ar shown.
        public const FontStyle KDefaultAxisFontFontStyle = FontStyle.Regular;
        // Orientation of the labels.
        public const Orientation KDefaultAxisLabelsOrientation = Orientation.Horizontal;
        // Gets/sets wether axis' labels are visible or not
        public const bool KDefaultAxisLabelsVisible = true;
        // Gets/sets the vertical angle at wich te labels are visible
        public const int KDefaultAxisLabelsOrientationVerticalAngle = 90;
        // Gets/sets the spacer between labels and their background
        public const int KDefaultAxisLabelsBgSpacer = 3;
        // Gets/sets the font size the axis labels are shown.
        public const float KDefaultAxisLabelsOrientationVerticalFontSize = 3.0F;
        // Gets/sets wether axis'limit lines are visible or not
        public const bool KDefaultAxisLimitLinesVisible = true;
        // Gets/sets wether axis' regions are visible or not
        public const bool KDefaultAxisRegionsVisible = true;
        // Gets/sets this axis' region text offset per row
        public const int KDefaultAxisRegionTextOffset = 8;
        // Gets/sets the length of the axis' separator
        public const int KDefaultAxisSeparatorLength = 3;
        // Gets the count of minor ticks that are placed between two major ticks. For
        // logarithmic property this field has a set value and cannot be changed.
        public const int KDefaultAxisMinorTickCount = 4;
        // Default minimum value of the axis
        public const float KDefaultAxisFloatMinValue = 0f;
        // Default maximum value of the axis
        public const float KDefaultAxisFloatMaxValue = 10f;
        // Default minimum value of the logarithmic axis
        public const float KDefaultLogAxisFloatMinValue = -1f;
        // Default maximum value of the logarithmic axis
        public const float KDefaultLogAxisFloatMaxValue = 3f;
        // Minimum value of the equidistant tick count
        public const int KDefaultAxisMinorTickCountMin = 0;
        // Gets the count of minor ticks that are placed between two major ticks. For
        // logarithmic property this field has a set value and cannot be changed.
        public const int KDefaultAxisMinorTickCountLogarithmic = 8;
        // Gets the count of major ticks that are placed on the axis.
        public const int KDefaultAxisMajorTickCount = 5;
        // Minimum value of the major tick count
        public const int KDefaultAxisMajorTickCountMin = 2;
        // Gets the length of the minor tick marks in pixels.
        public const int KDefaultAxisMinorTickLength = 3;
        // Gets the length of the major tick marks in pixels.
        public const int KDefaultAxisMajorTickLength = 6;

        // Default minimum value of the axis
        public const long KDefaultAxisLongMinValue = 0;
        // Default maximum value of the axis
        public const long KDefaultAxisLongMaxValue = 1000;
        // Default minimum value of the axis
        public static DateTime KDefaultAxisDateTimeMinValue = DateTime.MinValue;
        // Default maximum value of the axis
        public static DateTime KDefaultAxisDateTimeMaxValue = DateTime.MaxValue;
        // Default DateTime string format for tick labels
        public const string KDefaultAxisDateTimeStringFormat = "dd MMM";
        // Default string format for tick labels
        public const string KDefaultAxisStringFormat = "";
        // Gets/sets the position of the y axis (left or right).
        public const YPosition KDefaultYAxisPosition = YPosition.Left;
        // Gets the interval between the major ticks of the axis
        public const float KDefaultAxisFloatInterval = 2.0f;
        // Gets the interval between the major ticks of the axis
        public const long KDefaultAxisLongInterval = 200;
        // Gets the interval between the major ticks of the axis, one hour
        public const long KDefaultAxisDateTimeInterval = TimeSpan.TicksPerHour;

        // Initial DateTime for DateTime axis
        public static System.DateTime KDefaultAxisDateTimeInitialDateTime = DateTime.MaxValue;
        // Label of this series.
        public const string KDefaultDataSeriesName = "";
        // Color of this series.
        public static Color KDefaultDataSeriesColor = System.Drawing.Color.Black;
        // A user-defined value that can be attached to this object.
        public const object KDefaultDataSeriesTag = null;
        // This series' line width
        public const float KDefaultDataSeriesWidthLine = 1.0f;
        // This series' bar width
        public const float KDefaultDataSeriesWidthBar = 20.0f;
        // Visibility of this series
        public const bool KDefaultDataSeriesVisible = true;
        // The interpolation mode
        public const InterpolationMode KDefaultDataSeriesInterpolationMode = InterpolationMode.Straight;

        // Line color of this limit line.
        public static Color KDefaultLimitLineColor = Color.Red;
        // Value of the axis this limit line should be displayed at.
        public const object KDefaultLimitLineCorrespondingValue = null;
        // Line width of this limit line.
        public const int KDefaultLimitLineWidth = 3;
        // Boolean value indicating wether this limit line should display it's label.
        public const bool KDefaultLimitLineDisplayLabel = true;

        // Back color of the region.
        public static Color KDefaultRegionBackColor = Color.Gainsboro;
        // Fore color of the region.
        public static Color KDefaultRegionForeColor = Color.Black;
        // Text this region should display.
        public const string KDefaultRegionText = "";
        // Name of the font this region's label should be display with.
        public const string KDefaultRegionFontName = "Tahoma";
        // Size of the font used to display this region's label.
        public const float KDefaultRegionFontSize = 8.0F;
        // Font-style of the font used to display this region's label.
        public const FontStyle KDefaultRegionFontFontStyle = FontStyle.Regular;
        // Start value of this region.
        public const object KDefaultRegionStartValue = null;
        // End value of this region.
        public const object KDefaultRegionEndValue = null;
        // Alignment of this region's label.
        public const Alignment KDefaultRegionAlignment = Alignment.MiddleCenter;

        // Indicators size if indicators are visible
        public const int KDefaultIndicatorsSize = 5;
        // Indicators spacer if indicators are visible
        public const int KDefaultIndicatorsSpacer = 10;
        // Indicators default color
        public static Color KDefaultIndicatorsColor = Color.Silver;
    }
}
