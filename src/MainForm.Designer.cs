namespace HMark
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel titlePanel;
        private System.Windows.Forms.Button BtnUserSetting;
        private System.Windows.Forms.Button ToolWebsite;
        private System.Windows.Forms.Button BtnMinimize;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem menuItemFile;
        private System.Windows.Forms.ToolStripMenuItem menuItemFileSave;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton toolBarButtonUploadTemplate;
        private System.Windows.Forms.ToolTip toolTip;
        private WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel;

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
            this.components = new System.ComponentModel.Container();
            this.titlePanel = new System.Windows.Forms.Panel();
            this.BtnUserSetting = new System.Windows.Forms.Button();
            this.ToolWebsite = new System.Windows.Forms.Button();
            this.BtnMinimize = new System.Windows.Forms.Button();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.menuItemFile = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemFileSave = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolBarButtonUploadTemplate = new System.Windows.Forms.ToolStripButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.dockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            // 
            // titlePanel
            // 
            this.titlePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.titlePanel.Size = new System.Drawing.Size(960, 40);
            this.titlePanel.Controls.Add(this.ToolWebsite);
            this.titlePanel.Controls.Add(this.BtnUserSetting);
            this.titlePanel.Controls.Add(this.BtnMinimize);
            // 
            // BtnUserSetting
            // 
            this.BtnUserSetting.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.BtnUserSetting.BackgroundImage = Properties.Resources.HMark_Login;
            this.BtnUserSetting.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.BtnUserSetting.SetBounds(884, 4, 32, 32);
            this.toolTip.SetToolTip(this.BtnUserSetting, "Sign in");
            this.BtnUserSetting.Click += new System.EventHandler(this.BtnUserSetting_Click);
            // 
            // ToolWebsite
            // 
            this.ToolWebsite.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.ToolWebsite.SetBounds(724, 8, 150, 25);
            this.ToolWebsite.Click += new System.EventHandler(this.ToolWebsite_Click);
            // 
            // BtnMinimize
            // 
            this.BtnMinimize.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.BtnMinimize.SetBounds(926, 8, 25, 25);
            this.BtnMinimize.Text = "_";
            this.BtnMinimize.Click += new System.EventHandler(this.BtnMinimize_Click);
            // 
            // menuStrip
            // 
            this.menuStrip.Items.Add(this.menuItemFile);
            this.menuItemFile.Text = "File";
            this.menuItemFile.DropDownItems.Add(this.menuItemFileSave);
            this.menuItemFileSave.Text = "Save As";
            this.menuItemFileSave.Click += new System.EventHandler(this.MenuItemFileSave_Click);
            // 
            // toolStrip
            // 
            this.toolStrip.Items.Add(this.toolBarButtonUploadTemplate);
            this.toolBarButtonUploadTemplate.Text = "Upload template";
            this.toolBarButtonUploadTemplate.Click += new System.EventHandler(this.ToolBarButtonUploadTemplate_Click);
            // 
            // dockPanel
            // 
            this.dockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dockPanel.Theme = new WeifenLuo.WinFormsUI.Docking.VS2015LightTheme();
            this.dockPanel.ActiveDocumentChanged += new System.EventHandler(this.DockPanel_ActiveDocumentChanged);
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(960, 600);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "HMark";
            this.Controls.Add(this.dockPanel);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.menuStrip);
            this.Controls.Add(this.titlePanel);
            this.MainMenuStrip = this.menuStrip;
            this.Load += new System.EventHandler(this.MainForm_Load);
        }
    }
}
