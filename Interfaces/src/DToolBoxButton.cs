/*
 * Declares bit-flag sets of toolbox and navigation buttons, with alias names that share the same
 * values, and a page interface with activation and apply hooks.
 */
using System;
using System.Windows.Forms;

namespace Interfaces
{
    /// <summary>
    /// Each button owns one bit, so sets combine with |; xAll ORs all ten bits to 0x3FF.
    /// </summary>
    [Flags]
    public enum DToolBoxButton
    {
        None    = 0x000,
        Add     = 0x001,
        Edit    = 0x002,
        Remove  = 0x004,
        Refresh = 0x008,
        Preview = 0x010,
        Print   = 0x020,
        Filter  = 0x040,
        Expand  = 0x080,
        OK      = 0x100,
        Cancel  = 0x200,
        // Те же кнопки под другими именами
        Del       = Remove,
        xNone     = None,
        xAdd      = Add,
        xEdit     = Edit,
        edt       = Edit,
        xDel      = Remove,
        xView     = Preview,
        xPrint    = Print,
        btPrint   = Print,
        xRefresh  = Refresh,
        btRefresh = Refresh,
        xFilter   = Filter,
        dtbFilter = Filter,
        btExpand  = Expand,
        xAll      = Add | Edit | Remove | Refresh | Preview | Print | Filter | Expand | OK | Cancel,
    }
    /// <summary>
    /// Not marked [Flags], but each button is still one bit and xAll is 0x00F, so combinations work
    /// with bitwise operators.
    /// </summary>
    public enum DToolNavigateBoxButton
    {
        None  = 0x000,
        Begin = 0x001,
        Up    = 0x002,
        Down  = 0x004,
        End   = 0x008,
        // Те же кнопки под другими именами
        xNone     = None,
        xFirstRec = Begin,
        xPrevRec  = Up,
        xNextRec  = Down,
        xLastRec  = End,
        xAll      = Begin | Up | Down | End,
    }

    public interface ICommonPage
    {
        void BeforeGettingActive();
        void BeforeLostActive();
        void DoApply();
    }

}
