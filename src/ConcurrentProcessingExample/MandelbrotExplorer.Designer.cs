namespace ConcurrentProcessingExample
{
    partial class MandelbrotExplorer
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveCurrentImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reDrawToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.paletteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.paletteCombo = new System.Windows.Forms.ToolStripComboBox();
            this.panelPalette = new System.Windows.Forms.Panel();
            this.zoomPictureBox1 = new ConcurrentProcessingExample.ZoomPictureBox();
            this.anisotropicDiffusionFilterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.zoomPictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.imageToolStripMenuItem,
            this.paletteToolStripMenuItem,
            this.paletteCombo});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(576, 27);
            this.menuStrip1.TabIndex = 3;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveCurrentImageToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 23);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // saveCurrentImageToolStripMenuItem
            // 
            this.saveCurrentImageToolStripMenuItem.Name = "saveCurrentImageToolStripMenuItem";
            this.saveCurrentImageToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.saveCurrentImageToolStripMenuItem.Text = "Save Current Image";
            this.saveCurrentImageToolStripMenuItem.Click += new System.EventHandler(this.saveCurrentImageToolStripMenuItem_Click);
            // 
            // imageToolStripMenuItem
            // 
            this.imageToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.reDrawToolStripMenuItem,
            this.anisotropicDiffusionFilterToolStripMenuItem});
            this.imageToolStripMenuItem.Name = "imageToolStripMenuItem";
            this.imageToolStripMenuItem.Size = new System.Drawing.Size(52, 23);
            this.imageToolStripMenuItem.Text = "Image";
            // 
            // reDrawToolStripMenuItem
            // 
            this.reDrawToolStripMenuItem.Name = "reDrawToolStripMenuItem";
            this.reDrawToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
            this.reDrawToolStripMenuItem.Text = "Re-Draw";
            this.reDrawToolStripMenuItem.Click += new System.EventHandler(this.reDrawToolStripMenuItem_Click);
            // 
            // paletteToolStripMenuItem
            // 
            this.paletteToolStripMenuItem.Name = "paletteToolStripMenuItem";
            this.paletteToolStripMenuItem.Size = new System.Drawing.Size(55, 23);
            this.paletteToolStripMenuItem.Text = "Palette";
            // 
            // paletteCombo
            // 
            this.paletteCombo.Name = "paletteCombo";
            this.paletteCombo.Size = new System.Drawing.Size(121, 23);
            // 
            // panelPalette
            // 
            this.panelPalette.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelPalette.Location = new System.Drawing.Point(0, 27);
            this.panelPalette.Name = "panelPalette";
            this.panelPalette.Size = new System.Drawing.Size(576, 21);
            this.panelPalette.TabIndex = 4;
            // 
            // zoomPictureBox1
            // 
            this.zoomPictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.zoomPictureBox1.Location = new System.Drawing.Point(0, 48);
            this.zoomPictureBox1.Name = "zoomPictureBox1";
            this.zoomPictureBox1.Size = new System.Drawing.Size(576, 346);
            this.zoomPictureBox1.TabIndex = 2;
            this.zoomPictureBox1.TabStop = false;
            this.zoomPictureBox1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.zoomPictureBox1_MouseClick);
            // 
            // anisotropicDiffusionFilterToolStripMenuItem
            // 
            this.anisotropicDiffusionFilterToolStripMenuItem.Name = "anisotropicDiffusionFilterToolStripMenuItem";
            this.anisotropicDiffusionFilterToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
            this.anisotropicDiffusionFilterToolStripMenuItem.Text = "Anisotropic Diffusion Filter";
            this.anisotropicDiffusionFilterToolStripMenuItem.Click += new System.EventHandler(this.anisotropicDiffusionFilterToolStripMenuItem_Click);
            // 
            // MandelbrotExplorer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(576, 394);
            this.Controls.Add(this.zoomPictureBox1);
            this.Controls.Add(this.panelPalette);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MandelbrotExplorer";
            this.Text = "Explorer";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.zoomPictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ZoomPictureBox zoomPictureBox1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveCurrentImageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem imageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reDrawToolStripMenuItem;
        private System.Windows.Forms.ToolStripComboBox paletteCombo;
        private System.Windows.Forms.ToolStripMenuItem paletteToolStripMenuItem;
        private System.Windows.Forms.Panel panelPalette;
        private System.Windows.Forms.ToolStripMenuItem anisotropicDiffusionFilterToolStripMenuItem;
    }
}
