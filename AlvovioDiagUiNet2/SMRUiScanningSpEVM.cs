/*
 * Runs a Power Eraser scan behind a progress display. When the view is created, it checks whether
 * the reputation database is available on a background worker. If the database is unavailable, the
 * form closes. Otherwise it starts the scan and shows that it is checking for updated definitions.
 * On completion it maps the result and stores it on the SPE view model. If the scan produced a
 * program list, it saves that list with the definition status and definitions before passing the
 * result to the base class.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Alvovio.Diag.Framework;
using static Alvovio.Diag.Framework.Language;
using Alvovio.Help;
using FinalResultType = Alvovio.Diag.Ui.GlobalSmr.FinalResultType;

namespace Alvovio.Diag.Ui.Net2 {
	class SMRUiScanningSPEVM : SMRUiScanningViewModel {
		public override string Source {
			get {
				return "SPE";
			}
		}
		public override string Title {
			get {
				return "  Alvovio Power Eraser";
			}
		}

		private BackgroundWorker worker = new BackgroundWorker();
		#region constructors
		internal SMRUiScanningSPEVM( SMRHomePageButton SMRHomePageButton)
			: base( SMRHomePageButton ) {
			Created += new ViewModelEventHandler( SMRUiScanning_Created );
		
		}
		private void SMRUiScanning_Created( object sender, object eventArgs ) {
			App.Current.ProgressSubItem.Reset( Progress.ModeType.Update, ( "Testing reputation database connectivity..." ), 100 );
			worker.DoWork += new DoWorkEventHandler( CheckRepDb );
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler( DoScan );
			worker.RunWorkerAsync();
		}
		private void CheckRepDb( object sender, DoWorkEventArgs e ) {
			_SMRHomePageButton.SmrScan.UpdateIsRepDbAvailable();
		}
		private void DoScan( object sender, RunWorkerCompletedEventArgs e ) {
			// IsRepDbAvailable is static on SmrScanBase and was refreshed by CheckRepDb. When it
			// is false, the form closes and no scan or ScanComplete handler is set up.
			if( !SmrScanBase.IsRepDbAvailable ) {
				Thread.Sleep( 50 );
				( this.Control as SdForm ).Close();
				return;
			}
			App.Current.ProgressSubItem.Reset( Progress.ModeType.Update, ("Checking for updated definitions"), 100 );
			_SMRHomePageButton.SmrScan.ScanComplete += new SmrScanBase.SmrScanCompleteHandler( ScanComplete );
			_SMRHomePageButton.SmrScan.StartScan();
		}

		#endregion

		public override void SetScanCanceled() {
			_SMRHomePageButton.SmrScan.CancelScan();
			( _SMRHomePageButton.ViewModel as SPEUiMainViewModel ).SPEUiViewModel.FinalResult = FinalResultType.UserCanceled;
		}

		public override void ScanComplete( FinalResultType result, Exception ex ) {
			// Any result other than UserCanceled or Abnormal becomes Found. For example, NotFound
			// is stored as Found.
			if( ( result != FinalResultType.UserCanceled ) && ( result != FinalResultType.Abnormal ) ) {
				result = FinalResultType.Found;
			}
			( _SMRHomePageButton.ViewModel as SPEUiMainViewModel ).SPEUiViewModel.FinalResult = result;
			// The save happens only when the scan produced a program list. It runs before the base
			// class handles completion.
			if( _SMRHomePageButton.SmrScan.SmrProgramList != null ) {
				new SpeSave().Save( _SMRHomePageButton.SmrScan.SmrProgramList, _SMRHomePageButton.SmrScan.Smr.DefStatus, _SMRHomePageButton.SmrScan.Smr.GetDefinitions( "" ) );
			}
			base.ScanComplete( result, ex );
		}
	};
}
