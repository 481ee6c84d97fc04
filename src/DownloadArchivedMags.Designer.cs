namespace DownloadArchivedMags
{
    partial class DownloadArchivedMags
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.LbMsgs = new System.Windows.Forms.ListBox();
            this.BtnGo = new System.Windows.Forms.Button();
            this.ChkLbFormats = new System.Windows.Forms.CheckedListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ChkLbCollections = new System.Windows.Forms.CheckedListBox();
            this.BtnCopyMessages = new System.Windows.Forms.Button();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.messageTypesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.infoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.detailedInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.debugToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // LbMsgs
            // 
            this.LbMsgs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.LbMsgs.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.LbMsgs.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LbMsgs.HorizontalExtent = 20000;
            this.LbMsgs.HorizontalScrollbar = true;
            this.LbMsgs.ItemHeight = 25;
            this.LbMsgs.Location = new System.Drawing.Point(359, 37);
            this.LbMsgs.Name = "LbMsgs";
            this.LbMsgs.Size = new System.Drawing.Size(680, 579);
            this.LbMsgs.TabIndex = 0;
            this.LbMsgs.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.LbMsgs_DrawItem);
            this.LbMsgs.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.LbMsgs_MeasureItem);
            // 
            // BtnGo
            // 
            this.BtnGo.Location = new System.Drawing.Point(37, 56);
            this.BtnGo.Name = "BtnGo";
            this.BtnGo.Size = new System.Drawing.Size(300, 23);
            this.BtnGo.TabIndex = 1;
            this.BtnGo.Text = "Go";
            this.BtnGo.UseVisualStyleBackColor = true;
            this.BtnGo.Click += new System.EventHandler(this.BtnGo_Click);
            // 
            // ChkLbFormats
            // 
            this.ChkLbFormats.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.ChkLbFormats.CheckOnClick = true;
            this.ChkLbFormats.FormattingEnabled = true;
            this.ChkLbFormats.Location = new System.Drawing.Point(37, 379);
            this.ChkLbFormats.Name = "ChkLbFormats";
            this.ChkLbFormats.Size = new System.Drawing.Size(297, 208);
            this.ChkLbFormats.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(31, 350);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(294, 26);
            this.label1.TabIndex = 3;
            this.label1.Text = "File Formats";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(37, 82);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(294, 26);
            this.label2.TabIndex = 8;
            this.label2.Text = "Collections";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ChkLbCollections
            // 
            this.ChkLbCollections.CheckOnClick = true;
            this.ChkLbCollections.FormattingEnabled = true;
            this.ChkLbCollections.Location = new System.Drawing.Point(37, 111);
            this.ChkLbCollections.Name = "ChkLbCollections";
            this.ChkLbCollections.Size = new System.Drawing.Size(300, 225);
            this.ChkLbCollections.TabIndex = 7;
            // 
            // BtnCopyMessages
            // 
            this.BtnCopyMessages.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.BtnCopyMessages.Location = new System.Drawing.Point(37, 593);
            this.BtnCopyMessages.Name = "BtnCopyMessages";
            this.BtnCopyMessages.Size = new System.Drawing.Size(297, 23);
            this.BtnCopyMessages.TabIndex = 9;
            this.BtnCopyMessages.Text = "Copy messages";
            this.BtnCopyMessages.UseVisualStyleBackColor = true;
            this.BtnCopyMessages.Click += new System.EventHandler(this.BtnCopyMessages_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.messageTypesToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1067, 28);
            this.menuStrip1.TabIndex = 10;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // messageTypesToolStripMenuItem
            // 
            this.messageTypesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.infoToolStripMenuItem,
            this.detailedInfoToolStripMenuItem,
            this.debugToolStripMenuItem});
            this.messageTypesToolStripMenuItem.Name = "messageTypesToolStripMenuItem";
            this.messageTypesToolStripMenuItem.Size = new System.Drawing.Size(120, 24);
            this.messageTypesToolStripMenuItem.Text = "Message Types";
            // 
            // infoToolStripMenuItem
            // 
            this.infoToolStripMenuItem.CheckOnClick = true;
            this.infoToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.infoToolStripMenuItem.Name = "infoToolStripMenuItem";
            this.infoToolStripMenuItem.Size = new System.Drawing.Size(171, 26);
            this.infoToolStripMenuItem.Text = "Info";
            this.infoToolStripMenuItem.Click += new System.EventHandler(this.infoToolStripMenuItem_Click);
            // 
            // detailedInfoToolStripMenuItem
            // 
            this.detailedInfoToolStripMenuItem.CheckOnClick = true;
            this.detailedInfoToolStripMenuItem.Name = "detailedInfoToolStripMenuItem";
            this.detailedInfoToolStripMenuItem.Size = new System.Drawing.Size(171, 26);
            this.detailedInfoToolStripMenuItem.Text = "Detailed Info";
            this.detailedInfoToolStripMenuItem.Click += new System.EventHandler(this.infoToolStripMenuItem_Click);
            // 
            // debugToolStripMenuItem
            // 
            this.debugToolStripMenuItem.CheckOnClick = true;
            this.debugToolStripMenuItem.Name = "debugToolStripMenuItem";
            this.debugToolStripMenuItem.Size = new System.Drawing.Size(171, 26);
            this.debugToolStripMenuItem.Text = "Debug";
            this.debugToolStripMenuItem.Click += new System.EventHandler(this.infoToolStripMenuItem_Click);
            // 
            // DownloadArchivedMags
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Cyan;
            this.ClientSize = new System.Drawing.Size(1067, 629);
            this.Controls.Add(this.BtnCopyMessages);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ChkLbCollections);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ChkLbFormats);
            this.Controls.Add(this.BtnGo);
            this.Controls.Add(this.LbMsgs);
            this.Controls.Add(this.menuStrip1);
            this.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "DownloadArchivedMags";
            this.Text = "Download Archived Magazines";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListBox LbMsgs;
        private System.Windows.Forms.Button BtnGo;
        private System.Windows.Forms.CheckedListBox ChkLbFormats;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckedListBox ChkLbCollections;
        private System.Windows.Forms.Button BtnCopyMessages;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem messageTypesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem infoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem detailedInfoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem debugToolStripMenuItem;
    }
}
