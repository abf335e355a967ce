/*
 * A settings dialog for up to eight named channels (S, D, Q, R, B, Qk, Qet, X). The constructor
 * copies a dictionary into settingSUN8 and fills one checkbox plus a _Z and a _K box per channel.
 * Checking a box calls SetPiran, which writes a 1/0 flag and shows or hides that channel's boxes.
 * Validating writes each typed number back under the box name. OK parses the S, D and Q boxes into
 * the offset and coefficient properties.
 */
using System; 
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;


namespace CYVENIA.Meteo.D8XXX

{
    public class OctoPiranometerSettingDialog : Form
    {
        /// <summary>
        /// The six offset and coefficient fields are filled only by button1_Click.
        /// </summary>
        private double offsetQ;
        private double offsetD;
        private double offsetS;
        private double coefficientQ;
        private double coefficientD;
        private double coefficientS;
        private GroupBox groupBox1;
        private Button button1;
        private Button button2;
        private CheckBox X;
        private CheckBox Qet;
        private CheckBox Qk;
        private CheckBox B;
        private CheckBox R;
        private CheckBox Q;
        private CheckBox D;
        private CheckBox S;
        private TextBox X_K;
        private TextBox X_Z;
        private TextBox Qet_K;
        private TextBox Qet_Z;
        private TextBox Qk_K;
        private TextBox Qk_Z;
        private TextBox B_K;
        private TextBox B_Z;
        private TextBox R_K;
        private TextBox R_Z;
        private Label label2;
        private TextBox Q_K;
        private TextBox D_K;
        private TextBox S_K;
        private TextBox Q_Z;
        private TextBox D_Z;
        private TextBox S_Z;
        /// <summary>
        /// Each channel name maps to a 1/0 enable flag, and name_Z and name_K map to its two
        /// numbers.
        /// </summary>
        private Dictionary<string, double> settingSUN8 = new Dictionary<string, double>();

        /// <summary>
        /// Maps a text box name to the ErrorProvider made for it, so each box gets at most one
        /// provider.
        /// </summary>
        private Hashtable errWith = new Hashtable();

        private IContainer components = null;

        public double OffsetQ    { get { return offsetQ; } }
        public double OffsetD    { get { return offsetD; } }
        public double OffsetS    { get { return offsetS; } }

        public double CoefficientQ   { get { return coefficientQ; } }
        public double CoefficientD   { get { return coefficientD; } }
        public double CoefficientS   { get { return coefficientS; } }

        /// <summary>
        /// This is the same instance the dialog edits, not a snapshot, so it holds edits made
        /// before a cancel.
        /// </summary>
        public Dictionary<string, double> SETSUN8 { get { return settingSUN8; } }    
        /// <summary>
        /// With this constructor the dictionary stays empty and every _Z/_K box stays hidden.
        /// </summary>
        public OctoPiranometerSettingDialog()
        {
            InitializeComponent();
        }

