/*
 * Installs the on-screen display package by running msiexec, either behind a small wait window or
 * silently from command-line switches. In window mode, the form's timer runs the whole sequence
 * once: end HotKey processes, delete the per-user settings key, quietly install VCRedist.msi, then
 * hide the window and run the interactive install. Each installer step waits for msiexec to exit
 * before the next one starts.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Threading;

namespace ObveRel
{
	public class OSDSetup : Form
	{
		private Label lblOutText;
		private System.Windows.Forms.Timer tmrStart;
		
		public OSDSetup()
		{
			ControlBox = false;
			this.Text = "On Screen Display Setup";
			StartPosition = FormStartPosition.CenterScreen;
			Size = new Size(300,100);
			
			this.lblOutText = new Label();
			lblOutText.Parent = this;
			
			// Centres the label vertically using its default height and stretches it across the
			// whole client width.
			this.lblOutText.Location = new System.Drawing.Point(0,
				                           (this.ClientSize.Height-this.lblOutText.Height)/2);
			this.lblOutText.Size = new Size(this.ClientSize.Width, this.lblOutText.Height);
			this.lblOutText.Text = "Please wait while preparing setup...";
			
			this.tmrStart = new System.Windows.Forms.Timer();
			tmrStart.Interval = 1000;
			tmrStart.Tick += new EventHandler(tmrStart_Tick);
			tmrStart.Start();
		}
		
		private void tmrStart_Tick(object sender, EventArgs e)
		{
			// Stopping first makes the sequence run only once, because every step below blocks the
			// UI thread until its installer exits.
			tmrStart.Stop();
			
			KillOSDProcess();
			RemoveRegistryKey();
			SetupVCRedist();
			
			this.Hide();
			StartOSDSetup(1);
			Close();
		}
		
		public void KillOSDProcess()
		{
			// Kills every process named HotKey and waits for each one to end; any exception stops
			// the loop and is discarded, so setup continues.
			Process[] prs = Process.GetProcessesByName("HotKey");
			
			try
			{
				if ( prs.Length > 0 )
				{
					foreach( Process pr in prs )
					{
						pr.Kill();
						pr.WaitForExit();
					}
				}
			}
			catch (Exception)
			{
			}
		}
		
		public void RemoveRegistryKey()
		{
			// Passing false means a missing key raises no error.
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\LGE\OSD",false);
		}
		
		public void SetupVCRedist()
		{
			ProcessStartInfo processInfo = new ProcessStartInfo();
			processInfo.FileName = Environment.GetFolderPath(Environment.SpecialFolder.System)
									+ "\\msiexec.exe";
			processInfo.CreateNoWindow = true;
			processInfo.RedirectStandardError = true;
			processInfo.RedirectStandardInput = true;
			processInfo.RedirectStandardOutput = true;
			processInfo.UseShellExecute = false;
			processInfo.WindowStyle = ProcessWindowStyle.Hidden;
			processInfo.Arguments = "/i VCRedist.msi /quiet";
			// msiexec runs hidden with its output redirected, and its exit code is never read; the
			// 100 ms sleep adds a pause after it exits.
			Process p = Process.Start(processInfo);
			p.WaitForExit();
			Thread.Sleep(100);
		}

		/// <summary>
		/// Start Setup.
		/// </summary>
		/// <param name="type">You must type one of following :
		/// 1. First Install
		/// 2. Silent Install
		/// 3. Silent Update
		/// 4. Silent Uninstall</param>
		public void StartOSDSetup(int type)
		{
			ProcessStartInfo processInfo = new ProcessStartInfo();
			processInfo.FileName = Environment.GetFolderPath(Environment.SpecialFolder.System)
									+ "\\msiexec.exe";
			processInfo.CreateNoWindow = true;
			processInfo.RedirectStandardError = true;
			processInfo.RedirectStandardInput = true;
			processInfo.RedirectStandardOutput = true;
			processInfo.UseShellExecute = false;
			processInfo.WindowStyle = ProcessWindowStyle.Hidden;

			// Out-of-range types fall back to 1, so 0 or 7 runs the interactive first install.
			if ( type > 4 || type < 1 )
			{
				type = 1;
			}

			if ( type == 1 )
			{
				processInfo.Arguments = "/i OnScreenDisplay.msi";
			}
			else if ( type == 2 )
			{
				processInfo.Arguments = "/i OnScreenDisplay.msi /quiet";
			}
			else if ( type == 3 )
			{
				processInfo.Arguments = "/favms OnScreenDisplay.msi /quiet /norestart";
			}
			else if ( type == 4 )
			{
				processInfo.Arguments = "/uninstall OnScreenDisplay.msi /passive";
			}
				
			Process p = Process.Start(processInfo);
			p.WaitForExit();
			Thread.Sleep(100);
		}

		public static void Main(string[] args)
		{
			OSDSetup form = new OSDSetup();
			// Switches are compared case-insensitively through ToUpper, and an unknown switch
			// falls through to the window. Silent paths return before Application.Run, so the
			// form's timer never ticks.
			if ( args.Length > 0 )
			{
				if ( args[0].ToUpper() == "/S" )
				{
					form.RemoveRegistryKey();
					form.SetupVCRedist();
					form.StartOSDSetup(2);	//Silent Install
					return;
				}
				else if ( args[0].ToUpper() == "/UPDATE" )
				{
					// Unlike /S, update and uninstall skip the VCRedist.msi step.
					form.RemoveRegistryKey();
					form.StartOSDSetup(3);	//Silent Update
					return;
				}
				else if ( args[0].ToUpper() == "/UNINSTALL" )
				{
					form.RemoveRegistryKey();
					form.StartOSDSetup(4);	//Silent Uninstall
					return;
				}
			}
			Application.Run(form);
		}
	}
}
