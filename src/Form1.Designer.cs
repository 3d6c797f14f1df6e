/*
 * Layout of the main window: the task settings on the left, one control for each TaskConfigState
 * field, and the results on the right (emails with their title and source, the found sites, the
 * log), with the status line below.
 */
namespace DomainBasedEMailScraper
{
    partial class Form1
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
            this.lblKeywords = new System.Windows.Forms.Label();
            this.txtKeywords = new System.Windows.Forms.TextBox();
            this.grpEngines = new System.Windows.Forms.GroupBox();
            this.chkSearchBaidu = new System.Windows.Forms.CheckBox();
            this.chkSearchDuckDuckGo = new System.Windows.Forms.CheckBox();
            this.chkSearchGoogle = new System.Windows.Forms.CheckBox();
            this.chkSearchBing = new System.Windows.Forms.CheckBox();
            this.chkSearchYahoo = new System.Windows.Forms.CheckBox();
            this.chkSearchGoogleIt = new System.Windows.Forms.CheckBox();
            this.chkSearchGoogleBr = new System.Windows.Forms.CheckBox();
            this.chkSearchSogou = new System.Windows.Forms.CheckBox();
            this.chkSearchStartPage = new System.Windows.Forms.CheckBox();
            this.lblMaxThreads = new System.Windows.Forms.Label();
            this.numMaxThreads = new System.Windows.Forms.NumericUpDown();
            this.lblMaxPage = new System.Windows.Forms.Label();
            this.numMaxPage = new System.Windows.Forms.NumericUpDown();
            this.grpMode = new System.Windows.Forms.GroupBox();
            this.radioGetOnlyList = new System.Windows.Forms.RadioButton();
            this.radioVisitSites = new System.Windows.Forms.RadioButton();
            this.grpProxy = new System.Windows.Forms.GroupBox();
            this.txtProxy = new System.Windows.Forms.TextBox();
            this.radioProxyHttp = new System.Windows.Forms.RadioButton();
            this.radioProxySocks5 = new System.Windows.Forms.RadioButton();
            this.chkSaveToFile = new System.Windows.Forms.CheckBox();
            this.lblOutputFile = new System.Windows.Forms.Label();
            this.txtOutputFilePath = new System.Windows.Forms.TextBox();
            this.lblInputFile = new System.Windows.Forms.Label();
            this.txtInputFilePath = new System.Windows.Forms.TextBox();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.listViewEmails = new System.Windows.Forms.ListView();
            this.colEmail = new System.Windows.Forms.ColumnHeader();
            this.colTitle = new System.Windows.Forms.ColumnHeader();
            this.colSource = new System.Windows.Forms.ColumnHeader();
            this.lblSites = new System.Windows.Forms.Label();
            this.listBoxSites = new System.Windows.Forms.ListBox();
            this.lblLog = new System.Windows.Forms.Label();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.SuspendLayout();
            // 
            // lblKeywords
            // 
            this.lblKeywords.Name = "lblKeywords";
            this.lblKeywords.Location = new System.Drawing.Point(12, 12);
            this.lblKeywords.AutoSize = true;
            this.lblKeywords.Text = "Keywords (one per line):";
            // 
            // txtKeywords
            // 
            this.txtKeywords.Name = "txtKeywords";
            this.txtKeywords.Location = new System.Drawing.Point(12, 32);
            this.txtKeywords.Size = new System.Drawing.Size(330, 120);
            this.txtKeywords.Multiline = true;
            this.txtKeywords.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            // 
            // grpEngines
            // 
            this.grpEngines.Name = "grpEngines";
            this.grpEngines.Location = new System.Drawing.Point(12, 160);
            this.grpEngines.Size = new System.Drawing.Size(330, 108);
            this.grpEngines.Text = "Search engines";
            // 
            // chkSearchBaidu
            // 
            this.chkSearchBaidu.Name = "chkSearchBaidu";
            this.chkSearchBaidu.Location = new System.Drawing.Point(10, 22);
            this.chkSearchBaidu.Size = new System.Drawing.Size(100, 24);
            this.chkSearchBaidu.Text = "Baidu";
            this.grpEngines.Controls.Add(this.chkSearchBaidu);
            // 
            // chkSearchDuckDuckGo
            // 
            this.chkSearchDuckDuckGo.Name = "chkSearchDuckDuckGo";
            this.chkSearchDuckDuckGo.Location = new System.Drawing.Point(115, 22);
            this.chkSearchDuckDuckGo.Size = new System.Drawing.Size(100, 24);
            this.chkSearchDuckDuckGo.Text = "DuckDuckGo";
            this.grpEngines.Controls.Add(this.chkSearchDuckDuckGo);
            // 
            // chkSearchGoogle
            // 
            this.chkSearchGoogle.Name = "chkSearchGoogle";
            this.chkSearchGoogle.Location = new System.Drawing.Point(220, 22);
            this.chkSearchGoogle.Size = new System.Drawing.Size(100, 24);
            this.chkSearchGoogle.Text = "Google";
            this.grpEngines.Controls.Add(this.chkSearchGoogle);
            // 
            // chkSearchBing
            // 
            this.chkSearchBing.Name = "chkSearchBing";
            this.chkSearchBing.Location = new System.Drawing.Point(10, 49);
            this.chkSearchBing.Size = new System.Drawing.Size(100, 24);
            this.chkSearchBing.Text = "Bing";
            this.grpEngines.Controls.Add(this.chkSearchBing);
            // 
            // chkSearchYahoo
            // 
            this.chkSearchYahoo.Name = "chkSearchYahoo";
            this.chkSearchYahoo.Location = new System.Drawing.Point(115, 49);
            this.chkSearchYahoo.Size = new System.Drawing.Size(100, 24);
            this.chkSearchYahoo.Text = "Yahoo";
            this.grpEngines.Controls.Add(this.chkSearchYahoo);
            // 
            // chkSearchGoogleIt
            // 
            this.chkSearchGoogleIt.Name = "chkSearchGoogleIt";
            this.chkSearchGoogleIt.Location = new System.Drawing.Point(220, 49);
            this.chkSearchGoogleIt.Size = new System.Drawing.Size(100, 24);
            this.chkSearchGoogleIt.Text = "Google IT";
            this.grpEngines.Controls.Add(this.chkSearchGoogleIt);
            // 
            // chkSearchGoogleBr
            // 
            this.chkSearchGoogleBr.Name = "chkSearchGoogleBr";
            this.chkSearchGoogleBr.Location = new System.Drawing.Point(10, 76);
            this.chkSearchGoogleBr.Size = new System.Drawing.Size(100, 24);
            this.chkSearchGoogleBr.Text = "Google BR";
            this.grpEngines.Controls.Add(this.chkSearchGoogleBr);
            // 
            // chkSearchSogou
            // 
            this.chkSearchSogou.Name = "chkSearchSogou";
            this.chkSearchSogou.Location = new System.Drawing.Point(115, 76);
            this.chkSearchSogou.Size = new System.Drawing.Size(100, 24);
            this.chkSearchSogou.Text = "Sogou";
            this.grpEngines.Controls.Add(this.chkSearchSogou);
            // 
            // chkSearchStartPage
            // 
            this.chkSearchStartPage.Name = "chkSearchStartPage";
            this.chkSearchStartPage.Location = new System.Drawing.Point(220, 76);
            this.chkSearchStartPage.Size = new System.Drawing.Size(100, 24);
            this.chkSearchStartPage.Text = "StartPage";
            this.grpEngines.Controls.Add(this.chkSearchStartPage);
            // 
            // lblMaxThreads
            // 
            this.lblMaxThreads.Name = "lblMaxThreads";
            this.lblMaxThreads.Location = new System.Drawing.Point(12, 282);
            this.lblMaxThreads.AutoSize = true;
            this.lblMaxThreads.Text = "Max threads:";
            // 
            // numMaxThreads
            // 
            this.numMaxThreads.Name = "numMaxThreads";
            this.numMaxThreads.Location = new System.Drawing.Point(100, 279);
            this.numMaxThreads.Size = new System.Drawing.Size(60, 22);
            this.numMaxThreads.Minimum = 1;
            this.numMaxThreads.Maximum = 50;
            this.numMaxThreads.Value = 2;
            // 
            // lblMaxPage
            // 
            this.lblMaxPage.Name = "lblMaxPage";
            this.lblMaxPage.Location = new System.Drawing.Point(185, 282);
            this.lblMaxPage.AutoSize = true;
            this.lblMaxPage.Text = "Max pages:";
            // 
            // numMaxPage
            // 
            this.numMaxPage.Name = "numMaxPage";
            this.numMaxPage.Location = new System.Drawing.Point(282, 279);
            this.numMaxPage.Size = new System.Drawing.Size(60, 22);
            this.numMaxPage.Minimum = 1;
            this.numMaxPage.Maximum = 100;
            this.numMaxPage.Value = 3;
            // 
            // grpMode
            // 
            this.grpMode.Name = "grpMode";
            this.grpMode.Location = new System.Drawing.Point(12, 310);
            this.grpMode.Size = new System.Drawing.Size(330, 75);
            this.grpMode.Text = "Mode";
            // 
            // radioGetOnlyList
            // 
            this.radioGetOnlyList.Name = "radioGetOnlyList";
            this.radioGetOnlyList.Location = new System.Drawing.Point(10, 20);
            this.radioGetOnlyList.Size = new System.Drawing.Size(300, 24);
            this.radioGetOnlyList.Text = "Get only the site list";
            this.grpMode.Controls.Add(this.radioGetOnlyList);
            // 
            // radioVisitSites
            // 
            this.radioVisitSites.Name = "radioVisitSites";
            this.radioVisitSites.Location = new System.Drawing.Point(10, 45);
            this.radioVisitSites.Size = new System.Drawing.Size(300, 24);
            this.radioVisitSites.Text = "Visit sites for emails";
            this.radioVisitSites.Checked = true;
            this.grpMode.Controls.Add(this.radioVisitSites);
            // 
            // grpProxy
            // 
            this.grpProxy.Name = "grpProxy";
            this.grpProxy.Location = new System.Drawing.Point(12, 392);
            this.grpProxy.Size = new System.Drawing.Size(330, 80);
            this.grpProxy.Text = "Proxy (host:port or user:password@host:port)";
            // 
            // txtProxy
            // 
            this.txtProxy.Name = "txtProxy";
            this.txtProxy.Location = new System.Drawing.Point(10, 22);
            this.txtProxy.Size = new System.Drawing.Size(310, 22);
            this.grpProxy.Controls.Add(this.txtProxy);
            // 
            // radioProxyHttp
            // 
            this.radioProxyHttp.Name = "radioProxyHttp";
            this.radioProxyHttp.Location = new System.Drawing.Point(10, 50);
            this.radioProxyHttp.Size = new System.Drawing.Size(80, 24);
            this.radioProxyHttp.Text = "HTTP";
            this.radioProxyHttp.Checked = true;
            this.grpProxy.Controls.Add(this.radioProxyHttp);
            // 
            // radioProxySocks5
            // 
            this.radioProxySocks5.Name = "radioProxySocks5";
            this.radioProxySocks5.Location = new System.Drawing.Point(100, 50);
            this.radioProxySocks5.Size = new System.Drawing.Size(80, 24);
            this.radioProxySocks5.Text = "SOCKS5";
            this.grpProxy.Controls.Add(this.radioProxySocks5);
            // 
            // chkSaveToFile
            // 
            this.chkSaveToFile.Name = "chkSaveToFile";
            this.chkSaveToFile.Location = new System.Drawing.Point(12, 480);
            this.chkSaveToFile.Size = new System.Drawing.Size(200, 24);
            this.chkSaveToFile.Text = "Save to file";
            this.chkSaveToFile.Checked = true;
            // 
            // lblOutputFile
            // 
            this.lblOutputFile.Name = "lblOutputFile";
            this.lblOutputFile.Location = new System.Drawing.Point(12, 512);
            this.lblOutputFile.AutoSize = true;
            this.lblOutputFile.Text = "Output file:";
            // 
            // txtOutputFilePath
            // 
            this.txtOutputFilePath.Name = "txtOutputFilePath";
            this.txtOutputFilePath.Location = new System.Drawing.Point(100, 509);
            this.txtOutputFilePath.Size = new System.Drawing.Size(242, 22);
            this.txtOutputFilePath.Text = "emails.txt";
            // 
            // lblInputFile
            // 
            this.lblInputFile.Name = "lblInputFile";
            this.lblInputFile.Location = new System.Drawing.Point(12, 542);
            this.lblInputFile.AutoSize = true;
            this.lblInputFile.Text = "Target list:";
            // 
            // txtInputFilePath
            // 
            this.txtInputFilePath.Name = "txtInputFilePath";
            this.txtInputFilePath.Location = new System.Drawing.Point(100, 539);
            this.txtInputFilePath.Size = new System.Drawing.Size(242, 22);
            // 
            // btnStart
            // 
            this.btnStart.Name = "btnStart";
            this.btnStart.Location = new System.Drawing.Point(12, 575);
            this.btnStart.Size = new System.Drawing.Size(160, 32);
            this.btnStart.Text = "Start";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // btnStop
            // 
            this.btnStop.Name = "btnStop";
            this.btnStop.Location = new System.Drawing.Point(182, 575);
            this.btnStop.Size = new System.Drawing.Size(160, 32);
            this.btnStop.Text = "Stop";
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // listViewEmails
            // 
            this.listViewEmails.Name = "listViewEmails";
            this.listViewEmails.Location = new System.Drawing.Point(360, 12);
            this.listViewEmails.Size = new System.Drawing.Size(728, 300);
            this.listViewEmails.View = System.Windows.Forms.View.Details;
            this.listViewEmails.FullRowSelect = true;
            this.listViewEmails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colEmail, this.colTitle, this.colSource });
            // 
            // colEmail
            // 
            this.colEmail.Text = "Email";
            this.colEmail.Width = 220;
            // 
            // colTitle
            // 
            this.colTitle.Text = "Title";
            this.colTitle.Width = 250;
            // 
            // colSource
            // 
            this.colSource.Text = "Source";
            this.colSource.Width = 250;
            // 
            // lblSites
            // 
            this.lblSites.Name = "lblSites";
            this.lblSites.Location = new System.Drawing.Point(360, 320);
            this.lblSites.AutoSize = true;
            this.lblSites.Text = "Found sites:";
            // 
            // listBoxSites
            // 
            this.listBoxSites.Name = "listBoxSites";
            this.listBoxSites.Location = new System.Drawing.Point(360, 340);
            this.listBoxSites.Size = new System.Drawing.Size(360, 270);
            this.listBoxSites.IntegralHeight = false;
            // 
            // lblLog
            // 
            this.lblLog.Name = "lblLog";
            this.lblLog.Location = new System.Drawing.Point(728, 320);
            this.lblLog.AutoSize = true;
            this.lblLog.Text = "Log:";
            // 
            // txtLog
            // 
            this.txtLog.Name = "txtLog";
            this.txtLog.Location = new System.Drawing.Point(728, 340);
            this.txtLog.Size = new System.Drawing.Size(360, 270);
            this.txtLog.Multiline = true;
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            // 
            // statusStrip
            // 
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.lblStatus });
            // 
            // lblStatus
            // 
            this.lblStatus.Text = "Ready";
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(1100, 645);
            this.Controls.Add(this.lblKeywords);
            this.Controls.Add(this.txtKeywords);
            this.Controls.Add(this.grpEngines);
            this.Controls.Add(this.lblMaxThreads);
            this.Controls.Add(this.numMaxThreads);
            this.Controls.Add(this.lblMaxPage);
            this.Controls.Add(this.numMaxPage);
            this.Controls.Add(this.grpMode);
            this.Controls.Add(this.grpProxy);
            this.Controls.Add(this.chkSaveToFile);
            this.Controls.Add(this.lblOutputFile);
            this.Controls.Add(this.txtOutputFilePath);
            this.Controls.Add(this.lblInputFile);
            this.Controls.Add(this.txtInputFilePath);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.listViewEmails);
            this.Controls.Add(this.lblSites);
            this.Controls.Add(this.listBoxSites);
            this.Controls.Add(this.lblLog);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.statusStrip);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal System.Windows.Forms.Label lblKeywords;
        internal System.Windows.Forms.TextBox txtKeywords;
        internal System.Windows.Forms.GroupBox grpEngines;
        internal System.Windows.Forms.CheckBox chkSearchBaidu;
        internal System.Windows.Forms.CheckBox chkSearchDuckDuckGo;
        internal System.Windows.Forms.CheckBox chkSearchGoogle;
        internal System.Windows.Forms.CheckBox chkSearchBing;
        internal System.Windows.Forms.CheckBox chkSearchYahoo;
        internal System.Windows.Forms.CheckBox chkSearchGoogleIt;
        internal System.Windows.Forms.CheckBox chkSearchGoogleBr;
        internal System.Windows.Forms.CheckBox chkSearchSogou;
        internal System.Windows.Forms.CheckBox chkSearchStartPage;
        internal System.Windows.Forms.Label lblMaxThreads;
        internal System.Windows.Forms.NumericUpDown numMaxThreads;
        internal System.Windows.Forms.Label lblMaxPage;
        internal System.Windows.Forms.NumericUpDown numMaxPage;
        internal System.Windows.Forms.GroupBox grpMode;
        internal System.Windows.Forms.RadioButton radioGetOnlyList;
        internal System.Windows.Forms.RadioButton radioVisitSites;
        internal System.Windows.Forms.GroupBox grpProxy;
        internal System.Windows.Forms.TextBox txtProxy;
        internal System.Windows.Forms.RadioButton radioProxyHttp;
        internal System.Windows.Forms.RadioButton radioProxySocks5;
        internal System.Windows.Forms.CheckBox chkSaveToFile;
        internal System.Windows.Forms.Label lblOutputFile;
        internal System.Windows.Forms.TextBox txtOutputFilePath;
        internal System.Windows.Forms.Label lblInputFile;
        internal System.Windows.Forms.TextBox txtInputFilePath;
        internal System.Windows.Forms.Button btnStart;
        internal System.Windows.Forms.Button btnStop;
        internal System.Windows.Forms.ListView listViewEmails;
        internal System.Windows.Forms.ColumnHeader colEmail;
        internal System.Windows.Forms.ColumnHeader colTitle;
        internal System.Windows.Forms.ColumnHeader colSource;
        internal System.Windows.Forms.Label lblSites;
        internal System.Windows.Forms.ListBox listBoxSites;
        internal System.Windows.Forms.Label lblLog;
        internal System.Windows.Forms.TextBox txtLog;
        internal System.Windows.Forms.StatusStrip statusStrip;
        internal System.Windows.Forms.ToolStripStatusLabel lblStatus;
    }
}
