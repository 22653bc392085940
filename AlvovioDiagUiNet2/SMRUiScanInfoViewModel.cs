/*
 * Supplies the data and builds the controls for a form that shows scan details of one SmrItem. The
 * constructor stores the item and has it fill its info list. CreateInfoTable then stacks up to
 * three inner tables in the rows of a caller's TableLayoutPanel: a field/value table, a score
 * table when scores exist, and a side-effect table when side effects exist. One language database
 * is opened for the whole build, and the column headers are translated through the form, which
 * must be a SmrUiScanInfo. Locate opens the item's file path in the shell.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;
using Alvovio.Diag.Framework.WinApi;
using Alvovio.Diag.Tables;
using static Alvovio.Diag.Framework.Language;
using Alvovio.Help;

namespace Alvovio.Diag.Ui.Net2
{
    [Localize]
    public class SMRUiScanInfoViewModel : FormViewModel<SmrUiScanInfo>
    {
        public string FileName { get { return _SmrItem.Name; } }

        public bool CanLocate { get { return _SmrItem.CanLocate; } }

        public bool IsSPE { get; set; }

        /// <summary>
        /// The displayed item, set once in the constructor and read by every member.
        /// </summary>
        SmrItem _SmrItem;

        public SMRUiScanInfoViewModel(SmrItem smrItem, bool isSPE)
        {
            this.IsSPE = isSPE;
            this._SmrItem = smrItem;

            // Runs once at construction, before any CreateInfoTable call reads the item's lists.
            smrItem.FillInfoList();
        }

        internal void Locate()
        {
            // Any exception from ShowInExplorer is caught and ignored, so a failed attempt shows
            // nothing to the user.
            try
            {
                Framework.WinApi.FileSystem.ShowInExplorer(_SmrItem.FilePath, SystemView.Native);
            }
            catch (Exception)
            {

            }
        }

        public void CreateInfoTable(TableLayoutPanel table)
        {
            // Next free row of the outer table; each inner table added takes it, so with no scores
            // the side-effect table lands in row 1.
            int row = 0;
            table.AutoScroll = true;

            string iso = App.Current.Iso;
            // The same DbLang is handed to every builder and disposed when the block ends, after
            // all label texts have been set.
            using (DbLang dbLang = App.Current.OpenDbLang(App.TranslationContext.Default))
            {
                TableLayoutPanel infoTable = CreateInnerTable(2);
				AddFileInfoTable(infoTable, dbLang, iso);

                table.RowStyles.Add(new RowStyle() { SizeType = SizeType.AutoSize });                
                table.Controls.Add(infoTable, 0, row++);

                // The score table is only built when the item has at least one score entry.
                if(_SmrItem.FileScoreList.Count > 0)
                {
                    TableLayoutPanel repTable = CreateInnerTable(4);
                    AddRepInfoTable(repTable, dbLang, iso);

                    table.RowStyles.Add(new RowStyle() { SizeType = SizeType.AutoSize });
                    table.Controls.Add(repTable, 0, row++);
                }

                // Copying into a new list means the sort in AddSideEffectTable reorders only the
                // copy, whereas the score list is sorted in place on the item.
                List<SmrSideEffect> sideEffects = new List<SmrSideEffect>(_SmrItem.SideEffects);
                if(sideEffects != null && sideEffects.Count > 0)
                {
                    TableLayoutPanel sideEffectTable = CreateInnerTable(2);
                    AddSideEffectTable(sideEffectTable, dbLang, iso, sideEffects);

                    table.RowStyles.Add(new RowStyle() { SizeType = SizeType.AutoSize });
                    table.Controls.Add(sideEffectTable, 0, row++);
                }
            }
        }

        /// <summary>
        /// Only two column styles are given, a fixed 120-pixel first column and a 100 percent
        /// second one; AddRows lets the table grow past its single initial row as controls are
        /// placed at higher row indexes.
        /// </summary>
        private TableLayoutPanel CreateInnerTable(int columncount)
        {
            return new TableLayoutPanel()
            {
                Font = new System.Drawing.Font("Verdana", 8.0F),
                ColumnCount = columncount,
                RowCount = 1,
                GrowStyle = TableLayoutPanelGrowStyle.AddRows,
                Dock = DockStyle.Fill,
                ColumnStyles =
                {
                    new ColumnStyle(SizeType.Absolute, 120F),
                    new ColumnStyle(SizeType.Percent, 100F)
                },
                Padding = new Padding(0),
                AutoSize = true,
            };
        }

        private void AddFileInfoTable(TableLayoutPanel table, DbLang dbLang, string iso)
        {
            int row = 0;
            // One row per info entry in list order, starting at row 0 because this table has no
            // header.
            foreach (var info in _SmrItem.FileInfoList)
            {
                AddInfo(table, info.Field, info.Value, dbLang, iso, row++);
            }
        }

        /// <summary>
        /// Places a bold translated field name in column 0 and its translated value in column 1 of
        /// the given row.
        /// </summary>
        private void AddInfo(TableLayoutPanel table, LtString field, LtString value, DbLang dbLang, string iso, int row)
        {

            Label fieldLabel = new Label()
            {
                Font = new System.Drawing.Font("Verdana", 8.0F, System.Drawing.FontStyle.Bold),
                Dock = DockStyle.Fill,
                AutoSize = true,
                Text = field.SetTranslation(iso, dbLang),
            };
            Label infoLabel = new Label()
            {
                Font = new System.Drawing.Font("Verdana", 8.0F),
                Dock = DockStyle.Fill,
                AutoSize = true,
                Text = value.SetTranslation(iso, dbLang),
            };

            table.Controls.Add(fieldLabel, 0, row);
            table.Controls.Add(infoLabel, 1, row);
        }

        private void AddRepInfoTable(TableLayoutPanel table, DbLang dbLang, string iso)
        {
            AddRepHeaders(table, dbLang, iso);
            // Sorts the item's own list ascending by score, e.g. 5, 1, 3 becomes 1, 3, 5; rows
            // start at 1 because row 0 holds the headers.
            _SmrItem.FileScoreList.Sort((SmrItemScoreInfo s1, SmrItemScoreInfo s2) => { return s1.Score.CompareTo(s2.Score); });
            int row = 1;
            foreach (var info in _SmrItem.FileScoreList)
            {
                AddRepValue(table, info, dbLang, iso, row++);
            }
        }

        private void AddRepHeaders(TableLayoutPanel table, DbLang dbLang, string iso)
        {
            int col = 0;
            var font = new System.Drawing.Font("Verdana", 9.0F, System.Drawing.FontStyle.Bold);
            // If Control is not a SmrUiScanInfo, vm is null and the first GetTranslation call
            // throws NullReferenceException.
            SmrUiScanInfo vm = Control as SmrUiScanInfo;

            table.Controls.Add(new Label() { Font = font, Dock = DockStyle.Fill, AutoSize = true, Text = vm.GetTranslation("Score_LT") }, col++, 0);
            table.Controls.Add(new Label() { Font = font, Dock = DockStyle.Fill, AutoSize = true, Text = vm.GetTranslation("Test_LT") }, col++, 0);
            table.Controls.Add(new Label() { Font = font, Dock = DockStyle.Fill, AutoSize = true, Text = vm.GetTranslation("Result_LT") }, col++, 0);
            table.Controls.Add(new Label() { Font = font, Dock = DockStyle.Fill, AutoSize = true, Text = vm.GetTranslation("Information_LT") }, col++, 0);
        }

        private void AddRepValue(TableLayoutPanel table, SmrItemScoreInfo scoreInfo, DbLang dbLang, string iso, int row)
        {
            int col = 0;
            // One font instance is shared by the four labels of the row.
            var font = new System.Drawing.Font("Verdana", 8.0F);
            table.Controls.Add(new Label() { Font = font, Dock = DockStyle.Fill, AutoSize = true, Text = scoreInfo.Score.ToString() }, col++, row);
            table.Controls.Add(new Label() { Font = font, Dock = DockStyle.Fill, AutoSize = true, Text = scoreInfo.Test }, col++, row);
            // Result and Info are translated through dbLang while Score and Test are shown as they
            // are.
            table.Controls.Add(new Label() { Font = font, Dock = DockStyle.Fill, AutoSize = true, Text = scoreInfo.Result.Translate(dbLang) }, col++, row);
            table.Controls.Add(new Label() { Font = font, Dock = DockStyle.Fill, AutoSize = true, Text = scoreInfo.Info.Translate(dbLang) }, col++, row);
        }

        private void AddSideEffectTable(TableLayoutPanel table, DbLang dbLang, string iso, List<SmrSideEffect> sideEffects)
        {
            AddSideEffectHeaders(table, dbLang, iso);
            // Orders the copied side effects by Target through string CompareTo before their rows
            // are added.
            sideEffects.Sort((SmrSideEffect se1, SmrSideEffect se2) => { return se1.Target.CompareTo(se2.Target); });
            int row = 1;
            foreach (var effect in sideEffects)
            {
                AddSideEffectValue(table,effect, dbLang, iso, row++);
            }
        }

        private void AddSideEffectHeaders(TableLayoutPanel table, DbLang dbLang, string iso)
        {
            // Gives this table's header row a fixed 15-pixel height; the score table's header row
            // gets no such style.
            table.RowStyles.Add(new RowStyle(SizeType.Absolute, 15F));
            var font = new System.Drawing.Font("Verdana", 9.0F, System.Drawing.FontStyle.Bold);

            SmrUiScanInfo vm = Control as SmrUiScanInfo;
            int col = 0;
            table.Controls.Add(new Label() { Font = font, Dock = DockStyle.Fill, AutoSize = true, Text = vm.GetTranslation("SideEffectItem_LT") }, col++, 0);
            table.Controls.Add(new Label() { Font = font, Dock = DockStyle.Fill, AutoSize = true, Text = vm.GetTranslation("Location_LT") }, col++, 0);
        }

        private void AddSideEffectValue(TableLayoutPanel table, SmrSideEffect effect, DbLang dbLang, string iso, int row)
        {
            var font = new System.Drawing.Font("Verdana", 8.0F);
            int col = 0;
            // Type goes in column 0 under the item header and Target in column 1 under the
            // location header.
            table.Controls.Add(new Label() { Font = font, Dock = DockStyle.Fill, AutoSize = true, Text = effect.Type}, col++, row);
            table.Controls.Add(new Label() { Font = font, Dock = DockStyle.Fill, AutoSize = true, Text = effect.Target }, col++, row);
        }
    }
}
