/*
 * Builds a scan result screen: a row of small image buttons over a list of LpSmrItem entries read
 * from the database and narrowed by SmrItemFilters. Each item's PropertyChanged is watched, so
 * ticking or unticking items recomputes which buttons are enabled, while Filter stays on
 * regardless. Filter rebuilds the list after its dialog returns OK. Insight opens a dialog over
 * the list. Copy, offered only when Sdb.FileNameOriginal is empty, copies to a chosen folder.
 * PingCopy sends its parameters as soon as it is constructed.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;
using static Alvovio.Diag.Framework.Language;
using Alvovio.Diag.Tables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace  Alvovio.Diag.Ui.Net2
{
/// <summary>
/// Smr Scan Ex Buttons View Model
/// </summary>
    public class ScanExButton : Button
    {
        private IContainer components;
        /// <summary>
        /// Sets the shared look of every scan button: image centred above its text, bold 8 pt
        /// Verdana, 70 by 50 pixels. The given handler is wired to Click.
        /// </summary>
        public ScanExButton(EventHandler clicked)
        {
            InitializeComponent();
            ImageAlign = ContentAlignment.MiddleCenter;
            TextImageRelation = TextImageRelation.ImageAboveText;
            Click += clicked;
            Font = new Font("Verdana", 8.0f, FontStyle.Bold);
            Width = 70;
            Height = 50;
        }
        public virtual bool IsAlwaysEnabled
        {
            get
            {
                return false;
            }
        }
        public void SetEnabled(bool isEnabled)
        {
            // An always-enabled button ignores the request, so SmrItemCheck can pass the same flag
            // to every button in ButtonList.
            if (!IsAlwaysEnabled)
            {
                Enabled = isEnabled;
            }
        }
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
            components = new Container();
        }
    }
    public class ScanExButtonCopy : ScanExButton
    {
        private IContainer components;
        public ScanExButtonCopy(EventHandler Clicked)
            : base(Clicked)
        {
            InitializeComponent();
            // The image is looked up by name. When an image comes back, it is shrunk to a 16 by 16
            // thumbnail; when null comes back, the button shows only its text.
            Image = SdBitmap.GetBitMap("Alvovio.Diag.Ui.Net2.Images." + "Copy_32.png");
            if (Image != null)
            {
                Image = Image.GetThumbnailImage(16, 16, null, IntPtr.Zero);
            }
            Text = "Copy_LT";
        }
        public override bool IsAlwaysEnabled
        {
            get
            {
                return false;
            }
        }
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
            components = new Container();
        }
    }

    public class ScanExButtonFilter : ScanExButton
    {
        private IContainer components;
        public ScanExButtonFilter(EventHandler Clicked)
            : base(Clicked)
        {
            InitializeComponent();
            Image = SdBitmap.GetBitMap("Alvovio.Diag.Ui.Net2.Images." + "Filter_32.png");
            if (Image != null)
            {
                Image = Image.GetThumbnailImage(16, 16, null, IntPtr.Zero);
            }
            Text = "Filter_LT";
        }
        public override bool IsAlwaysEnabled
        {
            get
            {
                // Filter stays enabled even when no item is ticked, so the list can be refiltered
                // from an empty selection.
                return true;
            }
        }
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
            components = new Container();
        }
    }

    public class ScanExButtonInsight : ScanExButton
    {
        private IContainer components;
        public ScanExButtonInsight(EventHandler Clicked)
            : base(Clicked)
        {
            InitializeComponent();
            Image = SdBitmap.GetBitMap("Alvovio.Diag.Ui.Net2.Images." + "Cloud.png");
            if (Image != null)
            {
                Image = Image.GetThumbnailImage(16, 16, null, IntPtr.Zero);
            }
            Text = "Insight_LT";
        }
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
            components = new Container();
        }
    }
    public class PingCopy : PingEx
    {
        public enum CopyType
        {
            Lpa,

            Spe,
        }
        /// <summary>
        /// Constructing a PingCopy sends it. Module is set to Copy, and By (the enum name) and
        /// count (as text) are added before Send. For example, CopyType.Spe with 4 gives By=Spe and
        /// count=4.
        /// </summary>
        public PingCopy(CopyType copyType, int count)
        {
            Module = "Copy";
            ParameterList.Add(new Parameter("By", copyType.ToString()));
            ParameterList.Add(new Parameter("count", count.ToString()));
            Send();
        }
    }

    [Localize]
    public class SMRUiScanExVM : UserControlViewModel<SMRUiScanEx>
    {
        [Localize]
        public List<ScanExButton> ButtonList { get; set; }
        public SmrItemFilters SmrItemFilters { get; set; }

        [Localize]
        public List<LpSmrItem> SmrItemList
        {
            get
            {
                return _SmrItemList;
            }
        }
        private List<LpSmrItem> _SmrItemList;
        /// <summary>
        /// Set once in the constructor from whether Sdb.FileNameOriginal is null or empty; only
        /// then is the Copy button created.
        /// </summary>
        bool _IsVisibleCopyButton;
        public SMRUiScanExVM()
        {
            // Order matters: the filters must exist before the list is built from them, and
            // ButtonList must be filled before SmrItemCheck walks it.
            SmrItemFilters = new SmrItemFilters();
            SmrItemFilters.SetMinMax();
            _IsVisibleCopyButton = String.IsNullOrEmpty(App.Current.Sdb.FileNameOriginal);
            AddButtons();
            DisplaySmrItemList(true);
            SmrItemCheck();
        }
        void AddButtons()
        {
            if (ButtonList == null)
            {
                ButtonList = new List<ScanExButton>();
                ButtonList.Add(new ScanExButtonFilter(FilterClicked));
                ButtonList.Add(new ScanExButtonInsight(InsightClicked));
                if (_IsVisibleCopyButton)
                {
                    ButtonList.Add(new ScanExButtonCopy(new EventHandler(ButtonCopy)));
                }
            }
        }
        private List<LpSmrItem> CreateDisplayList(bool isLoadedEvent)
        {
            // With isLoadedEvent true, an existing list is reused as is. The constructor's call
            // still builds it, because _SmrItemList starts out null.
            if (isLoadedEvent && _SmrItemList != null)
            {
                return _SmrItemList;
            }

            _SmrItemList = new List<LpSmrItem>();

            // Counts are reset and then added for every file the database lists, shown or hidden.
            // Only files that pass IsSmrProgramDisplayed become items.
            SmrItemFilters.ResetFilterCounts();

            using (Db db = App.Current.Sdb.OpenDb())
            {
                foreach (SmrLpFile smrLpFile in SmrLpFile.LookupListSorted(db))
                {
                    SmrItemFilters.AddFilterCounts(smrLpFile.FileType, smrLpFile.Status);

                    if (SmrItemFilters.IsSmrProgramDisplayed(smrLpFile.FileType, smrLpFile.Status))
                    {
                        LpSmrItem smrItem = new LpSmrItem(smrLpFile);
                        _SmrItemList.Add(smrItem);
                        // Each new item is watched, so a change to its IsSelected property reaches
                        // SmrItemCheck.
                        smrItem.PropertyChanged += item_PropertyChanged;
                    }
                }
            }
            (Control as SMRUiScanEx).RefreshGrid();
            return _SmrItemList;
        }

        void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelected")
            {
                SmrItemCheck();
            }
        }
        private void DisplaySmrItemList(bool isLoadedEvent)
        {
            CreateDisplayList(isLoadedEvent);
        }
        /// <summary>
        /// While this is true, SmrItemCheck returns at once, so a bulk change does not recompute
        /// button states once per item.
        /// </summary>
        private bool suppress_itemcheck = false;
        public void SmrItemCheck_Clicked(int index, bool NewValue)
        {
            // An index of -1 ticks or unticks every item. The per-item notices are muted, and
            // button states are computed once at the end.
            if (index == -1)
            {
                suppress_itemcheck = true;
                foreach (var item in SmrItemList)
                {
                    item.IsSelected = NewValue;
                }
                suppress_itemcheck = false;
                SmrItemCheck();
                return;
            }

            // A single item is only set here. Button states follow through item_PropertyChanged if
            // the item raises PropertyChanged for IsSelected.
            SmrItem item2 = SmrItemList[index];
            item2.IsSelected = NewValue;
        }
        internal void SmrItemCheck()
        {
            if (suppress_itemcheck)
                return;

            // Every button gets the same flag, except those whose IsAlwaysEnabled keeps them on.
            // For example, with no item ticked only Filter stays enabled.
            bool IsAnyItemChecked = AreAnyItemsChecked;
            foreach (ScanExButton button in ButtonList)
            {

                button.SetEnabled(IsAnyItemChecked);
            }
        }

        public bool AreAnyItemsChecked
        {
            get
            {
                // Stops at the first ticked item; a null list, an empty list or nothing ticked
                // gives false. With three items and only the second ticked, two are checked before
                // returning true.
                if (SmrItemList != null)
                {
                    foreach (SmrItem item in SmrItemList)
                    {
                        if (item.IsSelected)
                        {
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }

        public void InsightClicked(object sender, EventArgs e)
        {
            new InsightScanVM(SmrItemList).ShowDialog();
        }

        public void FilterClicked(object sender, EventArgs e)
        {
            // The list is rebuilt only when the dialog returns OK. Passing false forces a fresh
            // read instead of reusing the current list.
            if (new SMRUiFilterViewModel(SmrItemFilters, isScoreVisible: true).ShowDialog() == DialogResult.OK)
            {
                DisplaySmrItemList(false);
                SmrItemCheck();
                (Control as SMRUiScanEx).RefreshGrid();
            }
        }
        
        public void ButtonCopy(object sender, EventArgs e)
        {
            LtString SelectFolderCopyToStr = null;
            using (DbLang lang = App.Current.OpenDbLang(App.TranslationContext.DataOutput))
            {
                SelectFolderCopyToStr = new LtString("SelectFolderCopiedTo_LT", App.Current.Iso, lang);
            }
            string folder = SdFolderBrowserDialog.ShowDialog(SelectFolderCopyToStr.Text);
            // A null or empty folder ends here. The copy also needs CreateDirPath to return true.
            if (!String.IsNullOrEmpty(folder))
            {
                if (Alvovio.Diag.Framework.Win.SdPath.CreateDirPath(folder))
                {
                    // Hands over the whole SmrItemList, viewed as SmrItem through
                    // EnumerableConverter; CopyItems decides what is copied.
                    new CopyFiles().CopyItems(folder, new EnumerableConverter<LpSmrItem, SmrItem>(SmrItemList));
                }
            }
        }
        
        public void DisplaySmrItemInfo(int index)
        {
            SmrItem item = SmrItemList[index];
            new SMRUiScanInfoViewModel(item, isSPE: false).ShowDialog();
        }

        /// <summary>
        /// Only redraws the grid; the list itself is not reordered here.
        /// </summary>
        public void SortList(string Header)
        {
            (Control as SMRUiScanEx).RefreshGrid();
        }
        /// <summary>
        /// Replaces the shown list with the Attention files, highest Score_LTH first, ticks them
        /// all and then goes straight into the copy flow. SmrItemFilters and their counts are left
        /// untouched.
        /// </summary>
        public void DisplayFilesToSubmit()
        {
            _SmrItemList.Clear();
            using (Db db = App.Current.Sdb.OpenDb())
            {
                Sql sql = new Sql(db, SmrLpFileTbl.ToString());
                sql.AddOrderBy(SmrLpFileTbl.Score_LTH, Sql.OrderBy.Descending);
                sql.Where.And<int>(SmrLpFileTbl.StatusI, SqlWhere.Operator.Equal, (int)SmrLpFileTbl.StatusType.Attention);

                // A failure while reading the rows is caught, leaving the list with whatever items
                // were added before it.
                try
                {
                    foreach (SmrLpFile smrLpFile in SmrLpFile.LookupList(sql))
                    {
                        LpSmrItem smrItem = new LpSmrItem(smrLpFile, isSelected: true);
                        smrItem.IsSelected = true;
                        _SmrItemList.Add(smrItem);
                        smrItem.PropertyChanged += item_PropertyChanged;
                    }
                }
                catch
                {
                }
            }

            // Items are already created selected. This pass sets them again with notices muted,
            // before one SmrItemCheck enables the buttons.
            suppress_itemcheck = true;
            foreach (var item in SmrItemList)
            {
                item.IsSelected = true;
            }
            suppress_itemcheck = false;

            (Control as SMRUiScanEx).RefreshGrid();
            SmrItemCheck();
            // With null sender and args, ButtonCopy asks for a folder and copies right away.
            ButtonCopy(null, null);
        }
    }
}
