using System;
using System.Drawing;
using System.Windows.Forms;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The links of the tools widget.
    /// </summary>
    internal enum eWidgetLinks
    {
        eSpe,
        eLpa,
        eReboot,
    }

    /// <summary>
    /// The tools widget: links that run Power Eraser or Load Point Analysis, and the link that
    /// restarts the computer when a restart is pending, with the status of the scans below.
    /// </summary>
    public class WidgetTools : SdUserControl
    {
        internal FlowLayoutPanel LinkPanel;
        internal ScanStatus ScanStatus;
        LinkLabel[] _Links;

        public WidgetTools()
        {
            LinkPanel = new FlowLayoutPanel();
            ScanStatus = new ScanStatus();
            SuspendLayout();

            LinkPanel.AutoSize = true;
            LinkPanel.Dock = DockStyle.Top;
            LinkPanel.FlowDirection = FlowDirection.TopDown;
            LinkPanel.WrapContents = false;
            LinkPanel.Name = "LinkPanel";

            _Links = new LinkLabel[]
            {
                CreateLink("Alvovio Power Eraser", eWidgetLinks.eSpe),
                CreateLink("Load Point Analysis", eWidgetLinks.eLpa),
                CreateLink("Restart the computer", eWidgetLinks.eReboot),
            };

            ScanStatus.Dock = DockStyle.Top;
            ScanStatus.Name = "ScanStatus";

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(ScanStatus);
            Controls.Add(LinkPanel);
            Name = "WidgetTools";
            Size = new Size(300, 200);
            ResumeLayout(false);
            PerformLayout();

            DataContextChanged += new DataContextChangedEventHandler(WidgetTools_DataContextChanged);
        }

        LinkLabel CreateLink(string text, eWidgetLinks link)
        {
            LinkLabel linkLabel = new LinkLabel();
            linkLabel.AutoSize = true;
            linkLabel.Text = text;
            linkLabel.Tag = link;
            linkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(Link_LinkClicked);
            LinkPanel.Controls.Add(linkLabel);
            return linkLabel;
        }

        void WidgetTools_DataContextChanged(object sender)
        {
            WidgetToolsViewModel widgetToolsViewModel = DataContext as WidgetToolsViewModel;
            if (widgetToolsViewModel != null)
            {
                widgetToolsViewModel.ScanStatus = ScanStatus;
            }
        }

        void Link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ClickLink((int)(eWidgetLinks)(sender as LinkLabel).Tag);
        }

        /// <summary>
        /// Does what the link stands for, as if the user clicked it.
        /// </summary>
        internal void ClickLink(int link)
        {
            switch ((eWidgetLinks)link)
            {
                case eWidgetLinks.eSpe:
                    WidgetToolsViewModel.DisplayTool(new SPEToolModel());
                    break;
                case eWidgetLinks.eLpa:
                    WidgetToolsViewModel.DisplayTool(new LPAToolModel());
                    break;
                case eWidgetLinks.eReboot:
                    // The pending restart is done when the tool ends, and the tool comes back
                    // afterwards on this session.
                    if (SdMessageBox.Show("A restart of the computer is pending. Restart now?", Alvovio.Help.UiNames.ThisApp,
                            MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        AppUi.Current.EnableReboot(AppUi.RebootType.ReRun, true);
                        AppUi.Current.Shutdown();
                    }
                    break;
            }
        }
    }
}
