/*
 * Hosts the engine service inside a Windows form that lives in the notification area. On load it
 * sends trace output to a text box that fills the form, adds the version to both titles and starts
 * SvcManager. A normal close only hides the window. The service stops only when Exit on the tray
 * menu has set tmpNotifyExit or Windows is shutting down. tmpFormState keeps the last window state
 * other than Minimized, so Display or a double-click on the tray icon can restore it.
 */
using LEDEngine;
using RendaDex.Media.Constant;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LEDEngine
{
	public class WindowsApplication : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Multiline, non-wrapping text box that Load registers as a trace listener, so log output
		/// shows here.
		/// </summary>
		private System.Windows.Forms.TextBox LEDEngine;
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem mnuExit;
		private System.Windows.Forms.ToolStripMenuItem mnuDisplay;

		public WindowsApplication()
		{
			InitializeComponent();
		}

		#region Windows 窗体设计器生成的代码
		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WindowsApplication));
			this.LEDEngine = new System.Windows.Forms.TextBox();
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mnuDisplay = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuExit = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// LEDEngine
			// 
			this.LEDEngine.Dock = System.Windows.Forms.DockStyle.Fill;
			this.LEDEngine.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.LEDEngine.Location = new System.Drawing.Point(0, 0);
			this.LEDEngine.Multiline = true;
			this.LEDEngine.Name = "LEDEngine";
			this.LEDEngine.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.LEDEngine.Size = new System.Drawing.Size(584, 442);
			this.LEDEngine.TabIndex = 0;
			this.LEDEngine.WordWrap = false;
			// 
			// notifyIcon
			// 
			this.notifyIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
			this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
			this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
			this.notifyIcon.Text = "LEDEngine";
			this.notifyIcon.Visible = true;
			this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseDoubleClick);
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mnuDisplay,
			this.mnuExit});
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.contextMenuStrip.Size = new System.Drawing.Size(119, 48);
			// 
			// mnuDisplay
			// 
			this.mnuDisplay.Name = "mnuDisplay";
			this.mnuDisplay.Size = new System.Drawing.Size(118, 22);
			this.mnuDisplay.Text = "Display";
			this.mnuDisplay.Click += new System.EventHandler(this.mnuDisplay_Click);
			// 
			// mnuExit
			// 
			this.mnuExit.Name = "mnuExit";
			this.mnuExit.Size = new System.Drawing.Size(118, 22);
			this.mnuExit.Text = "Exit";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// WindowsApplication
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(584, 442);
			this.Controls.Add(this.LEDEngine);
			this.Font = new System.Drawing.Font("微软雅黑", 9F);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "WindowsApplication";
			this.Text = "LEDEngine";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WindowsApplication_FormClosing);
			this.Load += new System.EventHandler(this.WindowsApplication_Load);
			this.ClientSizeChanged += new System.EventHandler(this.WindowsApplication_ClientSizeChanged);
			this.contextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

        /// <summary>
        /// Last window state other than Minimized, which mnuDisplay_Click restores.
        /// </summary>
        private FormWindowState tmpFormState;
        /// <summary>
        /// Set only by the Exit menu, so FormClosing lets the close proceed and stops the service
        /// instead of hiding.
        /// </summary>
        private bool tmpNotifyExit;
        private void WindowsApplication_Load(object sender, System.EventArgs e)
        {
            try
            {
                NTrace.AddTextBoxListeners(this.LEDEngine);

                this.Text = this.Text + " v" + App.Ver;
                notifyIcon.Text = notifyIcon.Text + " v" + App.Ver;
                tmpFormState = WindowState;
                tmpNotifyExit = false;

                // A form that starts minimized would otherwise be restored to Minimized by
                // Display, so Normal is used instead.
                if (tmpFormState == FormWindowState.Minimized) tmpFormState = FormWindowState.Normal;
                SvcManager.Start();
            }
            catch (Exception ex)
            {
                NTrace.LogAppError("LEDEngine", ex);
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void WindowsApplication_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            try
            {
                // On a Windows shutdown the close goes ahead and the service host is stopped.
                if (e.CloseReason == CloseReason.WindowsShutDown)
                {
                    SvcManager.Stop();
                }
                else if (tmpNotifyExit)
                {
                    SvcManager.Stop();
                }
                else
                {
                    this.ShowInTaskbar = false;
                    this.WindowState = FormWindowState.Minimized;
                    this.Visible = false;
                    // Cancelling turns the close into a hide, so the process and its service host
                    // keep running in the tray.
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                NTrace.LogAppError("LEDEngine", ex);
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void WindowsApplication_ClientSizeChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Skipping Minimized keeps tmpFormState at Normal or Maximized, the state to
                // return to.
                if (this.WindowState != FormWindowState.Minimized) tmpFormState = WindowState;
            }
            catch (Exception ex)
            {
                NTrace.LogAppError("LEDEngine", ex);
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void mnuDisplay_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.ShowInTaskbar = true;
                this.Visible = true;
                this.WindowState = this.tmpFormState;
                this.Activate();
            }
            catch (Exception ex)
            {
                NTrace.LogAppError("LEDEngine", ex);
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void mnuExit_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The flag must be set before Close so that FormClosing takes the stop path.
                tmpNotifyExit = true;
                this.Close();
            }
            catch (Exception ex)
            {
                NTrace.LogAppError("LEDEngine", ex);
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion 
        private void notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-clicking the tray icon is handled the same as choosing Display.
            this.mnuDisplay_Click(sender, e);
        }


    }
}
