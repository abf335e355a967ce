/*
 * Runs the main MDI window, built around a device control panel docked on the left. The menu
 * switches the panel's clock type, edits the station settings, brings back a hidden panel and
 * opens the Sone archive dialog with the panel's current clock. On load the panel restores its XML
 * state, then its global settings, then its connections. On closing it saves its XML, and once the
 * window has closed it closes its connections.
 */
namespace CYVENIA.Meteo.Container
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Meteo.Service;
    using Meteo.Service.DateAndTime;

    /// <summary>
    /// The main window: an MDI parent with the device control panel directly on it, so that the
    /// device views find it as the panel's ParentForm. The configuration (init.dat) is restored on
    /// load and saved on close.
    /// </summary>
    public class Container : Form
    {
        readonly DeviceControlPanel DeviceControlPanel = new DeviceControlPanel();
        readonly ToolStripMenuItem panelMenuItem = new ToolStripMenuItem("Панель управления");

        public Container()
        {
            Text = "CYVENIA Meteo";
            IsMdiContainer = true;
            ClientSize = new Size(1000, 700);
            DeviceControlPanel.Dock = DockStyle.Left;
            DeviceControlPanel.Width = 300;
            // The panel's own hide button only hides the panel. The "Панель управления" menu item
            // shows it again.
            DeviceControlPanel.HideButtonClock += (s, e) => DeviceControlPanel.Visible = false;
            panelMenuItem.Click += (s, e) => DeviceControlPanel.Visible = true;

            var timeMenuItem = new ToolStripMenuItem("Время");
            AddTimeMenuItem(timeMenuItem, "UTC", TypeOfTime.Utc);
            AddTimeMenuItem(timeMenuItem, "Местное", TypeOfTime.Local);
            AddTimeMenuItem(timeMenuItem, "Истинное солнечное", TypeOfTime.Solar);
            // The ticks are set each time the menu opens, so they follow TypeOfTime even when it
            // changes elsewhere.
            timeMenuItem.DropDownOpening += (s, e) =>
            {
                foreach (ToolStripMenuItem item in timeMenuItem.DropDownItems)
                    item.Checked = (TypeOfTime)item.Tag == DeviceControlPanel.TypeOfTime;
            };

            var menu = new MenuStrip();
            menu.Items.Add(timeMenuItem);
            menu.Items.Add("Станция").Click += StationMenuItemClick;
            menu.Items.Add(panelMenuItem);
            // The archive's rows read the records in the clock the panel shows.
            menu.Items.Add("Архив Sone").Click += (s, e) => new SoneArchiveForm(DeviceControlPanel.TypeOfTime.ToString().ToLower()).ShowDialog(this);
            Controls.Add(DeviceControlPanel);
            Controls.Add(menu);
            MainMenuStrip = menu;
        }

        void AddTimeMenuItem(ToolStripMenuItem timeMenuItem, string text, TypeOfTime typeOfTime)
        {
            // The Tag holds the enum value so that the DropDownOpening handler can compare it when
            // setting the ticks.
            timeMenuItem.DropDownItems.Add(new ToolStripMenuItem(text, null, (s, e) => DeviceControlPanel.TypeOfTime = typeOfTime) { Tag = typeOfTime });
        }

        void StationMenuItemClick(object sender, EventArgs e)
        {
            // The dialog opens on the current values held in DataElement.
            StationSettingsForm f = new StationSettingsForm(DataElement.Longitude, DataElement.Latitude, DataElement.Actindex, DataElement.Country);
            if (f.ShowDialog() == DialogResult.OK)
            {
                DeviceControlPanel.SetLongLat(f.Longitude, f.Latitude, f.Index, f.Country);
                // As at load, a longitude of exactly 0 counts as West.
                DeviceControlPanel.UpdateDateTime(f.Longitude > 0 ? GeographicalLongitude.East : GeographicalLongitude.West);
            }
        }

        /// <summary>
        /// base.OnLoad runs the Load handlers first. The panel then reads its XML state, its global
        /// settings and finally its connections, in that order.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            DeviceControlPanel.LoadFromXml();
            DeviceControlPanel.LoadGlobalSettings();
            DeviceControlPanel.LoadConnections();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            DeviceControlPanel.SaveInXml();
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Connections are closed only after the window has closed, which is after SaveInXml ran in
        /// OnFormClosing.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            DeviceControlPanel.CloseConnections();
            base.OnFormClosed(e);
        }
    }
}