        public OctoPiranometerSettingDialog(Dictionary<string, double> _setting, string[] _names)
        {
            InitializeComponent();

            // The dialog edits a copy, so the caller's dictionary stays as it was when the dialog
            // is cancelled; SETSUN8 gives the edited one.
            settingSUN8 = new Dictionary<string, double>(_setting);
            // Only these eight exact names are kept, in dictionary order; a channel absent from
            // _setting is never set up.
            List<string> keys = settingSUN8.Keys.Where(x => x.Equals("S") || x.Equals("R") || x.Equals("D") || x.Equals("Q") || x.Equals("B") || x.Equals("Qk") || x.Equals("Qet") || x.Equals("X")).ToList();
            //для всех пираномов
            foreach (string key in keys)
            {
                if (!key.Contains("_"))
                {
                    // A channel in _names needs both name_Z and name_K in the dictionary, or the
                    // indexing below throws KeyNotFoundException.
                    if (_names.Contains(key))
                    {
                        //показывать
                        groupBox1.Controls[key].Visible = true;
                        ((TextBox)groupBox1.Controls[key + "_Z"]).Text = settingSUN8[key + "_Z"].ToString("F");
                        ((TextBox)groupBox1.Controls[key + "_K"]).Text = settingSUN8[key + "_K"].ToString("F");
                        //если включен
                        if (settingSUN8[key] > 0)
                        {
                            ((CheckBox)groupBox1.Controls[key]).Checked = true;
                            // Setting Checked from false to true raises CheckedChanged, so
                            // SetPiran has already stored 1. For example, a stored 3 becomes 1.
                            groupBox1.Controls[key + "_Z"].Visible = true;
                            groupBox1.Controls[key + "_K"].Visible = true;
                        }
                        else
                        {
                            ((CheckBox)groupBox1.Controls[key]).Checked = false;
                            groupBox1.Controls[key + "_Z"].Visible = false;
                            groupBox1.Controls[key + "_K"].Visible = false;
                        }

                    }
                    else
                    {
                        // A channel that is not in _names is set to 0 (off).
                        SetPiran(key, false);
                        ((CheckBox)groupBox1.Controls[key]).Checked = false;
                        // Controls[string] finds a control by its Name, so every control name must
                        // match these key strings exactly.
                        groupBox1.Controls[key + "_Z"].Visible = false;
                        groupBox1.Controls[key + "_K"].Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Turning a channel off only zeroes its flag; its _Z and _K values stay in the dictionary.
        /// </summary>
        private void SetPiran(string _piran, bool _enable)
        {
            
            if (_enable)
            {
                settingSUN8[_piran] = 1;
                groupBox1.Controls[_piran + "_Z"].Visible = true;
                groupBox1.Controls[_piran + "_K"].Visible = true;
            }
            else
            {
                settingSUN8[_piran] = 0;
                groupBox1.Controls[_piran + "_Z"].Visible = false;
                groupBox1.Controls[_piran + "_K"].Visible = false;
            }
        }
        /// <summary>
        /// Each of the eight checkboxes is wired here, and its Name is the channel key.
        /// </summary>
        private void Piran_CheckedChanged(object sender, EventArgs e)
        {
            string _piran = ((CheckBox)sender).Name;
            bool _enable = ((CheckBox)sender).Checked;
            SetPiran(_piran, _enable);


        }
        /// <summary>
        /// The text is parsed as OK parses it (a comma or a dot before the decimals) and stored
        /// under the text box name, for example "S_Z". Invalid text cancels validation, so focus
        /// stays in the box.
        /// </summary>
        private void textBoxMy_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            double val = Double.MinValue;
            string key = ((TextBox)sender).Name;
            string val_str = ((TextBox)sender).Text;
            // A thousands separator fails the parse: "1,000.5" becomes "1.000.5".
            if (double.TryParse(val_str.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out val))
            {

                // Clears a mark left by an earlier bad entry in the same box.
                if (errWith.ContainsKey(key)) ((ErrorProvider)errWith[key]).Clear();
                settingSUN8[key] = val;
            }
            else
            {
                if (!errWith.ContainsKey(key))
                {

                    // The provider is added to components, so Dispose releases it along with the
                    // form.
                    ErrorProvider ep = new ErrorProvider(components);
                    errWith[key] = ep;
                }
                ((ErrorProvider)errWith[key]).SetError((TextBox)sender, "Неверный формат данных");
                ((ErrorProvider)errWith[key]).SetIconPadding((TextBox)sender, -10);
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Only the S, D and Q pairs are checked here; the other channels' values reach the
        /// dictionary only through Validating. For example, a visible S_Z holding "abc" gives res
        /// false and the dialog stays open.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            bool res = true;
            // Commas become dots and the invariant culture is used, so "0,5" and "0.5" both give
            // 0.5. The non-short-circuit &= runs every parse, and a failed parse leaves its field
            // at 0; only a shown box must hold a number (a hidden one may be empty).
            res &= double.TryParse(S_Z.Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out offsetS) || !S_Z.Visible;
            res &= double.TryParse(S_K.Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out coefficientS) || !S_K.Visible;
            res &= double.TryParse(D_Z.Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out offsetD) || !D_Z.Visible;
            res &= double.TryParse(D_K.Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out coefficientD) || !D_K.Visible;
            res &= double.TryParse(Q_Z.Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out offsetQ) || !Q_Z.Visible;
            res &= double.TryParse(Q_K.Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out coefficientQ) || !Q_K.Visible;
            // button1 carries no DialogResult (under Mono a button's OK closes the dialog before
            // Click runs), so None keeps the form open.
            DialogResult = res ? DialogResult.OK : DialogResult.None;
        }

        protected override void Dispose(bool disposing)
        {
            // components also holds the ErrorProviders created during validation.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every text box starts hidden and the constructor shows the ones it needs; each box's
        /// Validating handler is attached here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.groupBox1 = new GroupBox();
            this.X_K = new TextBox();
            this.X_Z = new TextBox();
            this.Qet_K = new TextBox();
            this.Qet_Z = new TextBox();
            this.Qk_K = new TextBox();
            this.Qk_Z = new TextBox();
            this.B_K = new TextBox();
            this.B_Z = new TextBox();
            this.R_K = new TextBox();
            this.R_Z = new TextBox();
            this.X = new CheckBox();
            this.Qet = new CheckBox();
            this.Qk = new CheckBox();
            this.B = new CheckBox();
            this.R = new CheckBox();
            this.Q = new CheckBox();
            this.D = new CheckBox();
            this.S = new CheckBox();
            this.label2 = new Label();
            this.Q_K = new TextBox();
            this.D_K = new TextBox();
            this.S_K = new TextBox();
            this.Q_Z = new TextBox();
            this.D_Z = new TextBox();
            this.S_Z = new TextBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.X_K);
            this.groupBox1.Controls.Add(this.X_Z);
            this.groupBox1.Controls.Add(this.Qet_K);
            this.groupBox1.Controls.Add(this.Qet_Z);
            this.groupBox1.Controls.Add(this.Qk_K);
            this.groupBox1.Controls.Add(this.Qk_Z);
            this.groupBox1.Controls.Add(this.B_K);
            this.groupBox1.Controls.Add(this.B_Z);
            this.groupBox1.Controls.Add(this.R_K);
            this.groupBox1.Controls.Add(this.R_Z);
            this.groupBox1.Controls.Add(this.X);
            this.groupBox1.Controls.Add(this.Qet);
            this.groupBox1.Controls.Add(this.Qk);
            this.groupBox1.Controls.Add(this.B);
            this.groupBox1.Controls.Add(this.R);
            this.groupBox1.Controls.Add(this.Q);
            this.groupBox1.Controls.Add(this.D);
            this.groupBox1.Controls.Add(this.S);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.Q_K);
            this.groupBox1.Controls.Add(this.D_K);
            this.groupBox1.Controls.Add(this.S_K);
            this.groupBox1.Controls.Add(this.Q_Z);
            this.groupBox1.Controls.Add(this.D_Z);
            this.groupBox1.Controls.Add(this.S_Z);
            this.groupBox1.Dock = DockStyle.Top;
            this.groupBox1.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.groupBox1.Location = new Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(746, 116);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Параметры";
            // 
            // X_K
            // 
            this.X_K.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.X_K.Location = new Point(673, 79);
            this.X_K.Name = "X_K";
            this.X_K.Size = new Size(63, 22);
            this.X_K.TabIndex = 19;
            this.X_K.Visible = false;
            this.X_K.Validating += new CancelEventHandler(this.textBoxMy_Validating);
            // 
            // X_Z
            // 
            this.X_Z.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.X_Z.Location = new Point(673, 46);
            this.X_Z.Name = "X_Z";
            this.X_Z.Size = new Size(63, 22);
            this.X_Z.TabIndex = 18;
            this.X_Z.Visible = false;
            this.X_Z.Validating += new CancelEventHandler(this.textBoxMy_Validating);
            // 
            // Qet_K
            // 
            this.Qet_K.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.Qet_K.Location = new Point(604, 79);
            this.Qet_K.Name = "Qet_K";
            this.Qet_K.Size = new Size(63, 22);
            this.Qet_K.TabIndex = 17;
            this.Qet_K.Visible = false;
            this.Qet_K.Validating += new CancelEventHandler(this.textBoxMy_Validating);
            // 
            // Qet_Z
            // 
            this.Qet_Z.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.Qet_Z.Location = new Point(604, 46);
            this.Qet_Z.Name = "Qet_Z";
            this.Qet_Z.Size = new Size(63, 22);
            this.Qet_Z.TabIndex = 16;
            this.Qet_Z.Visible = false;
            this.Qet_Z.Validating += new CancelEventHandler(this.textBoxMy_Validating);
            // 
            // Qk_K
            // 
            this.Qk_K.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.Qk_K.Location = new Point(535, 79);
            this.Qk_K.Name = "Qk_K";
            this.Qk_K.Size = new Size(63, 22);
            this.Qk_K.TabIndex = 15;
            this.Qk_K.Visible = false;
            this.Qk_K.Validating += new CancelEventHandler(this.textBoxMy_Validating);
            // 
            // Qk_Z
            // 
            this.Qk_Z.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.Qk_Z.Location = new Point(535, 46);
            this.Qk_Z.Name = "Qk_Z";
            this.Qk_Z.Size = new Size(63, 22);
            this.Qk_Z.TabIndex = 14;
            this.Qk_Z.Visible = false;
            this.Qk_Z.Validating += new CancelEventHandler(this.textBoxMy_Validating);
            // 
            // B_K
            // 
            this.B_K.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.B_K.Location = new Point(466, 79);
            this.B_K.Name = "B_K";
            this.B_K.Size = new Size(63, 22);
            this.B_K.TabIndex = 13;
            this.B_K.Visible = false;
            this.B_K.Validating += new CancelEventHandler(this.textBoxMy_Validating);
            // 
            // B_Z
            // 
            this.B_Z.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.B_Z.Location = new Point(466, 44);
            this.B_Z.Name = "B_Z";
            this.B_Z.Size = new Size(63, 22);
            this.B_Z.TabIndex = 12;
            this.B_Z.Visible = false;
            this.B_Z.Validating += new CancelEventHandler(this.textBoxMy_Validating);
            // 
            // R_K
            // 
            this.R_K.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.R_K.Location = new Point(397, 79);
            this.R_K.Name = "R_K";
            this.R_K.Size = new Size(63, 22);
            this.R_K.TabIndex = 11;
            this.R_K.Visible = false;
            this.R_K.Validating += new CancelEventHandler(this.textBoxMy_Validating);
            // 
            // R_Z
            // 
            this.R_Z.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.R_Z.Location = new Point(397, 44);
            this.R_Z.Name = "R_Z";
            this.R_Z.Size = new Size(63, 22);
            this.R_Z.TabIndex = 10;
            this.R_Z.Visible = false;
            this.R_Z.Validating += new CancelEventHandler(this.textBoxMy_Validating);
            // 
            // X
            // 
            this.X.AutoSize = true;
            this.X.Location = new Point(687, 21);
            this.X.Name = "X";
            this.X.Size = new Size(35, 20);
            this.X.TabIndex = 9;
            this.X.Text = "X";
            this.X.UseVisualStyleBackColor = true;
            this.X.CheckedChanged += new EventHandler(this.Piran_CheckedChanged);
            // 
            // Qet
            // 
            this.Qet.AutoSize = true;
            this.Qet.Location = new Point(619, 21);
            this.Qet.Name = "Qet";
            this.Qet.Size = new Size(48, 20);
            this.Qet.TabIndex = 8;
            this.Qet.Text = "Qet";
            this.Qet.UseVisualStyleBackColor = true;
            this.Qet.CheckedChanged += new EventHandler(this.Piran_CheckedChanged);
            // 
            // Qk
            // 
            this.Qk.AutoSize = true;
            this.Qk.Location = new Point(547, 21);
            this.Qk.Name = "Qk";
            this.Qk.Size = new Size(44, 20);
            this.Qk.TabIndex = 7;
            this.Qk.Text = "Qk";
            this.Qk.UseVisualStyleBackColor = true;
            this.Qk.CheckedChanged += new EventHandler(this.Piran_CheckedChanged);
            // 
            // B
            // 
            this.B.AutoSize = true;
            this.B.Location = new Point(485, 18);
            this.B.Name = "B";
            this.B.Size = new Size(36, 20);
            this.B.TabIndex = 6;
            this.B.Text = "B";
            this.B.UseVisualStyleBackColor = true;
            this.B.CheckedChanged += new EventHandler(this.Piran_CheckedChanged);
            // 
            // R
            // 
            this.R.AutoSize = true;
            this.R.Location = new Point(414, 18);
            this.R.Name = "R";
            this.R.Size = new Size(37, 20);
            this.R.TabIndex = 5;
            this.R.Text = "R";
            this.R.UseVisualStyleBackColor = true;
            this.R.CheckedChanged += new EventHandler(this.Piran_CheckedChanged);
            // 
            // Q
            // 
            this.Q.AutoSize = true;
            this.Q.Location = new Point(345, 18);
            this.Q.Name = "Q";
            this.Q.Size = new Size(37, 20);
            this.Q.TabIndex = 4;
            this.Q.Text = "Q";
            this.Q.UseVisualStyleBackColor = true;
            this.Q.CheckedChanged += new EventHandler(this.Piran_CheckedChanged);
            // 
            // D
            // 
            this.D.AutoSize = true;
            this.D.Location = new Point(279, 18);
            this.D.Name = "D";
            this.D.Size = new Size(37, 20);
            this.D.TabIndex = 3;
            this.D.Text = "D";
            this.D.UseVisualStyleBackColor = true;
            this.D.CheckedChanged += new EventHandler(this.Piran_CheckedChanged);
            // 
            // S
            // 
            this.S.AutoSize = true;
            this.S.Location = new Point(207, 18);
            this.S.Name = "S";
            this.S.Size = new Size(36, 20);
            this.S.TabIndex = 2;
            this.S.Text = "S";
            this.S.UseVisualStyleBackColor = true;
            this.S.CheckedChanged += new EventHandler(this.Piran_CheckedChanged);
            // 
            // label2
            // 
            this.label2.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new Point(6, 46);
            this.label2.Name = "label2";
            this.label2.Size = new Size(178, 50);
            this.label2.TabIndex = 1;
            this.label2.Text = "           Коррекция нуля, мВ:\r\n\r\nКоэффициент, мВ · м²/кВт:";
            this.label2.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // Q_K
            // 
            this.Q_K.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.Q_K.Location = new Point(328, 79);
            this.Q_K.Name = "Q_K";
            this.Q_K.Size = new Size(63, 22);
            this.Q_K.TabIndex = 0;
            this.Q_K.Visible = false;
            this.Q_K.Validating += new CancelEventHandler(this.textBoxMy_Validating);
            // 
            // D_K
            // 
            this.D_K.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.D_K.Location = new Point(259, 79);
            this.D_K.Name = "D_K";
            this.D_K.Size = new Size(63, 22);
            this.D_K.TabIndex = 0;
            this.D_K.Visible = false;
            this.D_K.Validating += new CancelEventHandler(this.textBoxMy_Validating);
            // 
            // S_K
            // 
            this.S_K.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.S_K.Location = new Point(190, 79);
            this.S_K.Name = "S_K";
            this.S_K.Size = new Size(63, 22);
            this.S_K.TabIndex = 0;
            this.S_K.Visible = false;
            this.S_K.Validating += new CancelEventHandler(this.textBoxMy_Validating);
            // 
            // Q_Z
            // 
            this.Q_Z.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.Q_Z.Location = new Point(328, 44);
            this.Q_Z.Name = "Q_Z";
            this.Q_Z.Size = new Size(63, 22);
            this.Q_Z.TabIndex = 0;
            this.Q_Z.Visible = false;
            this.Q_Z.Validating += new CancelEventHandler(this.textBoxMy_Validating);
            // 
            // D_Z
            // 
            this.D_Z.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.D_Z.Location = new Point(259, 44);
            this.D_Z.Name = "D_Z";
            this.D_Z.Size = new Size(63, 22);
            this.D_Z.TabIndex = 0;
            this.D_Z.Visible = false;
            this.D_Z.Validating += new CancelEventHandler(this.textBoxMy_Validating);
            // 
            // S_Z
            // 
            this.S_Z.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.S_Z.Location = new Point(190, 44);
            this.S_Z.Name = "S_Z";
            this.S_Z.Size = new Size(63, 22);
            this.S_Z.TabIndex = 0;
            this.S_Z.Text = "-00.0000";
            this.S_Z.TextAlign = HorizontalAlignment.Right;
            this.S_Z.Visible = false;
            this.S_Z.Validating += new CancelEventHandler(this.textBoxMy_Validating);
            // 
            // button1
            // 
            this.button1.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.button1.Location = new Point(76, 133);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "ОК";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.button2.Location = new Point(564, 133);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 23);
            this.button2.TabIndex = 1;
            this.button2.Text = "Отмена";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // OctoPiranometerSettingDialog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(746, 171);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.Name = "OctoPiranometerSettingDialog";
            this.Text = "TRIPLE-Piranometer Setting Dialog";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
