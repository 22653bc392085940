/*
 * Describes a tool shown in the tools list: its name, whether it is enabled and the view model
 * type that opens it. Display creates that type by reflection, shows it as a dialog and returns
 * its final result. SPEToolModel starts disabled and enables itself once a background check
 * reports the database as available.
 */
using System;
using System.ComponentModel;
using Alvovio.Diag.Ui;
using Microsoft.Win32;

namespace Alvovio.Diag.Ui.Net3
{
    public class ToolModel : UiPropertyChange
    {
        protected Type WindowViewModel { get; private set; }
        public string Name { get; private set; }  //Gets and sets the name of the tool.
        public ToolModel ToolObject
        {
            get
            {
                return this;
            }
        }
        private bool _IsEnabled;
        public bool IsEnabled  //Gets and sets the flag IsEnabled.
        {
            get
            {
                return _IsEnabled;
            }

            set
            {
                _IsEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        
        //Constructor.
        public ToolModel(string name, Type windowViewModel)
        {
            this.IsEnabled = true;
            this.Name = name;
            this.WindowViewModel = windowViewModel;
        }


        public GlobalSmr.FinalResultType Display()
        {
            // CreateInstance needs a public parameterless constructor. The new object is then used
            // as IWindowViewModel to show the dialog and as ISMRHomeViewModel to read the result.
            Object obj = Activator.CreateInstance(this.WindowViewModel);
         
            (obj as IWindowViewModel).ShowDialog();
            return (obj as ISMRHomeViewModel).FinalResult;
        }
 
    }

    public class SPEToolModel : ToolModel
    {
        //Backgroud worker to fetch IsRepDbAvailable value
        BackgroundWorker bw = new BackgroundWorker();
        GlobalSmr _GlobalSmr = new GlobalSmr();

        public SPEToolModel() : base("Alvovio Power Eraser", typeof(SPEUiViewModel))
        {
            this.IsEnabled = false;
            bw.DoWork += DoWork;
            bw.RunWorkerCompleted += RunWorkerCompleted;
            // The check runs on a worker thread. RunWorkerCompleted copies the result into
            // IsEnabled, whose change notification updates the view.
            bw.RunWorkerAsync();
            
        }

        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsEnabled = _GlobalSmr.IsRepDbAvailable;       
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            _GlobalSmr.UpdateIsRepDbAvailable();
        }
    }
}
