namespace CYVENIA.Meteo.Container
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Communication;
    using Meteo.Service;

    /// <summary>
    /// Device choice: the types found by Custom.GetTypes, shown by their Descriptor text. The
    /// virtual block is offered on a port only; in a polled hub mode only the types that answer
    /// polls (IRequest) are offered.
    /// </summary>
    internal class ChoiceDeviceForm : Form
    {
        readonly List<Type> types = new List<Type>();
        readonly ListBox typesListBox = new ListBox();

        public ChoiceDeviceForm(ILink link) : this(link, 0)
        {
        }

        public ChoiceDeviceForm(ILink link, uint hubRegim)
        {
            foreach (Type type in Custom.GetTypes())
                if ((link is Hub || type != typeof(VirtualBlock)) && (hubRegim == 0 || typeof(IRequest).IsAssignableFrom(type)))
                {
                    types.Add(type);
                    typesListBox.Items.Add(new Descriptor(type).ToString());
                }
            if (types.Count > 0)
                typesListBox.SelectedIndex = 0;
            typesListBox.SetBounds(10, 10, 280, 145);
            DialogFrame.Build(this, link.Name, 200, typesListBox);
        }

        public Type TakenType
        {
            get { return typesListBox.SelectedIndex < 0 ? null : types[typesListBox.SelectedIndex]; }
        }
    }
}
