// Stand-in for the VSTO runtime's ribbon types, which can't be had here: the ribbon is kept in
// memory, and the host raises its Load and its buttons' Click.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Core
{
    public enum RibbonControlSize { RibbonControlSizeRegular, RibbonControlSizeLarge }
}

namespace Microsoft.Office.Tools.Outlook
{
    public class Factory
    {
        private readonly RibbonFactory ribbonFactory = new RibbonFactory();

        public RibbonFactory GetRibbonFactory() { return ribbonFactory; }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public class RibbonUIEventArgs : EventArgs { }

    public class RibbonControlEventArgs : EventArgs { }

    public enum RibbonControlIdType { Custom, Office }

    public class RibbonControlId
    {
        public RibbonControlIdType ControlIdType { get; set; }
        public string OfficeId { get; set; }
    }

    public class RibbonPosition
    {
        public string AfterId { get; private set; }

        public RibbonPosition AfterOfficeId(string officeId) { return new RibbonPosition { AfterId = officeId }; }
    }

    public class RibbonComponent : Component
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public class RibbonTab : RibbonComponent
    {
        public RibbonControlId ControlId { get; } = new RibbonControlId();
        public List<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
        public RibbonPosition Position { get; set; }
    }

    public class RibbonGroup : RibbonComponent
    {
        public List<RibbonButton> Items { get; } = new List<RibbonButton>();
    }

    public class RibbonButton : RibbonComponent
    {
        public Image Image { get; set; }
        public bool ShowImage { get; set; }
        public Microsoft.Office.Core.RibbonControlSize ControlSize { get; set; }
        public event RibbonControlEventHandler Click;

        public void PerformClick() { Click?.Invoke(this, new RibbonControlEventArgs()); }
    }

    public class RibbonFactory
    {
        internal readonly List<RibbonBase> Ribbons = new List<RibbonBase>();

        public RibbonPosition RibbonPosition { get; } = new RibbonPosition();
        public RibbonTab CreateRibbonTab() { return new RibbonTab(); }
        public RibbonGroup CreateRibbonGroup() { return new RibbonGroup(); }
        public RibbonButton CreateRibbonButton() { return new RibbonButton(); }
    }

    public class RibbonBase : RibbonComponent
    {
        public RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
            factory.Ribbons.Add(this);
        }

        public RibbonFactory Factory { get; }
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public string RibbonType { get; set; }
        public event RibbonUIEventHandler Load;

        public void PerformLoad() { Load?.Invoke(this, new RibbonUIEventArgs()); }
    }

    public class RibbonCollectionBase
    {
        private readonly RibbonFactory factory;

        public RibbonCollectionBase(RibbonFactory factory) { this.factory = factory; }

        protected T GetRibbon<T>() where T : RibbonBase { return factory.Ribbons.OfType<T>().LastOrDefault(); }

        // One explorer and no inspectors here: every window shares this collection.
        protected T GetRibbonContextCollection<T>(object window) where T : RibbonCollectionBase { return (T)this; }
    }
}
