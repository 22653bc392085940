using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using Alvovio.Diag.Framework.Block;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Common data for displayed elements.
    /// </summary>
    public class ElementHeader
    {
        /// <summary>
        /// ebables a table to be created
        /// </summary>
        public bool IsHeaderDisplayed
        {
            get
            {
                // True once there is at least one title; an empty list means no header row.
                if (Headers.Count != 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Collection of header titles
        /// </summary>
        public List<string> Headers { get; set; }

        public ElementHeader()
        {
            Headers = new List<string>();
        }

        /// <summary>
        /// Adds the headers to the given TableRowGroupCollection
        /// </summary>
        /// <param name="tableRowGroupCollection"></param>
        public void AddHeader(TableRowGroupCollection tableRowGroupCollection)
        {
            var row = new System.Windows.Documents.TableRow();
            row.FontWeight = FontWeights.Bold;
            foreach (var header in Headers)
            {
                row.Cells.Add(
                    new TableCell(
                        new System.Windows.Documents.Paragraph(
                            new System.Windows.Documents.Run(header))));
            }
            // Adds the header row to the first row group, which must exist already or indexing
            // throws.
            tableRowGroupCollection[0].Rows.Add(row);
        }
    }

    /// <summary>
    /// Settings that map a status value to a brush and put it on the background or foreground of an
    /// element.
    /// </summary>
    public class ElementStatus
    {
        public enum ColorType
        {
            Background,
            Foreground
        }

        public bool UseStatus { get; set; }

        public Tables.SdRptTbl.StatusType Status { get; set; }

        public ColorType TextColor { get; set; }

        /// <summary>
        /// if true then the status string is added to
        /// the beginning of the text.  Note the string is not localized.
        /// </summary>
        public bool AddStatusToText { get; set; }

        /// <summary>
        /// Color to draw background or foreground of ok objects
        /// </summary>
        public Brush BrushOk { get; set; }

        /// <summary>
        /// Color to draw background or foreground of warning objects
        /// </summary>
        public Brush BrushWarning { get; set; }

        /// <summary>
        /// Color to draw background or foreground of error objects
        /// </summary>
        public Brush BrushError { get; set; }

        /// <summary>
        /// Color to draw background or foreground of objects without data
        /// </summary>
        public Brush BrushNoData { get; set; }

        public ElementStatus()
        {
            BrushOk = new SolidColorBrush(Colors.Green);
            BrushWarning = new SolidColorBrush(Colors.Yellow);
            BrushError = new SolidColorBrush(Colors.Red);
            BrushNoData = new SolidColorBrush(Colors.Blue);
            // No status prefix by default, so text is shown unchanged unless this is turned on.
            AddStatusToText = false;
        }

        internal void SetColor( TextElement textElement )
        {
            Brush brush = ColorBrush();

            if (TextColor == ColorType.Background)
            {
                textElement.Background = brush;
            }
            else
            {
                textElement.Foreground = brush;
            }
        }

        /// <summary>
        /// Sets the color to the ElementStatus.
        /// Also if options ElementStatus.AddStatusToText is true then it adds the status
        /// string at the begiming of the text.  Ex. [Ok]
        /// </summary>
        /// <param name="run">Run</param>
        internal void SetColor( System.Windows.Documents.Run run )
        {
            // Colours the run first, then adds the prefix, e.g. "Service" with Warning becomes
            // "[Warning]  Service".
            SetColor(run as TextElement);
            // Set the text to include a string to identify the Status.
            if (AddStatusToText)
            {
                run.Text = string.Format("[{0}]  {1}", Status.ToString(), run.Text);
            }
        }

        internal void SetColor(TextBlock textBlock)
        { 
           Brush brush = ColorBrush();

           if( TextColor == ColorType.Background )
           {
               textBlock.Background = brush;
           }
           else
           {
               textBlock.Foreground = brush;
           }

           // Set the text to include a string to identify the Status.
           if (AddStatusToText)
           {
               textBlock.Text = string.Format("[{0}]  {1}", Status.ToString(), textBlock.Text);
           }

        }

        /// <summary>
        /// Rows only get the colour; no prefix is added to rows.
        /// </summary>
        internal void SetColor( System.Windows.Documents.TableRow row )
        {
            Brush brush = ColorBrush();
            if( TextColor == ColorType.Background )
            {
                row.Background = brush;
            }
            else
            {
                row.Foreground = brush;
            }
        }

        Brush ColorBrush()
        {
            Brush colorBrush = null;
            switch (Status)
            {
                case Tables.SdRptTbl.StatusType.NoData:
                    colorBrush = BrushNoData;
                    break;
                case Tables.SdRptTbl.StatusType.Ok:
                    colorBrush = BrushOk;
                    break;
                case Tables.SdRptTbl.StatusType.Warning:
                    colorBrush = BrushWarning;
                    break;
                case Tables.SdRptTbl.StatusType.Error:
                    colorBrush = BrushError;
                    break;
                default:
                    // A status with no matching case is drawn in black, with a new brush each
                    // time.
                    colorBrush = new SolidColorBrush(Colors.Black);
                    break;
            }
            return colorBrush;
        }
    }

    public abstract class FInline : Inline
    {
        public abstract string GetText(Db db);
    }

    /// <summary>
    /// Paragraph element for FlowDoc for the given Registry key.
    /// </summary>
    public class ParagraphRegKey : System.Windows.Documents.Paragraph
    {
        Db _Db;
        
        /// <summary>
        /// The registry key object
        /// </summary>
        public Os.StRegKey RegKey { get; private set; }

        /// <summary>
        /// The registry key: Ex. HKLM\System\CurrentControlSet
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// SystemView for the registry key.  Ex. Files, Base, Scanner
        /// </summary>
        public SystemView View { get; set; }

        /// <summary>
        /// When built from XAML there is no Db, so the key is looked up in the Loaded handler with
        /// its own connection.
        /// </summary>
        public ParagraphRegKey()
        {
            Loaded += new RoutedEventHandler(ParagraphRegKey_LoadedNoDb);
        }

        /// <summary>
        /// Constructs an instance for the given key.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="key">ex HKLM\System\CurrentControlSet</param>
        /// <param name="view">Base, Files, Scanner or SP_Removed</param>
        public ParagraphRegKey( Db db, string key, SystemView view)
        {
            _Db = db;
            Key = key;
            View = view;
            // Looked up at once because the caller reads RegKey right after this constructor
            // returns.
            RegKey = Os.StRegKey.LookupByPath(db, Key, View);
            Loaded += new RoutedEventHandler(ParagraphRegKey_LoadedDb);
        }

        void ParagraphRegKey_LoadedNoDb(object sender, RoutedEventArgs e)
        {
            // Removed on first run so that a reload does not open the database again or add the
            // text twice.
            Loaded -= new RoutedEventHandler(ParagraphRegKey_LoadedNoDb);
            using ( Db db = App.Current.Sdb.OpenDb() )
            {
                RegKey = Os.StRegKey.LookupByPath(db, Key, View);
                AddKeyName(db);
            }
        }

        void ParagraphRegKey_LoadedDb(object sender, RoutedEventArgs e)
        {
            Loaded -= new RoutedEventHandler(ParagraphRegKey_LoadedDb);
            AddKeyName(_Db);
        }

        void AddKeyName(Db db)
        {
            // The key path always comes first, followed by one status line.
            Inlines.Add(Key + Environment.NewLine);

            if (Os.StRegKey.IsPresent(RegKey))
            {
                if (RegKey.Error != Win.WinError.ERROR_SUCCESS)
                {
                    Inlines.Add("Error accessing registry key: " + RegKey.Error.ToString());
                    // Stops after the error line, so the modified time of a failed key is never
                    // shown.
                    return;
                }
                else
                {
                    Inlines.Add("Key last modified: " + RegKey.LastModifiedTime.ToString());
                }
            }
            else
            {
                Inlines.Add("Registry key was not collected");
            }
        }
    }

    /// <summary>
    /// Section listing several keys; values are shown only for keys that were collected without
    /// error.
    /// </summary>
    public class RegKeyList : System.Windows.Documents.Section
    {
        /// <summary>
        /// The registry key: Ex. HKLM\System\CurrentControlSet
        /// </summary>
        public List<string> Keys { get; set; }

        /// <summary>
        /// SystemView for the registry key.  Ex. Files, Base, Scanner
        /// </summary>
        public SystemView View { get; set; }

        public RegKeyList()
        {
            Keys = new List<string>();
            Loaded += new RoutedEventHandler(RegKeyList_Loaded);
        }

        /// <summary>
        ///  Loads the data from the database.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void RegKeyList_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= new RoutedEventHandler(RegKeyList_Loaded);
            // One connection serves all keys. The handler removes itself, so the list is added once.
            using (Db db = App.Current.Sdb.OpenDb())
            {
                foreach (var key in Keys)
                {
                    Os.StRegKey regKey = DisplayRegKey(db, key);
                    // Missing or failed keys still show their heading paragraph but no values
                    // table.
                    if (Os.StRegKey.IsPresent(regKey) && regKey.Error == Win.WinError.ERROR_SUCCESS)
                    {
                        AddRegValues(regKey);
                    }
                }
            }
        }

        /// <summary>
        /// Create the RegistryKey data based on options.
        /// </summary>
        /// <param name="db">@Db</param>
        protected Os.StRegKey DisplayRegKey(Db db, string key)
        {
            // The paragraph is built with this Db, so it does no lookup of its own when loaded.
            var regKey = new ParagraphRegKey(db, key, View);
            Blocks.Add(regKey);
            return regKey.RegKey;
        }

        protected virtual void AddRegValues(Os.StRegKey regKey)
        {
            // Null as the value list passes no value names to the table.
            Blocks.Add(new TableRegValues(regKey, null));
        }
    }

    /// <summary>
    /// Displays a registry key and the applicable values.
    /// RegValues need to be set.
    /// must Set Key = SystemView, RegValues
    /// </summary>
    public class RegKeyListStatus : RegKeyList
    {
        public ElementStatus ElementStatus { get; set; }
        public RegValueStatusScript Script { get; set; }

        /// <summary>
        /// Status colouring is on by default; the brushes and colour target can still be changed
        /// from XAML.
        /// </summary>
        public RegKeyListStatus()
        {
            ElementStatus = new ElementStatus();
            ElementStatus.UseStatus = true;
        }

        protected override void AddRegValues(Os.StRegKey regKey)
        {
            Blocks.Add(new TableRegValuesWithStatus(regKey, null, ElementStatus, Script));
        }
    }

    /// <summary>
    /// Displays a registry key and the applicable values.
    /// must Set Key = SystemView, RegValues
    /// </summary>
    public class RegKey : System.Windows.Documents.Section
    {
        /// <summary>
        /// The registry key: Ex. HKLM\System\CurrentControlSet
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// SystemView for the registry key.  Ex. Files, Base, Scanner
        /// </summary>
        public SystemView View { get; set; }

        public List<string> Values { get; set; }

        public RegKey()
        {
            Values = new List<string>();
            Loaded += new RoutedEventHandler(RegKey_Loaded);
        }

        /// <summary>
        ///  Loads the data from the database.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void RegKey_Loaded(object sender, RoutedEventArgs e)
        {
            // Removed so that reloading the section does not add the key and its values a second
            // time.
            Loaded -= new RoutedEventHandler(RegKey_Loaded);
            using ( Db db = App.Current.Sdb.OpenDb() )
            {
                AddRegValues( DisplayRegKey(db) );
            }
        }

        /// <summary>
        /// Create the RegistryKey data based on options.
        /// </summary>
        /// <param name="db">@Db</param>
        protected Os.StRegKey DisplayRegKey(Db db)
        {
            var regKey = new ParagraphRegKey(db, Key, View);
            Blocks.Add(regKey);
            return regKey.RegKey;
        }

        protected virtual void AddRegValues(Os.StRegKey regKey)
        {
            // A null key gives only the heading, with no table; the status subclass does not check
            // for null.
            if( regKey != null )
                Blocks.Add(new TableRegValues(regKey, Values));
        }
    }

    /// <summary>
    /// Displays a registry key and the applicable values.
    /// must Set Key = SystemView, RegValues
    /// </summary>
    public class RegKeyStatus : RegKey
    {
        public ElementStatus ElementStatus { get; set; }
        public RegValueStatusScript Script { get; set; }

        public RegKeyStatus()
        {
            ElementStatus = new ElementStatus();
            ElementStatus.UseStatus = true;
        }

        protected override void AddRegValues(Os.StRegKey regKey)
        {
            Blocks.Add(new TableRegValuesWithStatus(regKey, Values, ElementStatus, Script));
        }
    }

    /// <summary>
    /// Displays the given text file in a paragraph.
    /// </summary>
    public class TextFile : System.Windows.Documents.Section
    {
        public string File { get; set; }
        public SystemView SystemView { get; set; }

        public TextFile()
        {
            Loaded += new RoutedEventHandler(TextFile_Loaded);
        }

        /// <summary>
        /// Shows only the file name, and only if the file was collected without error; otherwise
        /// the section stays empty.
        /// </summary>
        void TextFile_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= new RoutedEventHandler(TextFile_Loaded);
            using ( Db db = App.Current.Sdb.OpenDb() )
            {
                var fileInfo = Os.FileInfo.LookupByPath(db, File, SystemView);
                if (Os.FsObject.IsPresent(fileInfo) && !fileInfo.IsError)
                { 
                    var para = new Paragraph();
                    para.Inlines.Add(fileInfo.Name + Environment.NewLine);
                    Blocks.Add(para);
                }
            }
        }
    }
}
