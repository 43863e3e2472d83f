/*
 * Holds the Outlook application and publishes it, the factory and a ribbon collection in Globals;
 * CreateRibbonObjects makes the single Ribbon1. The host and the tests construct it and then call
 * CreateRibbonObjects before they read Globals.Ribbons.Ribbon1.
 */
namespace BrileVan
{
    public sealed partial class ThisAddIn
    {
        internal Microsoft.Office.Interop.Outlook.Application Application;

        public ThisAddIn(Microsoft.Office.Tools.Outlook.Factory factory, Microsoft.Office.Interop.Outlook.Application application)
        {
            this.Application = application;
            Globals.ThisAddIn = this;
            Globals.Factory = factory;
            Globals.Ribbons = new ThisRibbonCollection(factory.GetRibbonFactory());
        }

        public Microsoft.Office.Tools.Ribbon.RibbonBase[] CreateRibbonObjects()
        {
            return new Microsoft.Office.Tools.Ribbon.RibbonBase[] { new Ribbon1() };
        }
    }

    internal sealed partial class Globals
    {
        internal static ThisAddIn ThisAddIn { get; set; }

        internal static Microsoft.Office.Tools.Outlook.Factory Factory { get; set; }

        internal static ThisRibbonCollection Ribbons { get; set; }
    }
}
