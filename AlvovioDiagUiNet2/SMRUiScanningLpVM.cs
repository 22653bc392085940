/*
 * Runs a load point analysis scan behind a progress display. When the view loads, it resets the
 * sub-progress bar and checks whether the reputation database is available on a background worker.
 * After that check finishes, it gives the scan object the LpSettings held by the main LPA view
 * model and starts the scan. When the scan reports completion, the result is mapped and stored on
 * the LPA view model before the base class handles it.
 */
using System;
using System.ComponentModel;
using Alvovio.Diag.Framework;
using static Alvovio.Diag.Framework.Language;
using Alvovio.Help;
using FinalResultType = Alvovio.Diag.Ui.GlobalSmr.FinalResultType;

namespace Alvovio.Diag.Ui.Net2 {
	class SMRUiScanningLpVM : SMRUiScanningViewModel {
		public override string Source {
			get {
				return "LPA";
			}
		}
		public override string Title {
			get {
				return "  Alvovio Load Point Analysis";
			}
		}

		private BackgroundWorker worker = new BackgroundWorker();
		#region constructors
		internal SMRUiScanningLpVM( SMRHomePageButton SMRHomePageButton )
			: base( SMRHomePageButton ) {
			Loaded += new ViewModelEventHandler( SMRUiScanning_Created );
		
		}
		private void SMRUiScanning_Created( object sender, object eventArgs ) {
			App.Current.ProgressSubItem.Reset( Progress.ModeType.Update, ("Scanning Load Points"), 100 );
			worker.DoWork += new DoWorkEventHandler( CheckRepDb );
			// RunWorkerCompleted is raised only after CheckRepDb returns, so the scan always
			// starts after the database check.
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler( DoScan );
			worker.RunWorkerAsync();
		}
		private void CheckRepDb( object sender, DoWorkEventArgs e ) {
			_SMRHomePageButton.SmrScan.UpdateIsRepDbAvailable();
		}
		private void DoScan( object sender, RunWorkerCompletedEventArgs e ) {
			( _SMRHomePageButton.SmrScan as SmrScanLPA ).LpSettings = ( _SMRHomePageButton.ViewModel as LPAUiMainViewModel ).LpSettings;
			// A new ScanComplete subscription is added each time DoScan runs.
			_SMRHomePageButton.SmrScan.ScanComplete += new SmrScanBase.SmrScanCompleteHandler( ScanComplete );
			_SMRHomePageButton.SmrScan.StartScan();
		}

		#endregion

		public override void SetScanCanceled() {
			_SMRHomePageButton.SmrScan.CancelScan();
			( _SMRHomePageButton.ViewModel as LPAUiMainViewModel ).LPAUiViewModel.FinalResult = FinalResultType.UserCanceled;
		}

		public override void ScanComplete( FinalResultType result, Exception ex ) {
			// Any result other than UserCanceled or Abnormal becomes NotFound. For example, a
			// Found result is stored as NotFound.
			if( ( result != FinalResultType.UserCanceled ) && ( result != FinalResultType.Abnormal ) ) {
				result = FinalResultType.NotFound;
			}
			( _SMRHomePageButton.ViewModel as LPAUiMainViewModel ).LPAUiViewModel.FinalResult = result;

			base.ScanComplete( result, ex );
           
		}
	};
}
