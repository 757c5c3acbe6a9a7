namespace DiaryGaller
{
    partial class Form1
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.buttonSync = new System.Windows.Forms.Button();
            this.textContent = new System.Windows.Forms.TextBox();
            this.textTitle = new System.Windows.Forms.TextBox();
            this.listBox = new System.Windows.Forms.ListBox();
            this.dateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.buttonLeft = new System.Windows.Forms.Button();
            this.buttonRight = new System.Windows.Forms.Button();
            this.picture = new System.Windows.Forms.PictureBox();
            this.buttonRightLow = new System.Windows.Forms.Button();
            this.buttonLeftlow = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.picture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonSync
            // 
            this.buttonSync.Location = new System.Drawing.Point(27, 108);
            this.buttonSync.Name = "buttonSync";
            this.buttonSync.Size = new System.Drawing.Size(75, 28);
            this.buttonSync.TabIndex = 0;
            this.buttonSync.Text = "シンクロ";
            this.buttonSync.UseVisualStyleBackColor = true;
            this.buttonSync.Click += new System.EventHandler(this.buttonSync_Click);
            // 
            // textContent
            // 
            this.textContent.ImeMode = System.Windows.Forms.ImeMode.On;
            this.textContent.Location = new System.Drawing.Point(236, 163);
            this.textContent.Multiline = true;
            this.textContent.Name = "textContent";
            this.textContent.Size = new System.Drawing.Size(361, 243);
            this.textContent.TabIndex = 1;
            this.textContent.TextChanged += new System.EventHandler(this.textContent_TextChanged);
            // 
            // textTitle
            // 
            this.textTitle.ImeMode = System.Windows.Forms.ImeMode.On;
            this.textTitle.Location = new System.Drawing.Point(236, 138);
            this.textTitle.Name = "textTitle";
            this.textTitle.Size = new System.Drawing.Size(259, 19);
            this.textTitle.TabIndex = 2;
            this.textTitle.TextChanged += new System.EventHandler(this.textTitle_TextChanged);
            // 
            // listBox
            // 
            this.listBox.FormattingEnabled = true;
            this.listBox.ItemHeight = 12;
            this.listBox.Location = new System.Drawing.Point(27, 138);
            this.listBox.Name = "listBox";
            this.listBox.Size = new System.Drawing.Size(194, 268);
            this.listBox.TabIndex = 3;
            this.listBox.SelectedIndexChanged += new System.EventHandler(this.listBox_SelectedIndexChanged);
            // 
            // dateTimePicker
            // 
            this.dateTimePicker.Location = new System.Drawing.Point(312, 113);
            this.dateTimePicker.Name = "dateTimePicker";
            this.dateTimePicker.Size = new System.Drawing.Size(107, 19);
            this.dateTimePicker.TabIndex = 4;
            this.dateTimePicker.ValueChanged += new System.EventHandler(this.dateTimePicker_ValueChanged);
            // 
            // buttonLeft
            // 
            this.buttonLeft.Image = ((System.Drawing.Image)(resources.GetObject("buttonLeft.Image")));
            this.buttonLeft.Location = new System.Drawing.Point(236, 108);
            this.buttonLeft.Name = "buttonLeft";
            this.buttonLeft.Size = new System.Drawing.Size(32, 28);
            this.buttonLeft.TabIndex = 5;
            this.buttonLeft.UseVisualStyleBackColor = true;
            this.buttonLeft.Click += new System.EventHandler(this.buttonLeft_Click);
            // 
            // buttonRight
            // 
            this.buttonRight.Image = ((System.Drawing.Image)(resources.GetObject("buttonRight.Image")));
            this.buttonRight.Location = new System.Drawing.Point(463, 108);
            this.buttonRight.Name = "buttonRight";
            this.buttonRight.Size = new System.Drawing.Size(32, 28);
            this.buttonRight.TabIndex = 6;
            this.buttonRight.UseVisualStyleBackColor = true;
            this.buttonRight.Click += new System.EventHandler(this.buttonRight_Click);
            // 
            // picture
            // 
            this.picture.Location = new System.Drawing.Point(501, 61);
            this.picture.Name = "picture";
            this.picture.Size = new System.Drawing.Size(96, 96);
            this.picture.TabIndex = 7;
            this.picture.TabStop = false;
            // 
            // buttonRightLow
            // 
            this.buttonRightLow.Image = ((System.Drawing.Image)(resources.GetObject("buttonRightLow.Image")));
            this.buttonRightLow.Location = new System.Drawing.Point(425, 108);
            this.buttonRightLow.Name = "buttonRightLow";
            this.buttonRightLow.Size = new System.Drawing.Size(32, 28);
            this.buttonRightLow.TabIndex = 8;
            this.buttonRightLow.UseVisualStyleBackColor = true;
            this.buttonRightLow.Click += new System.EventHandler(this.buttonRightLow_Click);
            // 
            // buttonLeftlow
            // 
            this.buttonLeftlow.Image = ((System.Drawing.Image)(resources.GetObject("buttonLeftlow.Image")));
            this.buttonLeftlow.Location = new System.Drawing.Point(274, 108);
            this.buttonLeftlow.Name = "buttonLeftlow";
            this.buttonLeftlow.Size = new System.Drawing.Size(32, 28);
            this.buttonLeftlow.TabIndex = 9;
            this.buttonLeftlow.UseVisualStyleBackColor = true;
            this.buttonLeftlow.Click += new System.EventHandler(this.buttonLeftlow_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(541, 318);
            this.pictureBox1.TabIndex = 10;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(482, 413);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(138, 12);
            this.label1.TabIndex = 11;
            this.label1.Text = "Copyright(C) 2007 galrazo";
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(418, 425);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(202, 12);
            this.linkLabel1.TabIndex = 12;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "http://www.diary.example/";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(632, 446);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonLeftlow);
            this.Controls.Add(this.buttonRightLow);
            this.Controls.Add(this.picture);
            this.Controls.Add(this.buttonRight);
            this.Controls.Add(this.buttonLeft);
            this.Controls.Add(this.dateTimePicker);
            this.Controls.Add(this.listBox);
            this.Controls.Add(this.textTitle);
            this.Controls.Add(this.textContent);
            this.Controls.Add(this.buttonSync);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ダイアリーギャラリー";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonSync;
        private System.Windows.Forms.TextBox textContent;
        private System.Windows.Forms.TextBox textTitle;
        private System.Windows.Forms.ListBox listBox;
        private System.Windows.Forms.DateTimePicker dateTimePicker;
        private System.Windows.Forms.Button buttonLeft;
        private System.Windows.Forms.Button buttonRight;
        private System.Windows.Forms.PictureBox picture;
        private System.Windows.Forms.Button buttonRightLow;
        private System.Windows.Forms.Button buttonLeftlow;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel linkLabel1;

    }
}
