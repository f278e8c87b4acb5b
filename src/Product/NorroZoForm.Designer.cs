namespace SelviTo.Product
{
    partial class NorroZoForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.norroZoControl = new SelviTo.Product.NorroZoControl();
            this.SuspendLayout();
            // 
            // norroZoControl
            // 
            this.norroZoControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.norroZoControl.Location = new System.Drawing.Point(0, 0);
            this.norroZoControl.Name = "norroZoControl";
            this.norroZoControl.Product = null;
            this.norroZoControl.TabIndex = 0;
            // 
            // NorroZoForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(600, 300);
            this.Controls.Add(this.norroZoControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NorroZoForm";
            this.ShowInTaskbar = false;
            this.Text = "Product Access";
            this.Load += new System.EventHandler(this.NorroZoForm_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private NorroZoControl norroZoControl;
    }
}
