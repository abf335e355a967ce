/*
 * Edits per-channel sensor settings held in a string dictionary that the caller passes in and
 * reads back through Setting. Each key without an underscore is a channel number mapped to "1" or
 * "0". Companion keys "<n>_N" hold the sensor name and "<n>_T" a numeric type code. The channel's
 * CH, NM and TYP controls are looked up by name from that number. The constructor fills the
 * controls, checkbox changes write the enable flag back at once through SetPiran, and the OK
 * handler copies names and type codes back and checks enabled channels before closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace CYVENIA.Meteo.DAC01
{
    public partial  class OctoPiranometerSettingDialog : Form
    {
        double offsetQ;
        double offsetD;
        double offsetR;
        double coefficientQ;
        double coefficientD;
        double coefficientR;
        /// <summary>
        /// Replaced by the caller's dictionary in the parameterised constructor; with the
        /// parameterless constructor it stays empty, so OK finds no keys, raises no alert and
        /// closes.
        /// </summary>
        Dictionary<string, string> setting = new Dictionary<string, string>();        
        Hashtable errWith = new Hashtable();
        public OctoPiranometerSettingDialog()
        {
            InitializeComponent();                                       
        }


        public double OffsetQ
        {
            get { return offsetQ; }
        }

        public double OffsetD
        {
            get { return offsetD; }
        }

        public double OffsetR
        {
            get { return offsetR; }
        }

        public double CoefficientQ
        {
            get { return coefficientQ; }
        }

        public double CoefficientD
        {
            get{ return coefficientD; }
        }

        public double CoefficientR
        {
            get { return coefficientR; }
        }
        public Dictionary<string,string>Setting
        {
            get{ return setting; }
        }
        /// <summary>
        /// Precondition: every channel key needs "_N" and "_T" companions in the dictionary and
        /// matching CH, NM and TYP controls in groupBox1, otherwise the dictionary indexer or the
        /// control lookup throws.
        /// </summary>
        public OctoPiranometerSettingDialog(Dictionary<string, string>_setting)
        {
            // Maps a stored type code to a position in typeNames, whose order is not that of the
            // codes: 60 selects index 3 ("не настроен") and 61 selects index 2 ("пиранометр"); any
            // code outside 58–62 falls to 4, "неизвестно".
            IntTyp typeIndex =new IntTyp(x=>{switch (x)
                                     {
                                         case 58:return 0;                                         
                                         case 59:return 1;                                         
                                         case 60:return 3;                                         
                                         case 61:return 2;
                                         case 62: return 4;
                                         default:return 4;
                                     }
                                     });
            InitializeComponent();
            // The dictionary is kept by reference, so every later write in this dialog lands in
            // the caller's own object.
            setting =_setting;
            // Keys are snapshotted with ToList because checking a box below raises CheckedChanged,
            // whose handler writes back into this same dictionary.
            foreach(var it in setting.Keys.ToList())
            {
                if (!it.Contains("_"))
                {
                    groupBox1.Controls["CH" + it].Visible = true;
                    // Only the exact string "1" enables a channel; any other value hides its name
                    // and type fields.
                    if (setting[it] == "1")
                    {
                        (groupBox1.Controls["CH" + it] as CheckBox).Checked = true;
                        groupBox1.Controls["NM" + it].Visible = true;
                        groupBox1.Controls["TYP" + it].Visible = true;
                    }
                    else
                    {
                        (groupBox1.Controls["CH" + it] as CheckBox).Checked = false;
                        groupBox1.Controls["NM" + it].Visible = false;
                        groupBox1.Controls["TYP" + it].Visible = false;
                    }
                    groupBox1.Controls["NM" + it].Text = setting[it+"_N"];
                    (groupBox1.Controls["TYP"+it]as ComboBox).Items.AddRange(typeNames);                                         
                    var typeCode = Custom.ByteTryParse(setting[it + "_T"],62);
                    (groupBox1.Controls["TYP" + it] as ComboBox).SelectedIndex = typeIndex(typeCode);
                }
            }
        }




        /// <summary>
        /// Writes the enable flag for channel _piran into the shared dictionary at once and shows
        /// or hides that channel's name and type fields to match.
        /// </summary>
        private void SetPiran(string _piran,bool _enable)
        {
            if (_enable)
            {
                setting[_piran] = "1";
                groupBox1.Controls["NM" + _piran].Visible = true;
                groupBox1.Controls["TYP" + _piran].Visible = true;
            }
            else
            {
                setting[_piran] = "0";
                groupBox1.Controls["NM" + _piran].Visible = false;
                groupBox1.Controls["TYP" + _piran].Visible = false;

            }
        }

        private void Piran_CheckedChanged(object sender, EventArgs e)
        {
            string numPiran = (sender as CheckBox).Name;
            bool enable = (sender as CheckBox).Checked;
            // Strips the "CH" prefix from the checkbox name, so "CH7" becomes channel key "7".
            SetPiran(numPiran.Substring(2),enable);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Snapshot of the keys, since the loop adds or overwrites "_N" and "_T" entries while
            // it runs.
            List<string> keys = setting.Keys.ToList();
            string alert = string.Empty;
            foreach (var s in keys)
            {
                if (!s.Contains("_"))
                {
                    setting[s + "_N"] = groupBox1.Controls["NM" + s].Text;
                    int typeIndex = (groupBox1.Controls["TYP" + s] as ComboBox).SelectedIndex;
                    // Inverse of the constructor's mapping: index 2 stores 61 and index 3 stores
                    // 60; with nothing selected (index -1) the code stays 5.
                    byte typeCode = 5;
                    switch (typeIndex)
                    {
                        case 0:typeCode = 58;
                            break;
                        case 1: typeCode = 59;
                            break;
                        case 3: typeCode = 60;
                            break;
                        case 2: typeCode = 61;
                            break;
                        case 4: typeCode = 62;
                            break;
                    }
                    setting[s + "_T"] = typeCode.ToString();

                    // Names and types are saved for every channel, but only enabled ones are
                    // checked; codes 60 and 62, the "не настроен" and "неизвестно" entries, count
                    // as an unset type.
                    if (setting[s] == "1")
                    {
                        if (string.IsNullOrEmpty(setting[s + "_N"]))
                        {
                            alert += "Имя для датчика на канале " + s + " неустановлено \r\n";
                        }
                        if ((setting[s + "_T"] == 60.ToString()) || (setting[s + "_T"] == 62.ToString()))
                        {
                            alert += "Тип датчика на канале " + s + " неустановлен \r\n";
                        }
                    }
                }
            }
            // Setting DialogResult to OK closes a modally shown form and returns OK to the caller.
            if (string.IsNullOrEmpty(alert))
            {              
                DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show(alert, "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // button1 carries no DialogResult (under Mono a button's OK closes the dialog
                // before Click runs), so None keeps the dialog open for corrections.
                DialogResult = DialogResult.None;
            }

        }

        /// <summary>
        /// Empty handler that the designer subscribes to all three column labels; deleting it means
        /// deleting those subscriptions too.
        /// </summary>
        private void label2_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The form closes with Cancel through the button's DialogResult property. Enable flags
        /// already written by SetPiran stay in the caller's dictionary, while names and types are
        /// copied back only on OK.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            
            }

        /// <summary>
        /// Empty handler subscribed to NM4's Enter event in the designer.
        /// </summary>
        private void NM4_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Signature of the code-to-index mapping built in the constructor.
        /// </summary>
        delegate int IntTyp(byte s);
    }
}
