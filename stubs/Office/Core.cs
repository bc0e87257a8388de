// Stand-in for Office's shared type library (Microsoft.Office.Core), stdole and VSTO's ribbon
// toggle, which are not here: only the types and members the add-in calls.
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0
    }

    public enum MsoShapeType
    {
        msoAutoShape = 1,
        msoChart = 3,
        msoGroup = 6,
        msoLine = 9,
        msoPicture = 13,
        msoPlaceholder = 14,
        msoTextBox = 17,
        msoTable = 19,
        msoSmartArt = 24
    }

    /// <summary>What the host asks an add-in for its ribbon.</summary>
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    /// <summary>The host's ribbon, handed to the add-in's onLoad callback.</summary>
    public interface IRibbonUI
    {
        void Invalidate();

        void InvalidateControl(string ControlID);
    }

    /// <summary>The control a ribbon callback is called for.</summary>
    public interface IRibbonControl
    {
        string Id { get; }

        string Tag { get; }
    }
}

namespace stdole
{
    /// <summary>An OLE picture, as ribbon image callbacks return.</summary>
    public interface IPictureDisp
    {
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    /// <summary>A ribbon toggle button's state.</summary>
    public class RibbonToggleButton
    {
        public bool Checked { get; set; }
    }
}
