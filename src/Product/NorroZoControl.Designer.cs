using System.Windows.Forms;

namespace SelviTo.Product
{
    partial class NorroZoControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NorroZoControl));
            this.headerBackground = new System.Windows.Forms.Label();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.lblHeading = new System.Windows.Forms.Label();
            this.lblSubheading = new System.Windows.Forms.Label();
            this.lblTrial = new System.Windows.Forms.Label();
            this.lblPrice = new System.Windows.Forms.Label();
            this.lblBasePrice = new System.Windows.Forms.Label();
            this.btnContinue = new System.Windows.Forms.Button();
            this.btnActivate = new System.Windows.Forms.Button();
            this.btnBuy = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // headerBackground
            // 
            this.headerBackground.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.headerBackground, "headerBackground");
            this.headerBackground.Name = "headerBackground";
            // 
            // pictureBox
            // 
            this.pictureBox.BackColor = System.Drawing.Color.White;
            this.pictureBox.ErrorImage = null;
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // lblHeading
            // 
            this.lblHeading.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.lblHeading, "lblHeading");
            this.lblHeading.Name = "lblHeading";
            // 
            // lblSubheading
            // 
            this.lblSubheading.AutoEllipsis = true;
            this.lblSubheading.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.lblSubheading, "lblSubheading");
            this.lblSubheading.Name = "lblSubheading";
            // 
            // lblTrial
            // 
            resources.ApplyResources(this.lblTrial, "lblTrial");
            this.lblTrial.Name = "lblTrial";
            // 
            // lblPrice
            // 
            resources.ApplyResources(this.lblPrice, "lblPrice");
            this.lblPrice.Name = "lblPrice";
            // 
            // lblBasePrice
            // 
            this.lblBasePrice.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(this.lblBasePrice, "lblBasePrice");
            this.lblBasePrice.Name = "lblBasePrice";
            // 
            // btnContinue
            // 
            resources.ApplyResources(this.btnContinue, "btnContinue");
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.UseVisualStyleBackColor = true;
            this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
            // 
            // btnActivate
            // 
            resources.ApplyResources(this.btnActivate, "btnActivate");
            this.btnActivate.Name = "btnActivate";
            this.btnActivate.UseVisualStyleBackColor = true;
            this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
            // 
            // btnBuy
            // 
            resources.ApplyResources(this.btnBuy, "btnBuy");
            this.btnBuy.Name = "btnBuy";
            this.btnBuy.UseVisualStyleBackColor = true;
            this.btnBuy.Click += new System.EventHandler(this.btnBuy_Click);
            // 
            // NorroZoControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.btnBuy);
            this.Controls.Add(this.btnActivate);
            this.Controls.Add(this.btnContinue);
            this.Controls.Add(this.lblBasePrice);
            this.Controls.Add(this.lblPrice);
            this.Controls.Add(this.lblTrial);
            this.Controls.Add(this.lblSubheading);
            this.Controls.Add(this.lblHeading);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.headerBackground);
            this.Name = "NorroZoControl";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Label headerBackground;
        private PictureBox pictureBox;
        private Label lblHeading;
        private Label lblSubheading;
        private Label lblTrial;
        private Label lblPrice;
        private Label lblBasePrice;
        private Button btnContinue;
        private Button btnActivate;
        private Button btnBuy;
    }
}
