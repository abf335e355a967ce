/*
 * Tree node for one subchannel that lets the user attach one device window to it, saves that
 * window's placement and parameters to XML, and rebuilds it on load. A static constructor finds,
 * by reflection, the window classes that can be attached, and their order fixes the order of the
 * launch menu. A window created from the menu or from XML becomes an MDI child of the form that
 * holds the tree. Its move, resize and storm events are hooked, and storms are passed up to the
 * parent block node. The node shows the launch menu while no window is attached and the
 * rename/remove menu once one is.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Service.DateAndTime;

namespace CYVENIA.Meteo.D6271
{
    class D6251NodeSubchannel : TreeNode
    {
        private static List<Type> types;
        /// <summary>
        /// Runs once per process, so the list of attachable types is fixed before any node is
        /// built.
        /// </summary>
        static D6251NodeSubchannel()
        {
            types = new List<Type>();
            foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
            {
                // A type qualifies only if it is a class deriving from Form, implements IHandler
                // and carries a Descriptor attribute. The block node also has the attribute and
                // the interface, but it is a TreeNode, so it is left out.
                if (type.IsClass && (typeof(Form)).IsAssignableFrom(type) && (typeof(IHandler)).IsAssignableFrom(type) && Attribute.GetCustomAttribute(type, typeof(Descriptor)) != null)
                {
                    types.Add(type);
                }
            }
        }

        /// <summary>
        /// Shown while no window is attached. Its items are in the same order as types, and
        /// AddDeviceMenuItem_Click relies on that order.
        /// </summary>
        private ContextMenuStrip LaunchMenu = new ContextMenuStrip();
        /// <summary>
        /// Shown once a window is attached; it offers rename and remove for that window.
        /// </summary>
        private ContextMenuStrip DeviceMenu = new ContextMenuStrip();

        public D6251NodeSubchannel(D6251Subchannel Subchannel)
        {
            this.Subchannel = Subchannel;
            this.Text = Subchannel.Name;

            foreach (Type type in types)
            {
                Descriptor descriptor = (Descriptor)Attribute.GetCustomAttribute(type, typeof(Descriptor));
                // Each qualifying type gets one item titled from its attribute. All items share
                // one handler, which tells them apart by their position.
                LaunchMenu.Items.Add(descriptor.Title).Click += AddDeviceMenuItem_Click;
            }

            DeviceMenu.Items.Add("Переименовать").Click += RenameDevice_Click;
            DeviceMenu.Items.Add(new ToolStripSeparator());
            DeviceMenu.Items.Add("Удалить").Click += RemoveDevice_Click;

            ContextMenuStrip = LaunchMenu;
        }

        public D6251NodeSubchannel(D6251Subchannel Subchannel, IDateTime dateTime)
            : this(Subchannel)
        {
            _dateTime = dateTime;
        }

        /// <summary>
        /// Null while nothing is attached; Close and RemoveDevice_Click set it back to null.
        /// </summary>
        private RadiometerView view;
        private D6251Subchannel Subchannel;
        private IDateTime _dateTime;

        /// <summary>
        /// Writes index, short type name, device name, position and size as attributes, plus a
        /// Parameters child filled by the window. Returns null when no window is attached, so the
        /// block node leaves this subchannel out. LoadFromElement reads the same attributes back.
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

                XmlElement xmlParameters = xmlElement.OwnerDocument.CreateElement("Parameters");
                xmlElement.AppendChild(view.FillXmlElement(xmlParameters));

                return xmlElement;
            }
            return null;
        }

        /// <summary>
        /// Matches the short class name saved by FillXmlElement and returns the first match in
        /// reflection order. It returns null when nothing matches, and LoadFromElement then skips
        /// the entry.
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

        /// <summary>
        /// With no window the descriptor has empty fields. The block node checks for an empty title
        /// and then shows only the subchannel name.
        /// </summary>
        public Descriptor GetDescriptor()
        {
            Descriptor descriptor = new Descriptor("", "", "");
            if (view != null)
            {
                descriptor = new Descriptor(view.GetType());
            }
            return descriptor;
        }

        public void LoadFromElement(XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                string name = xmlElement.GetAttribute("name");
                Type type = GetType(xmlElement.GetAttribute("type"));
                if (type != null)
                {
                    // The arguments match the five-parameter view constructor: saved name, this
                    // subchannel as the link, the saved Parameters element, the current date-time
                    // source and the subchannel index.
                    view = (RadiometerView)Activator.CreateInstance(type, name, Subchannel, xmlElement != null ? xmlElement.SelectSingleNode("Parameters") : null, _dateTime, Subchannel.Index);

                    view.ControlBox = false;
                    view.MaximizeBox = false;
                    // The tree view must sit directly in a UserControl; any other parent makes
                    // this cast throw.
                    view.MdiParent = ((UserControl)this.TreeView.Parent).ParentForm;
                    view.Show();
                    view.Move += view_Move;
                    view.Resize += view_Resize;
                    view.Storm += view_Storm;

                    int x, y;
                    // Position is applied only when both x and y parse, and size only when both
                    // width and height parse. Otherwise the window keeps the place Show gave it.
                    if (Int32.TryParse(xmlElement.GetAttribute("x"), out x) && Int32.TryParse(xmlElement.GetAttribute("y"), out y))
                    {
                        view.Location = new Point(x, y);
                    }

                    int width, height;
                    if (Int32.TryParse(xmlElement.GetAttribute("width"), out width) && Int32.TryParse(xmlElement.GetAttribute("height"), out height))
                    {
                        view.Size = new Size(width, height);
                    }

                    Descriptor descriptor = (Descriptor)Attribute.GetCustomAttribute(type, typeof(Descriptor));
                    // Example: a window with title T saved under name N shows as the subchannel
                    // name followed by " - T (N)".
                    Text = string.Format("{0} - {1}", Subchannel.Name, string.Format("{0} ({1})", descriptor.Title, name));
                    ContextMenuStrip = DeviceMenu;
                }
            }
        }

        private void view_Resize(object sender, EventArgs e)
        {
            // Holding Ctrl while resizing snaps width and height down to a multiple of 5, so 203 x
            // 98 becomes 200 x 95. Rounding an already rounded size gives the same size, so a
            // nested Resize changes nothing.
            if (Control.ModifierKeys == Keys.Control)
            {
                Form form = (Form)sender;
                int rw = 5 * (form.Size.Width / 5);
                int rh = 5 * (form.Size.Height / 5);
                form.Size = new Size(rw, rh);
            }
        }

        private void view_Move(object sender, EventArgs e)
        {
            if (Control.ModifierKeys == Keys.Control)
            {
                Form form = (Form)sender;
                // Positions snap the same way. Integer division truncates toward zero, so X = -7
                // becomes -5, not -10.
                int rx = 5 * (form.Location.X / 5);
                int ry = 5 * (form.Location.Y / 5);
                form.Location = new Point(rx, ry);
            }
        }

        /// <summary>
        /// The view's storm goes on through the block's node, which the container listens to.
        /// </summary>
        private void view_Storm(object sender, StormEventArgs e)
        {
            ((D6271Node)Parent).OnStorm(e.Criterion);
        }

        private void AddDeviceMenuItem_Click(object sender, EventArgs e)
        {
            // The clicked item's position in LaunchMenu is its index in types, because both were
            // filled in the same loop.
            int index = LaunchMenu.Items.IndexOf((ToolStripItem)sender);

            // A window made from the menu gets a null name and no parameter element.
            view = (RadiometerView)Activator.CreateInstance(types[index], null, Subchannel, null, _dateTime, Subchannel.Index);
            view.ControlBox = false;
            view.MaximizeBox = false;
            view.MdiParent = ((UserControl)this.TreeView.Parent).ParentForm;
            view.Show();
            view.Move += view_Move;
            view.Resize += view_Resize;
            view.Storm += view_Storm;

            Descriptor descriptor = (Descriptor)Attribute.GetCustomAttribute(types[index], typeof(Descriptor));
            // Unlike a loaded window, the text shows the attribute's label in place of a device
            // name.
            Text = string.Format("{0} - {1}", Subchannel.Name, string.Format("{0} ({1})", descriptor.Title, descriptor.Label));
            ContextMenuStrip = DeviceMenu;
        }

        /// <summary>
        /// Setting view to null makes repeated calls do nothing. The block node calls this for each
        /// child when it closes.
        /// </summary>
        public void Close()
        {
            if (view != null)
            {
                view.Close();
                view = null;
            }
        }

        private void RemoveDevice_Click(object sender, EventArgs e)
        {
            Close();
            this.Text = string.Format("{0}", Subchannel.Name);
            ContextMenuStrip = LaunchMenu;
        }

        private void RenameDevice_Click(object sender, EventArgs e)
        {
            // This handler is reachable only through DeviceMenu, which is assigned only once a
            // window exists, so view is not null here.
            IHandler instance = view;
            RenameDialogForm dialog = new RenameDialogForm(this.Text, instance.Name);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                Descriptor descriptor = new Descriptor(view.GetType());

                // The name changes only on OK; Cancel leaves both the window and the node text as
                // they were.
                instance.Name = dialog.Value;

                Text = string.Format("{0} - {1}", Subchannel.Name, descriptor.ToString(instance.Name));
            }
        }

        public void UpdateDateTime(IDateTime dateTime)
        {
            // Kept for a view opened later; safe when no view is open.
            _dateTime = dateTime;
            view?.SetDateTime(dateTime);
        }
    }
}
