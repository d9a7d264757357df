/*
 * Declares the option sets that the editor's settings take, covering folding, font quality,
 * margins, markers, indicators, search, whitespace and wrapping. The enums marked Flags can be
 * combined with bitwise OR; the rest pick one value at a time.
 */
using System;

namespace ScintillaNET
{
    #region Enums

    /// <summary>
    /// Indicates whether lines are automatically folded, without user intervention, when they are displayed.
    /// </summary>
    [Flags]
    public enum AutomaticFold
    {
        /// <summary>
        /// None is zero, so it means no flag is set. Combined values add up: Show | Change gives 1
        /// + 4 = 5.
        /// </summary>
        None = 0,
        Show = 1,
        Click = 2,
        Change = 4
    }

    public enum Command
    {
        Null = 0
    }

    public enum FoldAction
    {
        Contract = 0
    }

    [Flags]
    public enum FoldFlags
    {
        LineAfterContracted = 0
    }

    /// <summary>
    /// Font quality/antialiasing options.
    /// </summary>
    public enum FontQuality
    {
        Default = 0,
        LcdOptimized = 1
    }

    public enum IndicatorStyle
    {
        RoundBox = 0,
    }

    public enum MarginCursor
    {
        Arrow = 0
    }

    public enum MarginType
    {
        Symbol = 0,
        Number = 1
    }

    /// <summary>
    /// The values run from 0 to 7, one per symbol, so a symbol is chosen by a single value rather
    /// than combined.
    /// </summary>
    public enum MarkerSymbol
    {
        BoxPlus = 0,
        BoxMinus = 1,
        BoxPlusConnected = 2,
        BoxMinusConnected = 3,
        TCorner = 4,
        LCorner = 5,
        VLine = 6,
        RgbaImage = 7
    }

    public enum Order
    {
        Presorted = 0,
        PerformSort = 1,
        Custom = 2
    }

    /// <summary>
    /// MatchCase | WholeWord gives 3; None leaves both options off.
    /// </summary>
    [Flags]
    public enum SearchFlags
    {
        None = 0,
        MatchCase = 1,
        WholeWord = 2
    }

    public enum StyleCase
    {
        Mixed = 0
    }

    /// <summary>
    /// Whitespace is shown or hidden by exactly one of these four modes.
    /// </summary>
    public enum WhitespaceMode
    {
        Invisible = 0,
        VisibleAlways = 1,
        VisibleAfterIndent = 2,
        VisibleOnlyIndent = 3
    }

    public enum WrapMode
    {
        None = 0,
        Word = 1,
        Char = 2,
        Whitespace = 3
    }
    #endregion Enums
}
