using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CYVENIA.Meteo.DAC01
{
    public partial class OctoPiranometerSettingDialog
    {
        string[] typeNames = new string[] { "актинометр", "балансомер", "пиранометр","не настроен", "неизвестно" };
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private GroupBox groupBox1;
        private Button button1;
        private Button button2;
        private CheckBox CH8;
        private CheckBox CH7;
        private CheckBox CH6;
        private CheckBox CH5;
        private CheckBox CH4;
        private CheckBox CH3;
        private CheckBox CH1;
        private CheckBox CH0;
        private TextBox NM8;
        private TextBox NM7;
        private TextBox NM6;
        private TextBox NM5;
        private TextBox NM4;
        private Label label2;
        private TextBox NM3;
        private TextBox NM1;
        private TextBox NM0;
        private TextBox NM9;
        private CheckBox CH9;
        private TextBox NM2;
        private CheckBox CH2;
        private ComboBox TYP9;
        private ComboBox TYP8;
        private ComboBox TYP7;
        private ComboBox TYP6;
        private ComboBox TYP5;
        private ComboBox TYP4;
        private ComboBox TYP3;
        private ComboBox TYP2;
        private ComboBox TYP1;
        private ComboBox TYP0;
        private Label label3;
        private Label label1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.TYP9 = new System.Windows.Forms.ComboBox();
            this.TYP8 = new System.Windows.Forms.ComboBox();
            this.TYP7 = new System.Windows.Forms.ComboBox();
            this.TYP6 = new System.Windows.Forms.ComboBox();
            this.TYP5 = new System.Windows.Forms.ComboBox();
            this.TYP4 = new System.Windows.Forms.ComboBox();
            this.TYP3 = new System.Windows.Forms.ComboBox();
            this.TYP2 = new System.Windows.Forms.ComboBox();
            this.TYP1 = new System.Windows.Forms.ComboBox();
            this.TYP0 = new System.Windows.Forms.ComboBox();
            this.NM9 = new System.Windows.Forms.TextBox();
            this.CH9 = new System.Windows.Forms.CheckBox();
            this.NM2 = new System.Windows.Forms.TextBox();
            this.CH2 = new System.Windows.Forms.CheckBox();
            this.NM8 = new System.Windows.Forms.TextBox();
            this.NM7 = new System.Windows.Forms.TextBox();
            this.NM6 = new System.Windows.Forms.TextBox();
            this.NM5 = new System.Windows.Forms.TextBox();
            this.NM4 = new System.Windows.Forms.TextBox();
            this.CH8 = new System.Windows.Forms.CheckBox();
            this.CH7 = new System.Windows.Forms.CheckBox();
            this.CH6 = new System.Windows.Forms.CheckBox();
            this.CH5 = new System.Windows.Forms.CheckBox();
            this.CH4 = new System.Windows.Forms.CheckBox();
            this.CH3 = new System.Windows.Forms.CheckBox();
            this.CH1 = new System.Windows.Forms.CheckBox();
            this.CH0 = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.NM3 = new System.Windows.Forms.TextBox();
            this.NM1 = new System.Windows.Forms.TextBox();
            this.NM0 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.TYP9);
            this.groupBox1.Controls.Add(this.TYP8);
            this.groupBox1.Controls.Add(this.TYP7);
            this.groupBox1.Controls.Add(this.TYP6);
            this.groupBox1.Controls.Add(this.TYP5);
            this.groupBox1.Controls.Add(this.TYP4);
            this.groupBox1.Controls.Add(this.TYP3);
            this.groupBox1.Controls.Add(this.TYP2);
            this.groupBox1.Controls.Add(this.TYP1);
            this.groupBox1.Controls.Add(this.TYP0);
            this.groupBox1.Controls.Add(this.NM9);
            this.groupBox1.Controls.Add(this.CH9);
            this.groupBox1.Controls.Add(this.NM2);
            this.groupBox1.Controls.Add(this.CH2);
            this.groupBox1.Controls.Add(this.NM8);
            this.groupBox1.Controls.Add(this.NM7);
            this.groupBox1.Controls.Add(this.NM6);
            this.groupBox1.Controls.Add(this.NM5);
            this.groupBox1.Controls.Add(this.NM4);
            this.groupBox1.Controls.Add(this.CH8);
            this.groupBox1.Controls.Add(this.CH7);
            this.groupBox1.Controls.Add(this.CH6);
            this.groupBox1.Controls.Add(this.CH5);
            this.groupBox1.Controls.Add(this.CH4);
            this.groupBox1.Controls.Add(this.CH3);
            this.groupBox1.Controls.Add(this.CH1);
            this.groupBox1.Controls.Add(this.CH0);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.NM3);
            this.groupBox1.Controls.Add(this.NM1);
            this.groupBox1.Controls.Add(this.NM0);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(6);
            this.groupBox1.Size = new System.Drawing.Size(1019, 1087);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Настройки датчиков";
            // 
            // TYP9
            // 
            this.TYP9.FormattingEnabled = true;
            this.TYP9.Location = new System.Drawing.Point(568, 855);
            this.TYP9.Margin = new System.Windows.Forms.Padding(6);
            this.TYP9.Name = "TYP9";
            this.TYP9.Size = new System.Drawing.Size(323, 37);
            this.TYP9.TabIndex = 25;
            // 
            // TYP8
            // 
            this.TYP8.FormattingEnabled = true;
            this.TYP8.Location = new System.Drawing.Point(568, 786);
            this.TYP8.Margin = new System.Windows.Forms.Padding(6);
            this.TYP8.Name = "TYP8";
            this.TYP8.Size = new System.Drawing.Size(323, 37);
            this.TYP8.TabIndex = 25;
            // 
            // TYP7
            // 
            this.TYP7.FormattingEnabled = true;
            this.TYP7.Location = new System.Drawing.Point(568, 711);
            this.TYP7.Margin = new System.Windows.Forms.Padding(6);
            this.TYP7.Name = "TYP7";
            this.TYP7.Size = new System.Drawing.Size(323, 37);
            this.TYP7.TabIndex = 25;
            // 
            // TYP6
            // 
            this.TYP6.FormattingEnabled = true;
            this.TYP6.Location = new System.Drawing.Point(568, 644);
            this.TYP6.Margin = new System.Windows.Forms.Padding(6);
            this.TYP6.Name = "TYP6";
            this.TYP6.Size = new System.Drawing.Size(323, 37);
            this.TYP6.TabIndex = 25;
            // 
            // TYP5
            // 
            this.TYP5.FormattingEnabled = true;
            this.TYP5.Location = new System.Drawing.Point(568, 574);
            this.TYP5.Margin = new System.Windows.Forms.Padding(6);
            this.TYP5.Name = "TYP5";
            this.TYP5.Size = new System.Drawing.Size(323, 37);
            this.TYP5.TabIndex = 25;
            // 
            // TYP4
            // 
            this.TYP4.FormattingEnabled = true;
            this.TYP4.Location = new System.Drawing.Point(568, 504);
            this.TYP4.Margin = new System.Windows.Forms.Padding(6);
            this.TYP4.Name = "TYP4";
            this.TYP4.Size = new System.Drawing.Size(323, 37);
            this.TYP4.TabIndex = 25;
            // 
            // TYP3
            // 
            this.TYP3.FormattingEnabled = true;
            this.TYP3.Location = new System.Drawing.Point(568, 432);
            this.TYP3.Margin = new System.Windows.Forms.Padding(6);
            this.TYP3.Name = "TYP3";
            this.TYP3.Size = new System.Drawing.Size(323, 37);
            this.TYP3.TabIndex = 25;
            // 
            // TYP2
            // 
            this.TYP2.FormattingEnabled = true;
            this.TYP2.Location = new System.Drawing.Point(568, 360);
            this.TYP2.Margin = new System.Windows.Forms.Padding(6);
            this.TYP2.Name = "TYP2";
            this.TYP2.Size = new System.Drawing.Size(323, 37);
            this.TYP2.TabIndex = 25;
            // 
            // TYP1
            // 
            this.TYP1.FormattingEnabled = true;
            this.TYP1.Location = new System.Drawing.Point(568, 288);
            this.TYP1.Margin = new System.Windows.Forms.Padding(6);
            this.TYP1.Name = "TYP1";
            this.TYP1.Size = new System.Drawing.Size(323, 37);
            this.TYP1.TabIndex = 25;
            // 
            // TYP0
            // 
            this.TYP0.FormattingEnabled = true;
            this.TYP0.Location = new System.Drawing.Point(568, 220);
            this.TYP0.Margin = new System.Windows.Forms.Padding(6);
            this.TYP0.Name = "TYP0";
            this.TYP0.Size = new System.Drawing.Size(323, 37);
            this.TYP0.TabIndex = 25;
            this.TYP0.Visible = false;
            // 
            // NM9
            // 
            this.NM9.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.NM9.Location = new System.Drawing.Point(238, 855);
            this.NM9.Margin = new System.Windows.Forms.Padding(6);
            this.NM9.Name = "NM9";
            this.NM9.Size = new System.Drawing.Size(112, 33);
            this.NM9.TabIndex = 24;
            // 
            // CH9
            // 
            this.CH9.AutoSize = true;
            this.CH9.Location = new System.Drawing.Point(46, 858);
            this.CH9.Margin = new System.Windows.Forms.Padding(6);
            this.CH9.Name = "CH9";
            this.CH9.Size = new System.Drawing.Size(52, 33);
            this.CH9.TabIndex = 23;
            this.CH9.Text = "9";
            this.CH9.UseVisualStyleBackColor = true;
            this.CH9.CheckedChanged += new System.EventHandler(this.Piran_CheckedChanged);
            // 
            // NM2
            // 
            this.NM2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.NM2.Location = new System.Drawing.Point(238, 360);
            this.NM2.Margin = new System.Windows.Forms.Padding(6);
            this.NM2.Name = "NM2";
            this.NM2.Size = new System.Drawing.Size(112, 33);
            this.NM2.TabIndex = 21;
            // 
            // CH2
            // 
            this.CH2.AutoSize = true;
            this.CH2.Location = new System.Drawing.Point(46, 364);
            this.CH2.Margin = new System.Windows.Forms.Padding(6);
            this.CH2.Name = "CH2";
            this.CH2.Size = new System.Drawing.Size(52, 33);
            this.CH2.TabIndex = 20;
            this.CH2.Text = "2";
            this.CH2.UseVisualStyleBackColor = true;
            this.CH2.CheckedChanged += new System.EventHandler(this.Piran_CheckedChanged);
            // 
            // NM8
            // 
            this.NM8.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.NM8.Location = new System.Drawing.Point(238, 786);
            this.NM8.Margin = new System.Windows.Forms.Padding(6);
            this.NM8.Name = "NM8";
            this.NM8.Size = new System.Drawing.Size(112, 33);
            this.NM8.TabIndex = 18;
            // 
            // NM7
            // 
            this.NM7.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.NM7.Location = new System.Drawing.Point(238, 714);
            this.NM7.Margin = new System.Windows.Forms.Padding(6);
            this.NM7.Name = "NM7";
            this.NM7.Size = new System.Drawing.Size(112, 33);
            this.NM7.TabIndex = 16;
            // 
            // NM6
            // 
            this.NM6.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.NM6.Location = new System.Drawing.Point(238, 644);
            this.NM6.Margin = new System.Windows.Forms.Padding(6);
            this.NM6.Name = "NM6";
            this.NM6.Size = new System.Drawing.Size(112, 33);
            this.NM6.TabIndex = 14;
            // 
            // NM5
            // 
            this.NM5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.NM5.Location = new System.Drawing.Point(238, 574);
            this.NM5.Margin = new System.Windows.Forms.Padding(6);
            this.NM5.Name = "NM5";
            this.NM5.Size = new System.Drawing.Size(112, 33);
            this.NM5.TabIndex = 12;
            // 
            // NM4
            // 
            this.NM4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.NM4.Location = new System.Drawing.Point(238, 504);
            this.NM4.Margin = new System.Windows.Forms.Padding(6);
            this.NM4.Name = "NM4";
            this.NM4.Size = new System.Drawing.Size(112, 33);
            this.NM4.TabIndex = 10;
            this.NM4.Enter += new System.EventHandler(this.NM4_Enter);
            // 
            // CH8
            // 
            this.CH8.AutoSize = true;
            this.CH8.Location = new System.Drawing.Point(46, 790);
            this.CH8.Margin = new System.Windows.Forms.Padding(6);
            this.CH8.Name = "CH8";
            this.CH8.Size = new System.Drawing.Size(52, 33);
            this.CH8.TabIndex = 9;
            this.CH8.Text = "8";
            this.CH8.UseVisualStyleBackColor = true;
            this.CH8.CheckedChanged += new System.EventHandler(this.Piran_CheckedChanged);
            // 
            // CH7
            // 
            this.CH7.AutoSize = true;
            this.CH7.Location = new System.Drawing.Point(46, 718);
            this.CH7.Margin = new System.Windows.Forms.Padding(6);
            this.CH7.Name = "CH7";
            this.CH7.Size = new System.Drawing.Size(52, 33);
            this.CH7.TabIndex = 8;
            this.CH7.Text = "7";
            this.CH7.UseVisualStyleBackColor = true;
            this.CH7.CheckedChanged += new System.EventHandler(this.Piran_CheckedChanged);
            // 
            // CH6
            // 
            this.CH6.AutoSize = true;
            this.CH6.Location = new System.Drawing.Point(46, 648);
            this.CH6.Margin = new System.Windows.Forms.Padding(6);
            this.CH6.Name = "CH6";
            this.CH6.Size = new System.Drawing.Size(52, 33);
            this.CH6.TabIndex = 7;
            this.CH6.Text = "6";
            this.CH6.UseVisualStyleBackColor = true;
            this.CH6.CheckedChanged += new System.EventHandler(this.Piran_CheckedChanged);
            // 
            // CH5
            // 
            this.CH5.AutoSize = true;
            this.CH5.Location = new System.Drawing.Point(46, 578);
            this.CH5.Margin = new System.Windows.Forms.Padding(6);
            this.CH5.Name = "CH5";
            this.CH5.Size = new System.Drawing.Size(52, 33);
            this.CH5.TabIndex = 6;
            this.CH5.Text = "5";
            this.CH5.UseVisualStyleBackColor = true;
            this.CH5.CheckedChanged += new System.EventHandler(this.Piran_CheckedChanged);
            // 
            // CH4
            // 
            this.CH4.AutoSize = true;
            this.CH4.Location = new System.Drawing.Point(46, 508);
            this.CH4.Margin = new System.Windows.Forms.Padding(6);
            this.CH4.Name = "CH4";
            this.CH4.Size = new System.Drawing.Size(52, 33);
            this.CH4.TabIndex = 5;
            this.CH4.Text = "4";
            this.CH4.UseVisualStyleBackColor = true;
            this.CH4.CheckedChanged += new System.EventHandler(this.Piran_CheckedChanged);
            // 
            // CH3
            // 
            this.CH3.AutoSize = true;
            this.CH3.Location = new System.Drawing.Point(46, 436);
            this.CH3.Margin = new System.Windows.Forms.Padding(6);
            this.CH3.Name = "CH3";
            this.CH3.Size = new System.Drawing.Size(52, 33);
            this.CH3.TabIndex = 4;
            this.CH3.Text = "3";
            this.CH3.UseVisualStyleBackColor = true;
            this.CH3.CheckedChanged += new System.EventHandler(this.Piran_CheckedChanged);
            // 
            // CH1
            // 
            this.CH1.AutoSize = true;
            this.CH1.Location = new System.Drawing.Point(46, 292);
            this.CH1.Margin = new System.Windows.Forms.Padding(6);
            this.CH1.Name = "CH1";
            this.CH1.Size = new System.Drawing.Size(52, 33);
            this.CH1.TabIndex = 3;
            this.CH1.Text = "1";
            this.CH1.UseVisualStyleBackColor = true;
            this.CH1.CheckedChanged += new System.EventHandler(this.Piran_CheckedChanged);
            // 
            // CH0
            // 
            this.CH0.AutoSize = true;
            this.CH0.Location = new System.Drawing.Point(46, 223);
            this.CH0.Margin = new System.Windows.Forms.Padding(6);
            this.CH0.Name = "CH0";
            this.CH0.Size = new System.Drawing.Size(52, 33);
            this.CH0.TabIndex = 2;
            this.CH0.Text = "0";
            this.CH0.UseVisualStyleBackColor = true;
            this.CH0.Visible = false;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label3.Location = new System.Drawing.Point(150, 148);
            this.label3.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(336, 54);
            this.label3.TabIndex = 1;
            this.label3.Text = "Наименование датчика";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label3.Click += new System.EventHandler(this.label2_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(631, 148);
            this.label1.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(196, 61);
            this.label1.TabIndex = 1;
            this.label1.Text = "Тип датчика";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label1.Click += new System.EventHandler(this.label2_Click);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new System.Drawing.Point(11, 153);
            this.label2.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(128, 48);
            this.label2.TabIndex = 1;
            this.label2.Text = "КАНАЛ";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label2.Click += new System.EventHandler(this.label2_Click);
            // 
            // NM3
            // 
            this.NM3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.NM3.Location = new System.Drawing.Point(238, 432);
            this.NM3.Margin = new System.Windows.Forms.Padding(6);
            this.NM3.Name = "NM3";
            this.NM3.Size = new System.Drawing.Size(112, 33);
            this.NM3.TabIndex = 0;
            // 
            // NM1
            // 
            this.NM1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.NM1.Location = new System.Drawing.Point(238, 288);
            this.NM1.Margin = new System.Windows.Forms.Padding(6);
            this.NM1.Name = "NM1";
            this.NM1.Size = new System.Drawing.Size(112, 33);
            this.NM1.TabIndex = 0;
            // 
            // NM0
            // 
            this.NM0.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.NM0.Location = new System.Drawing.Point(238, 220);
            this.NM0.Margin = new System.Windows.Forms.Padding(6);
            this.NM0.MaxLength = 3;
            this.NM0.Name = "NM0";
            this.NM0.Size = new System.Drawing.Size(112, 33);
            this.NM0.TabIndex = 0;
            this.NM0.Text = "CH0";
            this.NM0.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.NM0.Visible = false;
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.button1.Location = new System.Drawing.Point(46, 1002);
            this.button1.Margin = new System.Windows.Forms.Padding(6);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(138, 42);
            this.button1.TabIndex = 1;
            this.button1.Text = "ОК";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.button2.Location = new System.Drawing.Point(792, 1002);
            this.button2.Margin = new System.Windows.Forms.Padding(6);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(138, 42);
            this.button2.TabIndex = 1;
            this.button2.Text = "Отмена";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // OctoPiranometerSettingDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1019, 1084);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.Name = "OctoPiranometerSettingDialog";
            this.ShowIcon = false;
            this.Text = "TRIPLE-Piranometer Setting Dialog";
            this.TopMost = true;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
