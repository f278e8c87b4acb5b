using System.Windows.Forms;

namespace SelviTo.Licensing
{
    partial class LicenseControl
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseControl));
            this.textboxEmail = new System.Windows.Forms.TextBox();
            this.lblEmail = new System.Windows.Forms.Label();
            this.headerBackground = new System.Windows.Forms.Label();
            this.lblKey = new System.Windows.Forms.Label();
            this.textboxLicence = new System.Windows.Forms.TextBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnBuyNow = new System.Windows.Forms.Button();
            this.btnActivate = new System.Windows.Forms.Button();
            this.lblHeading = new System.Windows.Forms.Label();
            this.lblSubheading = new System.Windows.Forms.Label();
            this.btnDeactivate = new System.Windows.Forms.Button();
            this.linkForgotLicense = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // textboxEmail
            // 
            resources.ApplyResources(this.textboxEmail, "textboxEmail");
            this.textboxEmail.Name = "textboxEmail";
            this.textboxEmail.TextChanged += new System.EventHandler(this.textboxEmail_TextChanged);
            // 
            // lblEmail
            // 
            resources.ApplyResources(this.lblEmail, "lblEmail");
            this.lblEmail.Name = "lblEmail";
            // 
            // headerBackground
            // 
            this.headerBackground.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.headerBackground, "headerBackground");
            this.headerBackground.Name = "headerBackground";
            // 
            // lblKey
            // 
            resources.ApplyResources(this.lblKey, "lblKey");
            this.lblKey.Name = "lblKey";
            // 
            // textboxLicence
            // 
            resources.ApplyResources(this.textboxLicence, "textboxLicence");
            this.textboxLicence.Name = "textboxLicence";
            this.textboxLicence.TextChanged += new System.EventHandler(this.textboxLicence_TextChanged);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnBuyNow
            // 
            this.btnBuyNow.DialogResult = System.Windows.Forms.DialogResult.Retry;
            resources.ApplyResources(this.btnBuyNow, "btnBuyNow");
            this.btnBuyNow.Name = "btnBuyNow";
            this.btnBuyNow.UseVisualStyleBackColor = true;
            this.btnBuyNow.Click += new System.EventHandler(this.btnBuyNow_Click);
            // 
            // btnActivate
            // 
            resources.ApplyResources(this.btnActivate, "btnActivate");
            this.btnActivate.Name = "btnActivate";
            this.btnActivate.UseVisualStyleBackColor = true;
            this.btnActivate.TextChanged += new System.EventHandler(this.btnKey_Click);
            this.btnActivate.Click += new System.EventHandler(this.btnKey_Click);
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
            // btnDeactivate
            // 
            resources.ApplyResources(this.btnDeactivate, "btnDeactivate");
            this.btnDeactivate.Name = "btnDeactivate";
            this.btnDeactivate.UseVisualStyleBackColor = true;
            this.btnDeactivate.Click += new System.EventHandler(this.btnDeactivate_Click);
            // 
            // linkForgotLicense
            // 
            resources.ApplyResources(this.linkForgotLicense, "linkForgotLicense");
            this.linkForgotLicense.Name = "linkForgotLicense";
            this.linkForgotLicense.TabStop = true;
            this.linkForgotLicense.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkForgotLicense_LinkClicked);
            // 
            // LicenseControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.linkForgotLicense);
            this.Controls.Add(this.btnDeactivate);
            this.Controls.Add(this.lblSubheading);
            this.Controls.Add(this.lblHeading);
            this.Controls.Add(this.btnBuyNow);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblKey);
            this.Controls.Add(this.textboxLicence);
            this.Controls.Add(this.lblEmail);
            this.Controls.Add(this.textboxEmail);
            this.Controls.Add(this.btnActivate);
            this.Controls.Add(this.headerBackground);
            this.Name = "LicenseControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label headerBackground;
        private TextBox textboxEmail;
        private Label lblEmail;
        private Label lblKey;
        private TextBox textboxLicence;
        private Button btnCancel;
        private Button btnBuyNow;
        private Button btnActivate;
        private Label lblHeading;
        private Label lblSubheading;
        private Button btnDeactivate;
        private LinkLabel linkForgotLicense;
    }
}
