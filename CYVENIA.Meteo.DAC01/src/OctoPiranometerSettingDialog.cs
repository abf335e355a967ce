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
        Dictionary<string, string> SettingSUN = new Dictionary<string, string>();        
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
        public Dictionary<string,string>SunSET
        {
            get{ return SettingSUN; }
        }
        public OctoPiranometerSettingDialog(Dictionary<string, string>_setting)
        {
            // Maps a stored type code to a combo index. 60 and 61 are swapped: 60 gives 3 ("не
            // настроен") and 61 gives 2 ("пиранометр"). button1_Click holds the inverse map, so
            // change both together.
            IntTyp Tt =new IntTyp(x=>{switch (x)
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
            // The caller's dictionary is kept, not copied, so checkbox toggles write into it even
            // if the dialog is cancelled.
            SettingSUN =_setting;
            // Keys without "_" are channel numbers. Each channel X also needs "X_N" and "X_T"
            // entries, and controls CHX, NMX and TYPX must exist (0–9).
            foreach(var it in SettingSUN.Keys.ToList())
            {
                if (!it.Contains("_"))
                {
                    groupBox1.Controls["CH" + it].Visible = true;
                    if (SettingSUN[it] == "1")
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
                    groupBox1.Controls["NM" + it].Text = SettingSUN[it+"_N"];
                    (groupBox1.Controls["TYP"+it]as ComboBox).Items.AddRange(itemsy);                                         
                    // 62 is passed as the fallback; it maps to index 4, "неизвестно".
                    var Typ = Custom.ByteTryParse(SettingSUN[it + "_T"],((byte)62));
                    var answewrTyp = Tt(Typ);                    
                    (groupBox1.Controls["TYP" + it] as ComboBox).SelectedIndex = answewrTyp;
                }
            }
        }




        /// <summary>
        /// Stores "1" or "0" for the channel and shows or hides its name and type fields to match.
        /// </summary>
        private void SetPiran(string _piran,bool _enable)
        {
            if (_enable)
            {
                SettingSUN[_piran] = "1";
                groupBox1.Controls["NM" + _piran].Visible = true;
                groupBox1.Controls["TYP" + _piran].Visible = true;
            }
            else
            {
                SettingSUN[_piran] = "0";
                groupBox1.Controls["NM" + _piran].Visible = false;
                groupBox1.Controls["TYP" + _piran].Visible = false;

            }
        }

        private void Piran_CheckedChanged(object sender, EventArgs e)
        {
            string numPiran = (sender as CheckBox).Name;
            bool enable = (sender as CheckBox).Checked;
            // Strips the "CH" prefix, so CH7 gives channel key "7".
            SetPiran(numPiran.Substring(2),enable);
        }

        /// <summary>
        /// Saves name and type for every channel, enabled or not, but validates only enabled ones.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // Keys are copied first because the loop writes to the dictionary, which would break a
            // live enumeration.
            List<string> sun = SettingSUN.Keys.ToList();
            string alert = string.Empty;
            foreach (var s in sun)
            {
                if (!s.Contains("_"))
                {
                    SettingSUN[s + "_N"] = groupBox1.Controls["NM" + s].Text;
                    int Ntyp = (groupBox1.Controls["TYP" + s] as ComboBox).SelectedIndex;
                    // With nothing selected (index -1), the code stays 5.
                    byte Ttyp = 5;
                    switch (Ntyp)
                    {
                        case 0:Ttyp = 58;
                            break;
                        case 1: Ttyp = 59;
                            break;
                        case 3: Ttyp = 60;
                            break;
                        case 2: Ttyp = 61;
                            break;
                        case 4: Ttyp = 62;
                            break;
                    }
                    SettingSUN[s + "_T"] = Ttyp.ToString();

                    if (SettingSUN[s] == "1")
                    {
                        if (string.IsNullOrEmpty(SettingSUN[s + "_N"]))
                        {
                            alert += "Имя для датчика на канале " + s + " неустановлено \r\n";
                        }
                        // 60 and 62 are the codes for "не настроен" and "неизвестно", so they
                        // count as no type chosen.
                        if ((SettingSUN[s + "_T"] == 60.ToString()) || (SettingSUN[s + "_T"] == 62.ToString()))
                        {
                            alert += "Тип датчика на канале " + s + " неустановлен \r\n";
                        }
                    }
                }
            }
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

        private void label2_Click(object sender, EventArgs e)
        {

        }

        private void button2_Click(object sender, EventArgs e)
        {
            
            }

        private void Ы3(object sender, EventArgs e)
        {

        }

        delegate int IntTyp(byte s);
    }
}
