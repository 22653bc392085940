/*
 * Code-behind for a WPF scan-results list. Setting CreatedBy picks the view model, and
 * CreateGridViewHeaders builds the GridView columns in code for one of four layouts. Each column
 * is recorded in the view model's MapHeaderProperties. A header click looks that list up to turn
 * the header text into a sort property on the list's default collection view. Clicks on
 * checkboxes, rows, risk links and toolbar buttons go to one of three places: the view model, the
 * ScanExButton held in a button's Tag, or an SMRUiScanInfoViewModel dialog for the SmrItem held in
 * the sender's Tag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System;
using System.Windows.Data;
using System.Windows.Shapes;
using System.ComponentModel;


namespace Alvovio.Diag.Ui.Net3
{
    public partial class SMRUiScanEx : UserControl
    {
        // Properties
        public enum CreatedByType { ViewModel, LoadPointReport, SpeReport }
        /// <summary>
        /// The change callback assigns the DataContext, so the view model created here only exists
        /// after CreatedBy has been set.
        /// </summary>
        public static readonly DependencyProperty CreatedByProperty =
             DependencyProperty.Register("CreatedBy", typeof(CreatedByType), typeof(SMRUiScanEx),
                                new UIPropertyMetadata(new PropertyChangedCallback(SourceChangedCallback)));

        /// <summary>
        /// Null whenever DataContext is not an SMRUiScanExVM; the handlers that call through it
        /// assume the cast succeeded.
        /// </summary>
        internal SMRUiScanExVM ViewModel { get { return DataContext as SMRUiScanExVM; } }

        // Methods
        public CreatedByType CreatedBy
        {
            get { return (CreatedByType)GetValue(CreatedByProperty); }
            set { SetValue(CreatedByProperty, value); }
        }

        /// <summary>
        /// Runs on every change of CreatedBy. Only LoadPointReport creates a view model here, the
        /// Lpa variant, which is handed this view. ViewModel and SpeReport leave DataContext as it
        /// is. Assigning DataContext replaces any earlier view model.
        /// </summary>
        private static void SourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SMRUiScanEx view = d as SMRUiScanEx;
            view.CreatedBy = (CreatedByType)e.NewValue;

            switch (view.CreatedBy)
            {
                case CreatedByType.LoadPointReport:
                    view.DataContext = new SMRUiScanExVMLpa(view);
                    break;
            }
        }

        public SMRUiScanEx()
        {
            InitializeComponent();
        }

        // Button handlers  -----------------------
        private void Button_Close(object sender, RoutedEventArgs e)
        {
        }

        //  List view doubled clicked handler  -----------------------
        private void DockPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // ClickCount reaches 2 on a double click, so single clicks do nothing. The DockPanel's
            // Tag carries the row's SmrItem.
            if (e.ClickCount >= 2)
            {
                DisplayItem(((DockPanel)sender).Tag as SmrItem);
            }
        }

        private void FilterClick(object sender, MouseButtonEventArgs e)
        {
            ViewModel.FilterClick(sender, e);
        }

        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // This is a Def.
            (DataContext as SMRUiScanViewModel).DefinitionClick();
        }

        /// <summary>
        /// The Tag carries the SmrItem of the row this text block belongs to.
        /// </summary>
        private void TextBlock_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            DisplayItem((sender as TextBlock).Tag as SmrItem);
        }

        /// <summary>
        /// Opens the info dialog modally; IsSpe tells it whether the item comes from an Spe report
        /// or a load point report.
        /// </summary>
        private void DisplayItem(SmrItem item)
        {
            new SMRUiScanInfoViewModel(item, IsSpe()).ShowDialog();
        }

        /// <summary>
        /// Only LoadPointReport counts as not Spe; ViewModel and SpeReport both return true.
        /// </summary>
        bool IsSpe()
        {
            if (CreatedBy == CreatedByType.LoadPointReport)
            {
                return false;
            }
            return true;
        }


        // Checkbox handlers
        private void ItemCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Recomputes which toolbar buttons are enabled from the items' IsSelected flags.
            ViewModel.SmrItemCheck();
        }

        private void CheckBox_ForSmr(object sender, RoutedEventArgs e)
        {
            ViewModel.SmrItemCheck();
        }

        // Remove button handlers
        private void Button_Remove(object sender, RoutedEventArgs e)
        {
            (DataContext as SMRUiScanViewModel).ButtonRemove();
        }

        /// <summary>
        /// Tests the Visibility property, not IsVisible, and only for load point reports, then has
        /// the view model refresh its display.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (CreatedBy == CreatedByType.LoadPointReport && this.Visibility == Visibility.Visible)
            {
                (DataContext as SMRUiScanViewModelBase).Display();
            }
        }

        /// <summary>
        /// Remembers the last sorted header and direction. A repeat click on the same header can
        /// then flip the direction, and the arrow can be taken off the previous header.
        /// </summary>
        GridViewColumnHeader _lastHeaderClicked = null;
        ListSortDirection _lastDirection = ListSortDirection.Ascending;

        /// <summary>
        /// Example: a first click on Score sorts ascending and shows the up arrow. A second click
        /// on Score sorts descending with the down arrow. Clicking Type next sorts Type ascending
        /// and clears Score's arrow. Padding headers, the filler to the right of the last column,
        /// and clicks whose source is not a header are ignored.
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            var headerClicked = e.OriginalSource as GridViewColumnHeader;
            if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding)
            {
                ListSortDirection direction;
                if (headerClicked != _lastHeaderClicked)
                {
                    direction = ListSortDirection.Ascending;
                }
                else
                {
                    if (_lastDirection == ListSortDirection.Ascending)
                    {
                        direction = ListSortDirection.Descending;
                    }
                    else
                    {
                        direction = ListSortDirection.Ascending;
                    }
                }

                // Header is a string only for text and risk columns. The check column's header is
                // a CheckBox, so this yields null, Sort finds no mapping and leaves the order
                // unchanged, while the arrow bookkeeping below still runs.
                var columnHeader = headerClicked.Column.Header as string;
                Sort(columnHeader, direction);

                // Set the new arrow being displayed.
                if (direction == ListSortDirection.Ascending)
                {
                    headerClicked.Column.HeaderTemplate =
                      Resources["HeaderTemplateArrowUp"] as DataTemplate;
                }
                else
                {
                    headerClicked.Column.HeaderTemplate =
                      Resources["HeaderTemplateArrowDown"] as DataTemplate;
                }

                // Remove arrow from previously sorted header

                if (_lastHeaderClicked != null && _lastHeaderClicked != headerClicked)
                {
                    _lastHeaderClicked.Column.HeaderTemplate = null;
                }


                _lastHeaderClicked = headerClicked;
                _lastDirection = direction;
            }
        }

        /// <summary>
        /// Turns the header text into the bound property through MapHeaderProperties, e.g. Status
        /// sorts by StatusStr and Risk by Name. Any earlier sort is cleared first, so only one
        /// column sorts at a time; without the clear, each click would add another key behind the
        /// earlier ones. An unknown header returns before the view is touched.
        /// </summary>
        private void Sort(string clickedHeaderName, ListSortDirection direction)
        {
            var dataView = CollectionViewSource.GetDefaultView(ListView.ItemsSource);

            MapHeaderProperty map = ViewModel.MapHeaderProperties.Find(p => p.Header.Equals(clickedHeaderName));
            if (map == null)
            {
                return;
            }
            // Clear the current sort descriptions
            dataView.SortDescriptions.Clear();

            SortDescription sd = new SortDescription(map.PropertyName, direction);
            dataView.SortDescriptions.Add(sd);

            // Refresh the view
            dataView.Refresh();
        }


        #region ListView

        /// <summary>
        /// The four column layouts: load point or Spe report, each with or without a checkbox
        /// column for selecting items.
        /// </summary>
        internal enum HeaderType { LpaCopy, LpaNoCopy, SpeCopy, SpeNoCopy }

        /// <summary>
        /// Clears any selection at once, so rows never show as selected. The reset raises
        /// SelectionChanged again, but with SelectedIndex already -1 it stops there.
        /// </summary>
        private void LpaSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ListView.SelectedIndex != -1)
            {
                ListView.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Attached to each risk link's PreviewMouseLeftButtonUp; the link's Tag is bound to the
        /// row's SmrItem.
        /// </summary>
        private void LpaFileClickedOn(object sender, MouseButtonEventArgs e)
        {
            new SMRUiScanInfoViewModel((sender as TextBlock).Tag as SmrItem, IsSpe()).ShowDialog();
        }

        /// <summary>
        /// Appends columns in order to GridView.Columns and MapHeaderProperties without clearing
        /// either. Traced: LpaCopy gives Check, Score, Risk, Type, Status, Recommendation, Path,
        /// and SpeNoCopy gives Risk, Type, Status, Recommendation. The first column of each layout
        /// carries the status-coloured border. That is why SpeNoCopy builds its Risk column inside
        /// the switch with the border and skips the plain one below.
        /// </summary>
        internal void CreateGridViewHeaders(HeaderType headerType)
        {
            switch (headerType)
            {
                case HeaderType.LpaCopy:
                    AddCheckColumn();
                    AddTextColumn(60, "Score", "Score");
                    break;
                case HeaderType.LpaNoCopy:
                    AddTextColumnWithBorder(60, "Score", "Score");
                    break;
                case HeaderType.SpeCopy:
                    AddCheckColumn();
                    break;
                case HeaderType.SpeNoCopy:
                    CreateRiskColumn(400, "Risk", "Name", true);
                    break;
            }

            if (headerType != HeaderType.SpeNoCopy)
            {
                CreateRiskColumn(400, "Risk", "Name", false);
            }

            AddTextColumn(100, "Type", "Type");
            AddTextColumn(100, "Status", "StatusStr");
            AddTextColumn(120, "Recommendation", "RecommendStr");
            // Only the load point layouts show the file path column.
            if (headerType == HeaderType.LpaCopy || headerType == HeaderType.LpaNoCopy)
            {
                AddTextColumn(200, "Path", "FilePath");
            }
        }

        /// <summary>
        /// The header checkbox selects or clears all items, and each cell holds a per-item checkbox
        /// inside the status border. Its header is a control, not text, so this column is never
        /// sorted.
        /// </summary>
        private void AddCheckColumn()
        {
            GridViewColumn col = new GridViewColumn();
            col.Width = 30;
            col.Header = CreateHeaderCheckBox();
            DataTemplate template = new DataTemplate();
            FrameworkElementFactory border = CreateStatusBorder();
            border.AppendChild(CreateItemCheckBox());
            template.VisualTree = border;
            col.CellTemplate = template;
            AddColumn(col, "Check", "NoBinding");
        }

        /// <summary>
        /// A plain text column bound to displayBindingName. AddColumn already records a mapping, so
        /// each text column ends up with two identical MapHeaderProperty entries, and Sort's Find
        /// takes the first.
        /// </summary>
        private void AddTextColumn(int width, string headerText, string displayBindingName)
        {
            GridViewColumn col = new GridViewColumn();
            col.Width = width;
            col.Header = headerText;
            col.DisplayMemberBinding = new Binding(displayBindingName);
            AddColumn(col, headerText, displayBindingName);
            ViewModel.MapHeaderProperties.Add(new MapHeaderProperty(headerText, displayBindingName));
        }

        /// <summary>
        /// Factory for a 30-pixel-high cell border whose 4-pixel left edge is coloured by
        /// SMRUiScanEndConverter from the row's Status. The -6 left margin moves it left into the
        /// cell's padding.
        /// </summary>
        private FrameworkElementFactory CreateStatusBorder()
        {
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BorderThicknessProperty, new Thickness(4, 0, 0, 0));
            border.SetValue(FrameworkElement.MarginProperty, new Thickness(-6, 0, 0, 0));
            border.SetValue(FrameworkElement.HeightProperty, 30.0);
            Binding b = new Binding("Status");
            b.Converter = new SMRUiScanEndConverter();
            border.SetBinding(Border.BorderBrushProperty, b);
            return border;
        }

        /// <summary>
        /// IsChecked binds to IsSelected, which is two-way by default for a CheckBox, so the item's
        /// flag has already changed when Click reaches ItemCheckBox_Click. The empty Binding puts
        /// the whole row item in Tag.
        /// </summary>
        private FrameworkElementFactory CreateItemCheckBox()
        {
            FrameworkElementFactory checkBox = new FrameworkElementFactory(typeof(CheckBox));
            checkBox.SetValue(FrameworkElement.MarginProperty, new Thickness(5, 0, 0, 0));
            checkBox.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            checkBox.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(ItemCheckBox_Click));
            checkBox.SetBinding(FrameworkElement.TagProperty, new Binding());
            checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsSelected"));
            return checkBox;
        }

        /// <summary>
        /// Created as a real control rather than a factory, because it appears only once, in the
        /// column header.
        /// </summary>
        private CheckBox CreateHeaderCheckBox()
        {
            CheckBox box = new CheckBox();
            box.Click += new RoutedEventHandler(HeaderCheckBox_Click);
            return box;
        }

        /// <summary>
        /// Like AddTextColumn, but the text sits inside the status border, and the mapping is
        /// recorded once, through AddColumn only.
        /// </summary>
        private void AddTextColumnWithBorder(int width, string headerText, string textBindingName)
        {
            GridViewColumn col = new GridViewColumn();
            col.Width = width;
            col.Header = headerText;
            DataTemplate template = new DataTemplate();
            FrameworkElementFactory border = CreateStatusBorder();
            border.AppendChild(CreateTextBlock(textBindingName));
            template.VisualTree = border;
            col.CellTemplate = template;
            AddColumn(col, headerText, textBindingName);
        }

        private FrameworkElementFactory CreateTextBlock(string textBindingName)
        {
            FrameworkElementFactory textBlock = new FrameworkElementFactory(typeof(TextBlock));
            textBlock.SetValue(TextBlock.TextProperty, new Binding(textBindingName));
            return textBlock;
        }

        /// <summary>
        /// isStatusBorder wraps the link in the status border when Risk is the first column of the
        /// layout.
        /// </summary>
        private void CreateRiskColumn(int width, string headerText, string textBindingName, bool isStatusBorder)
        {
            GridViewColumn col = new GridViewColumn();
            col.Width = width;
            col.Header = headerText;

            FrameworkElementFactory text = CreateRiskTextBlock(textBindingName);
            FrameworkElementFactory el = null;
            if (isStatusBorder)
            {
                el = CreateStatusBorder();
                el.AppendChild(text);
            }
            else
            {
                el = text;
            }
            DataTemplate template = new DataTemplate();
            template.VisualTree = el;
            col.CellTemplate = template;
            AddColumn(col, headerText, textBindingName);
        }

        /// <summary>
        /// Every column passes through here, so MapHeaderProperties follows the column order.
        /// </summary>
        private void AddColumn(GridViewColumn col, string headerText, string textBindingName)
        {
            GridView.Columns.Add(col);
            ViewModel.MapHeaderProperties.Add(new MapHeaderProperty(headerText, textBindingName));
        }

        /// <summary>
        /// Builds the Risk cell as a blue, underlined link. It shows the bound text and carries the
        /// row item in Tag for LpaFileClickedOn. A style trigger shows a hand cursor while the
        /// mouse is over it.
        /// </summary>
        private FrameworkElementFactory CreateRiskTextBlock(string textBindingName)
        {
            FrameworkElementFactory textBlock = new FrameworkElementFactory(typeof(TextBlock));
            textBlock.SetValue(TextBlock.ForegroundProperty, Brushes.Blue);
            textBlock.SetValue(TextBlock.TextDecorationsProperty,
                           new TextDecorationCollection { TextDecorations.Underline });
            textBlock.SetValue(FrameworkElement.ToolTipProperty, "Click for more information.");
            textBlock.AddHandler(TextBlock.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(LpaFileClickedOn));
            textBlock.SetBinding(TextBlock.TextProperty, new Binding(textBindingName));
            textBlock.SetBinding(FrameworkElement.TagProperty, new Binding());


            Style style = new Style(typeof(TextBlock));
            textBlock.SetValue(FrameworkElement.StyleProperty, style);

            Trigger trigger = new Trigger();
            trigger.Value = true;
            trigger.Property = UIElement.IsMouseOverProperty;
            style.Triggers.Add(trigger);
            trigger.Setters.Add(new Setter(FrameworkElement.CursorProperty, Cursors.Hand));

            return textBlock;
        }

        /// <summary>
        /// A two-state CheckBox only yields true or false here, so reading .Value directly picks
        /// select-all or clear-all.
        /// </summary>
        private void HeaderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AllRiskCheckClicked((sender as CheckBox).IsChecked.Value);
        }

        #endregion // ListView


        // Buttons
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ((sender as Button).Tag as ScanExButton).OnClicked(sender, e);
        }

    }

}
