namespace Taldaria.Waimai.Client
{
    partial class FormLogo
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnLogo1Upd = new System.Windows.Forms.Button();
            this.picLogo1 = new System.Windows.Forms.PictureBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnLogo3Upd = new System.Windows.Forms.Button();
            this.picLogo3 = new System.Windows.Forms.PictureBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.btnLogo2Upd = new System.Windows.Forms.Button();
            this.picLogo2 = new System.Windows.Forms.PictureBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.btnLogo4upd = new System.Windows.Forms.Button();
            this.picLogo4 = new System.Windows.Forms.PictureBox();
            this.btnLogo1Clr = new System.Windows.Forms.Button();
            this.btnLogo2Clr = new System.Windows.Forms.Button();
            this.btnLogo3Clr = new System.Windows.Forms.Button();
            this.btnLogo4Clr = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo1)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo3)).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo2)).BeginInit();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo4)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnLogo1Clr);
            this.groupBox1.Controls.Add(this.btnLogo1Upd);
            this.groupBox1.Controls.Add(this.picLogo1);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(320, 156);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "LOGO1";
            // 
            // btnLogo1Upd
            // 
            this.btnLogo1Upd.Location = new System.Drawing.Point(197, 46);
            this.btnLogo1Upd.Name = "btnLogo1Upd";
            this.btnLogo1Upd.Size = new System.Drawing.Size(75, 23);
            this.btnLogo1Upd.TabIndex = 1;
            this.btnLogo1Upd.Text = "修改";
            this.btnLogo1Upd.UseVisualStyleBackColor = true;
            this.btnLogo1Upd.Click += new System.EventHandler(this.btnLogo1Upd_Click);
            // 
            // picLogo1
            // 
            this.picLogo1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picLogo1.Location = new System.Drawing.Point(18, 20);
            this.picLogo1.Name = "picLogo1";
            this.picLogo1.Size = new System.Drawing.Size(135, 116);
            this.picLogo1.TabIndex = 0;
            this.picLogo1.TabStop = false;
            this.picLogo1.DoubleClick += new System.EventHandler(this.picLogo1_DoubleClick);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnLogo3Clr);
            this.groupBox2.Controls.Add(this.btnLogo3Upd);
            this.groupBox2.Controls.Add(this.picLogo3);
            this.groupBox2.Location = new System.Drawing.Point(12, 197);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(320, 156);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "LOGO3";
            // 
            // btnLogo3Upd
            // 
            this.btnLogo3Upd.Location = new System.Drawing.Point(197, 41);
            this.btnLogo3Upd.Name = "btnLogo3Upd";
            this.btnLogo3Upd.Size = new System.Drawing.Size(75, 23);
            this.btnLogo3Upd.TabIndex = 1;
            this.btnLogo3Upd.Text = "修改";
            this.btnLogo3Upd.UseVisualStyleBackColor = true;
            this.btnLogo3Upd.Click += new System.EventHandler(this.btnLogo3Upd_Click);
            // 
            // picLogo3
            // 
            this.picLogo3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picLogo3.Location = new System.Drawing.Point(18, 20);
            this.picLogo3.Name = "picLogo3";
            this.picLogo3.Size = new System.Drawing.Size(135, 116);
            this.picLogo3.TabIndex = 0;
            this.picLogo3.TabStop = false;
            this.picLogo3.DoubleClick += new System.EventHandler(this.picLogo3_DoubleClick);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.btnLogo2Clr);
            this.groupBox3.Controls.Add(this.btnLogo2Upd);
            this.groupBox3.Controls.Add(this.picLogo2);
            this.groupBox3.Location = new System.Drawing.Point(352, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(320, 156);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "LOGO2";
            // 
            // btnLogo2Upd
            // 
            this.btnLogo2Upd.Location = new System.Drawing.Point(197, 46);
            this.btnLogo2Upd.Name = "btnLogo2Upd";
            this.btnLogo2Upd.Size = new System.Drawing.Size(75, 23);
            this.btnLogo2Upd.TabIndex = 1;
            this.btnLogo2Upd.Text = "修改";
            this.btnLogo2Upd.UseVisualStyleBackColor = true;
            this.btnLogo2Upd.Click += new System.EventHandler(this.btnLogo2Upd_Click);
            // 
            // picLogo2
            // 
            this.picLogo2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picLogo2.Location = new System.Drawing.Point(18, 20);
            this.picLogo2.Name = "picLogo2";
            this.picLogo2.Size = new System.Drawing.Size(135, 116);
            this.picLogo2.TabIndex = 0;
            this.picLogo2.TabStop = false;
            this.picLogo2.DoubleClick += new System.EventHandler(this.picLogo2_DoubleClick);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.btnLogo4Clr);
            this.groupBox4.Controls.Add(this.btnLogo4upd);
            this.groupBox4.Controls.Add(this.picLogo4);
            this.groupBox4.Location = new System.Drawing.Point(352, 197);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(320, 156);
            this.groupBox4.TabIndex = 3;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "LOGO4";
            // 
            // btnLogo4upd
            // 
            this.btnLogo4upd.Location = new System.Drawing.Point(197, 41);
            this.btnLogo4upd.Name = "btnLogo4upd";
            this.btnLogo4upd.Size = new System.Drawing.Size(75, 23);
            this.btnLogo4upd.TabIndex = 1;
            this.btnLogo4upd.Text = "修改";
            this.btnLogo4upd.UseVisualStyleBackColor = true;
            this.btnLogo4upd.Click += new System.EventHandler(this.btnLogo4upd_Click);
            // 
            // picLogo4
            // 
            this.picLogo4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picLogo4.Location = new System.Drawing.Point(18, 20);
            this.picLogo4.Name = "picLogo4";
            this.picLogo4.Size = new System.Drawing.Size(135, 116);
            this.picLogo4.TabIndex = 0;
            this.picLogo4.TabStop = false;
            this.picLogo4.DoubleClick += new System.EventHandler(this.picLogo4_DoubleClick);
            // 
            // btnLogo1Clr
            // 
            this.btnLogo1Clr.Location = new System.Drawing.Point(197, 88);
            this.btnLogo1Clr.Name = "btnLogo1Clr";
            this.btnLogo1Clr.Size = new System.Drawing.Size(75, 23);
            this.btnLogo1Clr.TabIndex = 2;
            this.btnLogo1Clr.Text = "清除";
            this.btnLogo1Clr.UseVisualStyleBackColor = true;
            this.btnLogo1Clr.Click += new System.EventHandler(this.btnLogo1Clr_Click);
            // 
            // btnLogo2Clr
            // 
            this.btnLogo2Clr.Location = new System.Drawing.Point(197, 88);
            this.btnLogo2Clr.Name = "btnLogo2Clr";
            this.btnLogo2Clr.Size = new System.Drawing.Size(75, 23);
            this.btnLogo2Clr.TabIndex = 3;
            this.btnLogo2Clr.Text = "清除";
            this.btnLogo2Clr.UseVisualStyleBackColor = true;
            this.btnLogo2Clr.Click += new System.EventHandler(this.btnLogo2Clr_Click);
            // 
            // btnLogo3Clr
            // 
            this.btnLogo3Clr.Location = new System.Drawing.Point(197, 85);
            this.btnLogo3Clr.Name = "btnLogo3Clr";
            this.btnLogo3Clr.Size = new System.Drawing.Size(75, 23);
            this.btnLogo3Clr.TabIndex = 3;
            this.btnLogo3Clr.Text = "清除";
            this.btnLogo3Clr.UseVisualStyleBackColor = true;
            this.btnLogo3Clr.Click += new System.EventHandler(this.btnLogo3Clr_Click);
            // 
            // btnLogo4Clr
            // 
            this.btnLogo4Clr.Location = new System.Drawing.Point(197, 85);
            this.btnLogo4Clr.Name = "btnLogo4Clr";
            this.btnLogo4Clr.Size = new System.Drawing.Size(75, 23);
            this.btnLogo4Clr.TabIndex = 3;
            this.btnLogo4Clr.Text = "清除";
            this.btnLogo4Clr.UseVisualStyleBackColor = true;
            this.btnLogo4Clr.Click += new System.EventHandler(this.btnLogo4Clr_Click);
            // 
            // FormLogo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(690, 383);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "FormLogo";
            this.Text = "LOGO设置";
            this.Load += new System.EventHandler(this.FormLogo_Load);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picLogo1)).EndInit();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picLogo3)).EndInit();
            this.groupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picLogo2)).EndInit();
            this.groupBox4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picLogo4)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnLogo1Upd;
        private System.Windows.Forms.PictureBox picLogo1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnLogo3Upd;
        private System.Windows.Forms.PictureBox picLogo3;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button btnLogo2Upd;
        private System.Windows.Forms.PictureBox picLogo2;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button btnLogo4upd;
        private System.Windows.Forms.PictureBox picLogo4;
        private System.Windows.Forms.Button btnLogo1Clr;
        private System.Windows.Forms.Button btnLogo3Clr;
        private System.Windows.Forms.Button btnLogo2Clr;
        private System.Windows.Forms.Button btnLogo4Clr;
    }
}
