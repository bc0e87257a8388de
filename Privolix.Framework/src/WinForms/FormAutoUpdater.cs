/*
 * Waits for a set of processes to exit, then installs each update on a BackgroundWorker while the
 * form shows progress. The constructor packs its inputs into m_Arguments, Shown starts the worker
 * with them, and PerformUpdate runs on the worker thread, sending messages and percentages through
 * ReportProgress to the UI-thread handler. RunWorkerCompleted reports the outcome and closes the
 * form, while FormClosing refuses to close during work.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;

using Privolix.Framework.Updates;

namespace Privolix.Framework.WinForms
{
	public partial class FormAutoUpdater : Form
	{
		public FormAutoUpdater(
			FrameworkController controller,
			UpdateDefinition[] updates,
			int[] processesToWaitFor
			)
		{
			InitializeComponent();

			m_Arguments.Controller = controller;
			m_Arguments.ProcessesToWaitFor = processesToWaitFor;
			m_Arguments.Updates = updates;
			m_Arguments.Worker = m_ThreadUpdater;
		}

		private void m_ThreadUpdater_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			string message = (string)e.UserState;
			if( !string.IsNullOrEmpty(message) )
			{
				FrameworkController.Logging.LogMessage(message);
				m_StatusLabel.Text = message;
			}

			// ProgressBar.Value throws outside Minimum..Maximum, which default to 0..100 here, so
			// other percentages are ignored.
			if( e.ProgressPercentage >= 0 && e.ProgressPercentage <= 100 )
			{
				progressBar1.Value = e.ProgressPercentage;
			}
		}

		private struct PerformUpdateThreadArguments
		{
			public UpdateDefinition[] Updates;
			public BackgroundWorker Worker;
			public int[] ProcessesToWaitFor;
			public FrameworkController Controller;
		}

		private static void PerformUpdate(
			PerformUpdateThreadArguments argument
			)
		{
			// A null or empty list skips waiting.
			if (argument.ProcessesToWaitFor != null && argument.ProcessesToWaitFor.Length > 0)
			{
				foreach (int pid in argument.ProcessesToWaitFor)
				{
					if (argument.Worker.CancellationPending)
					{
						return;
					}

					// A process that has already exited makes GetProcessById throw; the empty
					// catch skips that pid.
					try
					{
						using (Process process = Process.GetProcessById(pid))
						{
							if (process != null && !process.HasExited)
							{
								// Uses the window title when there is one, otherwise the process
								// name.
								string ProcessName = process.MainWindowTitle;
								if (string.IsNullOrEmpty(ProcessName))
								{
									ProcessName = process.ProcessName;
								}

								string state = string.Format(
									System.Globalization.CultureInfo.CurrentCulture,
									"Waiting for \"{0}\" to close...",
									ProcessName
									);

								argument.Worker.ReportProgress(0, state);

								// Blocks the worker until exit; cancellation is only checked
								// between processes.
								process.WaitForExit();
							}
						}
					}
					catch (Exception)
					{
						;
					}
				}
			}

			{
				int count = 0;
				argument.Worker.ReportProgress(0, "Configuring Components...");
				foreach (UpdateDefinition update in argument.Updates)
				{
					if (argument.Worker.CancellationPending)
					{
						return;
					}

					// An exception here ends PerformUpdate and reaches RunWorkerCompleted as
					// e.Error.
					UpdateInstaller.InstallUpdate(argument.Controller, update, true);
					count++;

					// Percent done after each install, rounded; with 3 updates: 33, 67, 100.
					argument.Worker.ReportProgress(
						Convert.ToInt32((double)count / (double)argument.Updates.Length * 100),
						"Configuring Components..."
						);
				}

				argument.Worker.ReportProgress(100, "Installation Complete.");
			}
		}

		private void FormAutoUpdater_Load(object sender, EventArgs e)
		{
		}

		private void m_ButtonCancel_Click(object sender, EventArgs e)
		{
			if( m_ThreadUpdater.IsBusy )
			{
				// Keeps the bar at its current value while showing "Cancelling...".
				m_ThreadUpdater.ReportProgress(progressBar1.Value, "Cancelling...");
				m_ThreadUpdater.CancelAsync();
			}

			// While the worker is busy, FormClosing blocks this; the form closes once
			// RunWorkerCompleted calls Close.
			this.Close();
		}

		private void FormAutoUpdater_Shown(object sender, EventArgs e)
		{
			// Started on Shown so the form is visible first; the struct is boxed, so the worker
			// gets a copy.
			m_ThreadUpdater.RunWorkerAsync(m_Arguments);
		}

		private void m_ThreadUpdater_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// An install that threw ends the work with e.Error set, and is reported as failed.
			if (e.Error != null)
			{
				MessageBox.Show(
					"Error running update: " + e.Error.Message,
					this.Text,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
					);
			}
			else if (!m_ThreadUpdater.CancellationPending)
			{
				// A cancelled run closes without any message.
				MessageBox.Show(
					"Update completed!",
					this.Text,
					MessageBoxButtons.OK,
					MessageBoxIcon.Asterisk
					);
			}

			// The worker is no longer busy here, so FormClosing lets this close go through.
			this.Close();
		}

		private PerformUpdateThreadArguments m_Arguments;

		private void m_ThreadUpdater_DoWork(object sender, DoWorkEventArgs e)
		{
			PerformUpdate((PerformUpdateThreadArguments)e.Argument);
		}

		private void FormAutoUpdater_FormClosing(object sender, FormClosingEventArgs e)
		{
			if( m_ThreadUpdater.IsBusy )
			{
				e.Cancel = true;
			}
		}
	}
}
