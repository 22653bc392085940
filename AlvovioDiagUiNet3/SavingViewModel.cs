/*
 * Shows a progress window while a collected-data file is saved and, when Upload is set, sent on to
 * support. A BackgroundWorker runs AppUi.Save off the UI thread and reports progress through a
 * callback. Its completion handler either closes the window or swaps in a second worker that
 * uploads the saved file. A failed upload login asks for credentials and reruns the same upload
 * worker, and any upload location is shown after the window closes. SourceFile, DestFile,
 * CustomerInfo and Upload must be set before the window loads.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
	public class SavingViewModel : WindowViewModel<Saving>
	{
		private delegate void Action();

		/// <summary>
		/// Stays null until the user enters credentials after a failed login; each later run of the
		/// upload then passes it on.
		/// </summary>
		private NetworkCredential ftp_cred = null;
		private SupportFtpUploader uploader = null;
		public string Title
		{
			get { return "Alvovio Help"; }
		}

		public string ActionText { get; set; }
		public string SourceFile_Text { get; set; }
		public string DestFile_Text { get; set; }
		public string SourceFile { get; set; }
		public string DestFile { get; set; }
		public CustomerInfo CustomerInfo { get; set; }
		public bool Upload { get; set; }
		BackgroundWorker _BgWorker = new BackgroundWorker();

		public SavingViewModel()
		{
			Upload = false;

			_BgWorker.WorkerSupportsCancellation = true;
			_BgWorker.WorkerReportsProgress = true;

			_BgWorker.DoWork += new DoWorkEventHandler(RunBackgroundThread);
			_BgWorker.ProgressChanged += new ProgressChangedEventHandler(_BgWorker_ProgressChanged);
			_BgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_bgWorker_RunWorkerCompleted);

			Loaded += new ViewModelEventHandler(SavingViewModel_Loaded);
		}

		void SavingViewModel_Loaded(object sender, object eventArgs)
		{
			SourceFile_Text = SourceFile;
			DestFile_Text = DestFile;
			ActionText = "Saving file...";

			OnPropertyChanged("SourceFile_Text");
			OnPropertyChanged("DestFile_Text");
			OnPropertyChanged("ActionText");

			// The progress bar travels as the worker argument, so the save callback can reach it
			// from the background thread.
			_BgWorker.RunWorkerAsync((this.Control as Saving).MyProgressBar);
		}

		void RunBackgroundThread(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = sender as BackgroundWorker;
			try
			{
				AppUi appui = AppUi.Current;
				string source = SourceFile;
				string target = DestFile;
				CustomerInfo customer = CustomerInfo;
				appui.Save(source, target, customer,
					(ulong pos, ulong range) => {
						UpdateProgressBar(pos, range,
							e.Argument as ProgressBar);
						return !worker.CancellationPending;
					});

				// Marking the result as cancelled makes the completion handler close the window
				// instead of measuring the file or uploading it.
				if (worker.CancellationPending)
				{
					e.Cancel = true;
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show("Save exception: " + ex.ToString());
				// Clearing Upload stops the completion handler from starting an upload of a file
				// that failed to save.
				this.Upload = false;
			}
		}

		void m_bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			bool closeWindow = true;
			if (!e.Cancelled && e.Error == null)
			{
				try
				{
					// Passes the saved file's length to SdbzSize.SendPing; any error here, such as
					// a missing file, is swallowed so it cannot block the upload or the close.
					System.IO.FileInfo fi = new System.IO.FileInfo(DestFile);
					SdbzSize size = new SdbzSize();
					size.SendPing(fi.Length);
				}
				catch (Exception) { }

				if (Upload)
				{
					SourceFile_Text = DestFile;
					DestFile_Text = "";
					ActionText = "Uploading file...";

					OnPropertyChanged("SourceFile_Text");
					OnPropertyChanged("DestFile_Text");
					OnPropertyChanged("ActionText");

					// A new worker replaces the save worker, so Cancel now stops the upload, and
					// its completion goes to the upload handler.
					_BgWorker = new BackgroundWorker();
					_BgWorker.WorkerSupportsCancellation = true;
					_BgWorker.WorkerReportsProgress = true;

					_BgWorker.DoWork += new DoWorkEventHandler(RunBackgroundUploadThread);
					_BgWorker.ProgressChanged += new ProgressChangedEventHandler(_BgWorker_ProgressChanged);
					_BgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_bgWorkerUpload_RunWorkerCompleted);

					_BgWorker.RunWorkerAsync(this.Control as Saving);
					closeWindow = false;
				}
			}

			if (closeWindow && (this.Control != null))
			{
				(this.Control as Saving).Close();
			}
		}

		void RunBackgroundUploadThread(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = sender as BackgroundWorker;
			try
			{
				uploader = new SupportFtpUploader(worker);
				if (!uploader.UploadFileToSupport(DestFile, ftp_cred))
				{
					// A false result counts as cancelled, so the completion handler skips the
					// location and login checks and closes the window.
					e.Cancel = true;
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show("Upload exception: " + ex.ToString());
			}
		}

		void _BgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			string msg = e.UserState as string;
			if (msg != null)
			{
				DestFile_Text = msg;
				OnPropertyChanged("DestFile_Text");
			}
			
			// A double state is a fraction of the whole; scaled to a range of 1000, a fraction of
			// 0.25 becomes 250 of 1000.
			double? pos = e.UserState as double?;
			if (pos != null)
			{
				double? posd = pos * 1000;
                UpdateProgressBar((UInt64)posd, 1000, (this.Control as Saving).MyProgressBar);
			}
		}

		void m_bgWorkerUpload_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			bool closeWindow = true;
			string location = null;
			if (!e.Cancelled && e.Error == null &&
				(uploader != null))
			{
				location = uploader.Location;
				if (string.IsNullOrEmpty(uploader.Message) == false)
				{
					MessageBox.Show(uploader.Message);
					uploader.Message = null;
				}
				if (uploader.IsLoginFailed == true)
				{
					uploader.IsLoginFailed = false;
					// If no credentials come back, closeWindow stays true and the window closes.
					ftp_cred = PasswordRequestViewModel.ShowDialog("ftp.upload.example");
					if (ftp_cred != null)
					{
						// Reruns the same upload worker, which is no longer busy once its
						// completion event is raised.
						_BgWorker.RunWorkerAsync(this.Control as Saving);
						closeWindow = false;
					}
				}
			}

			if (closeWindow && (this.Control != null))
			{
				(this.Control as Saving).Close();
			}

			if (string.IsNullOrEmpty(location) == false)
			{
				UploadCompletedViewModel.ShowDialog(location);
			}

		}

		void UpdateProgressBar(UInt64 pos, UInt64 range, ProgressBar progress_bar)
		{
			try
			{
				// Marshals the update to the progress bar's dispatcher, since the save callback
				// runs on the worker thread.
				progress_bar.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
					delegate()
					{
						// UInt64.MaxValue in either argument leaves that part of the bar
						// unchanged.
						if (range != UInt64.MaxValue)
						{
							progress_bar.Maximum = range;
						}

						if (pos != UInt64.MaxValue)
						{
							progress_bar.Value = pos;
						}
						return;
					}));
			}
			catch (System.Exception ex)
			{
				MessageBox.Show("Caught exception: " + ex.Message);
			}
			return;
		}

		internal void Cancel()
		{
            this._BgWorker.CancelAsync();

            return;
		}
	}
}
