/*
 * Manages one subchannel's tree node, which can host at most one radiometer view window at a time.
 * The view is created either from the launch menu or from a saved XML element, and FillXmlElement
 * writes it back out. A static constructor collects the eligible window classes once, and the
 * launch menu lists their titles in that same order, so a menu item's position is its index into
 * that list. With no view open, the node shows the launch menu; once a view opens it switches to
 * the device menu, whose remove item closes the view and brings the launch menu back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

using CYVENIA.Communication;
using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Service.DateAndTime;

namespace CYVENIA.Meteo.D627103
{
    class D625103NodeSubchannel : TreeNode
    {
        /// <summary>
        /// The open view window, or null when none is open; FillXmlElement, GetDescriptor and Close
        /// all branch on this being null.
        /// </summary>
        private IRadiometerView view;

        /// <summary>
        /// Supplies the node text through Name, and the Index that is written to XML and passed
        /// into each view constructor.
        /// </summary>
        private D625103Subchannel Subchannel;

        /// <summary>
        /// Passed into every view this node creates; UpdateDateTime replaces it.
        /// </summary>
        private IDateTime _dateTime;

        /// <summary>
        /// Shared by all instances and filled only by the static constructor; its order must match
        /// the launch menu's item order.
        /// </summary>
        private static List<Type> types = new List<Type>();

        /// <summary>
        /// Only one of these menus is attached at a time: the launch menu while no view exists, and
        /// the device menu while one does.
        /// </summary>
        private ContextMenuStrip LaunchMenu = new ContextMenuStrip(), DeviceMenu = new ContextMenuStrip();

        static D625103NodeSubchannel()
        {
            foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
            {

                // A type is kept only if it is a class deriving from Form, implements IHandler and
                // carries a Descriptor attribute; every other type in the assembly is skipped.
                if (type.IsClass && typeof(Form).IsAssignableFrom(type) && typeof(IHandler).IsAssignableFrom(type) && Attribute.GetCustomAttribute(type, typeof(Descriptor)) != null)
                {
                    types.Add(type);
                }
            }
        }

        public D625103NodeSubchannel(D625103Subchannel Subchannel, IDateTime dateTime)
        {
            this.Subchannel = Subchannel;
            this._dateTime = dateTime;
            this.Text = Subchannel.Name;
            foreach (Type type in types)
            {
                Descriptor descriptor = (Descriptor)Attribute.GetCustomAttribute(type, typeof(Descriptor));

                // All items share one click handler, which recovers the chosen type from the
                // item's position in the menu.
                this.LaunchMenu.Items.Add(descriptor.Title).Click += AddDeviceMenuItem_Click;
            }

            this.DeviceMenu.Items.Add("Переименовать").Click += this.RenameDevice_Click;
            this.DeviceMenu.Items.Add(new ToolStripSeparator());
            this.DeviceMenu.Items.Add("Удалить").Click += RemoveDevice_Click;

            // A new node has no view yet, so it starts with the launch menu.
            this.ContextMenuStrip = this.LaunchMenu;

        }

        /// <summary>
        /// Returns null when no view is open, so the caller can skip that subchannel. Otherwise it
        /// writes the index, the view's short type name (matched later by GetType(string)), its
        /// name and geometry, plus a Parameters child element filled by the view.
        /// </summary>
        public XmlElement FillXmlElement(XmlElement xmlElement)
        {
            if (view != null)
            {
                xmlElement.SetAttribute("index", Subchannel.Index.ToString());
                xmlElement.SetAttribute("type", view.GetType().Name);
                xmlElement.SetAttribute("name", ((IHandler)view).Name);
                xmlElement.SetAttribute("x", view.Location.X.ToString());
                xmlElement.SetAttribute("y", view.Location.Y.ToString());
                xmlElement.SetAttribute("width", view.Size.Width.ToString());
                xmlElement.SetAttribute("height", view.Size.Height.ToString());

                XmlElement parameters = xmlElement.OwnerDocument.CreateElement("Parameters");
                xmlElement.AppendChild(view.FillXmlElement(parameters));

                return xmlElement;
            }
            return null;
        }

        /// <summary>
        /// Does a linear search by simple type name, not full name, returns the first match, and
        /// returns null when nothing matches.
        /// </summary>
        public static Type GetType(string name)
        {
            foreach (Type type in types)
            {
                if (type.Name == name)
                {
                    return type;
                }
            }
            return null;
        }

        public Descriptor GetDescriptor()
        {
            // With no view open, a descriptor with empty strings is returned, so callers can test
            // for an empty Title.
            Descriptor descriptor = new Descriptor("", "", "");
            if (this.view != null)
            {
                descriptor = new Descriptor(view.GetType());
            }
            return descriptor;
        }

        /// <summary>
        /// A null element, or a type name not found in the collected list, leaves the node
        /// unchanged.
        /// </summary>
        public void LoadFromElement(XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                string name = xmlElement.GetAttribute("name");
                Type type = D625103NodeSubchannel.GetType(xmlElement.GetAttribute("type"));

                if (type != null)
                {
                    // The view constructor is picked by reflection from these six arguments, so
                    // every collected view class needs a constructor that accepts them. The block
                    // pushes its frames, so the view polls nothing, as on a channel of the container.
                    view = (IRadiometerView)Activator.CreateInstance(type, name, Subchannel, xmlElement != null ? xmlElement.SelectSingleNode("Parameters") : null, Subchannel.Index, NumberOfDeviceOnSerialPort.FirstExtended, _dateTime);
                    view.ControlBox = false;
                    view.MaximizeBox = false;
                    // The tree view's parent is cast to UserControl, and that control's form
                    // becomes the MDI container; the cast throws if the parent is some other kind
                    // of control.
                    view.MdiParent = ((UserControl)TreeView.Parent).ParentForm;
                    view.Show();

                    // The handlers are attached before the saved location and size are applied, so
                    // if Ctrl is held during loading those values are snapped as well.
                    view.Move += new EventHandler(view_Move);
                    view.Resize += new EventHandler(view_Resize);

                    Int32 x, y;
                    if (Int32.TryParse(xmlElement.GetAttribute("x"), out x) && Int32.TryParse(xmlElement.GetAttribute("y"), out y))
                    {
                        view.Location = new Point(x, y);
                    }
                    Int32 width, height;
                    if (Int32.TryParse(xmlElement.GetAttribute("width"), out width) && Int32.TryParse(xmlElement.GetAttribute("height"), out height))
                    {
                        view.Size = new Size(width, height);
                    }

                    Descriptor descriptor = (Descriptor)Attribute.GetCustomAttribute(type, typeof(Descriptor));

                    // For example, this gives "Subchannel 1 - Title (name)", using the saved name
                    // rather than the descriptor label.
                    Text = String.Format("{0} - {1}", Subchannel.Name, String.Format("{0} ({1})", descriptor.Title, name));
                    this.ContextMenuStrip = this.DeviceMenu;
                }
            }
        }

        /// <summary>
        /// Acts only when Ctrl alone is held, since ModifierKeys must equal Control exactly. It
        /// rounds the size down to multiples of 5, so 123×87 becomes 120×85; the Resize that
        /// follows finds the size already rounded and leaves it as it is.
        /// </summary>
        private void view_Resize(object sender, EventArgs e)
        {
            if (Control.ModifierKeys == Keys.Control)
            {
                Control c = (Control)sender;
                int width = 5 * (c.Size.Width / 5);
                int height = 5 * (c.Size.Height / 5);
                c.Size = new Size(width, height);
            }
        }

        /// <summary>
        /// Snaps the location the same way, but integer division truncates toward zero, so an X of
        /// -7 becomes -5, not -10.
        /// </summary>
        private void view_Move(object sender, EventArgs e)
        {
            if (Control.ModifierKeys == Keys.Control)
            {
                Control c = (Control)sender;
                int x = 5 * (c.Location.X / 5);
                int y = 5 * (c.Location.Y / 5);
                c.Location = new Point(x, y);
            }
        }

        /// <summary>
        /// The clicked item's position in LaunchMenu indexes types, and this holds because the menu
        /// was built from types in order. The view gets a null name and no parameters element, and
        /// the node text shows the descriptor's Label in place of a name.
        /// </summary>
        void AddDeviceMenuItem_Click(object sender, EventArgs e)
        {
            int index = LaunchMenu.Items.IndexOf(((ToolStripItem)sender));

            view = (IRadiometerView)Activator.CreateInstance(types[index], null, Subchannel, null, Subchannel.Index, NumberOfDeviceOnSerialPort.FirstExtended, _dateTime);
            view.ControlBox = false;
            view.MaximizeBox = false;
            view.MdiParent = ((UserControl)TreeView.Parent).ParentForm;
            view.Show();

            view.Move += new EventHandler(view_Move);
            view.Resize += new EventHandler(view_Resize);
            Descriptor descriptor = (Descriptor)Attribute.GetCustomAttribute(types[index], typeof(Descriptor));
            Text = String.Format("{0} - {1}", Subchannel.Name, String.Format("{0} ({1})", descriptor.Title, descriptor.Label));
            this.ContextMenuStrip = this.DeviceMenu;
        }

        /// <summary>
        /// Clearing view makes a later FillXmlElement return null; the node text and menu are left
        /// as they are, and RemoveDevice_Click resets those.
        /// </summary>
        public void Close()
        {
            if (view != null)
            {
                view.Close();
                view = null;
            }
        }

        /// <summary>
        /// Kept for a view opened later; safe when no view is open.
        /// </summary>
        public void UpdateDateTime(IDateTime dateTime)
        {
            _dateTime = dateTime;
            view?.SetDateTime(dateTime);
        }

        /// <summary>
        /// Can only be reached from the device menu, so a view exists; afterwards the text shows
        /// just the subchannel name again.
        /// </summary>
        void RemoveDevice_Click(object sender, EventArgs e)
        {
            Close();
            Text = String.Format("{0}", Subchannel.Name);
            this.ContextMenuStrip = LaunchMenu;
        }

        /// <summary>
        /// The dialog receives the node text and the current name. Only on OK is the new name
        /// stored on the view and the text rebuilt; cancelling changes nothing.
        /// </summary>
        void RenameDevice_Click(object sender, EventArgs e)
        {
            IHandler handler = (IHandler)view;
            RenameDialogForm dialog = new RenameDialogForm(Text, handler.Name);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                Descriptor descriptor = new Descriptor(view.GetType());
                handler.Name = dialog.Value;
                Text = String.Format("{0} - {1}", Subchannel.Name, descriptor.ToString(handler.Name));
            }
        }
    }
}
