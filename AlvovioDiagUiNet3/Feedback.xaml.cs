/*
 * Feedback window and its view model. The window creates a FeedbackViewModel for itself, and the
 * button handler later finds it again through DataContext. When the view model is loaded it fills
 * RateList with eleven score entries from 0 to 10. SendFeedback sends the checked score together
 * with the comment text, and the window then closes.
 */
using Alvovio.Diag.Ui.Net3;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Alvovio.Diag.Ui.Net3
{
    public partial class Feedback : Window
    {
        public Feedback()
        {
            InitializeComponent();

            // The instance is not kept in a field; Button_Click depends on the base constructor
            // having set it as DataContext.
            new FeedbackViewModel(this);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as FeedbackViewModel).SendFeedback();
            // Closing follows the send, so the window stays open if SendFeedback throws.
            this.Close();
        }
    }
}
namespace Alvovio.Diag.Ui.Net3
{
    internal class FeedbackViewModel : WindowViewModel<Feedback>
    {
        #region UI

        public ObservableCollection<RateModel> RateList { get; set; }

        public string Comment { get; set; }

        #endregion UI

        internal FeedbackViewModel(Feedback feedback)
            : base(feedback)
        {
            this.RateList = new ObservableCollection<RateModel>();
            Loaded += new ViewModelEventHandler(FeedbackViewModel_Loaded);
        }

        void FeedbackViewModel_Loaded(object sender, object eventArgs)
        {
            string textAfterName = String.Empty;
            // Builds eleven entries with different labels: 0 becomes "0 - Not at All Likely", 10
            // becomes "10 - Extremely Likely", and, for example, 5 becomes "5 --".
            for (int i = 0; i < 11; i++)
            {
                if (i == 0)
                {
                    textAfterName = " - Not at All Likely";
                }
                else if (i == 10)
                {
                    textAfterName = " - Extremely Likely";
                }
                else
                {
                    textAfterName = " --";
                }
                this.RateList.Add(new RateModel(i, textAfterName));
            }

            OnPropertyChanged("RateList");
        }

        internal void SendFeedback()
        {
            // If nothing is checked the score stays -1; if several entries are checked, the last
            // one in list order wins.
            int rate = -1;
            foreach (RateModel r in this.RateList)
            {
                if (r.IsChecked)
                {
                    rate = r.Value;
                }
            }

            new FeedbackPing().Send(rate, this.Comment);
        }

    }

    internal class RateModel
    {
        public bool IsChecked { get; set; }
        public String Name { get; set; }
        public int Value { get; set; }

        internal RateModel()
        {
            this.IsChecked = false;
        }

        /// <summary>
        /// The integer is used both as the display prefix and as Value, so labels and scores always
        /// match.
        /// </summary>
        internal RateModel(int name, string textAfterName) : this()
        {
            this.Name = name.ToString() + textAfterName;
            this.Value = name;
        }
    }
}
