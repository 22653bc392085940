/*
 * Renders properties of an object looked up by the Source name as a flow-document table in
 * TableLoaded. With no PropertyList it lists every public property as a name and value row. With
 * PropertyList set, that property must hold an IList, and each entry becomes a row whose cells are
 * the entry's properties named in PropertyColumnOrder. Cells take any TextAlignment set on the
 * matching column and are passed to ElementStatus when UseStatus is on. A NullReferenceException
 * ends filling silently; other exceptions appear in a message box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Markup.Primitives;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Display a table for all properties/values.
    /// </summary>
    public class TableVarClass : Fd3Table
    {
        #region Properties
        public string Source { get; set; }
        public string PropertyList { get; set; }
        /// <summary>
        /// Entry property names read left to right for each row; an empty list gives rows with no
        /// cells.
        /// </summary>
        public List<string> PropertyColumnOrder { get; set; }
        public ElementStatus ElementStatus { get; set; }
        public ElementHeader ElementHeader { get; set; }
        #endregion
        #region Constructors
        public TableVarClass()
        {
            ElementStatus = new ElementStatus();
            ElementHeader = new ElementHeader();
            PropertyColumnOrder = new List<string>();
        }
        #endregion
        #region Table Overrides
        protected override void TableLoaded()
        {
            var col = new TableColumn();
            col.Width = new GridLength(150);
            Columns.Add(col);

            RowGroups.Add(new TableRowGroup());

            using (var db = App.Current.Sdb.OpenDbLang(new ObjectName()))
            {
                try
                {
                    if (string.IsNullOrEmpty(PropertyList))
                    {
                        var result = SdVarClass.Lookup(db, new ObjectName(Source), App.Current.ExecutionDir);
                        var type = result.GetType();
                        foreach (var prop in type.GetProperties())
                        {
                            var tableRow = new System.Windows.Documents.TableRow();

                            tableRow.Cells.Add(new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(prop.Name))));
                            // A null property value makes ToString throw a NullReferenceException,
                            // which the silent catch below absorbs, so listing stops at that
                            // property with earlier rows kept.
                            tableRow.Cells.Add(new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(prop.GetValue(result, null).ToString()))));

                            RowGroups[0].Rows.Add(tableRow);
                        }
                    }
                    else
                    {
                        CollectionTable(db);
                    }
                }
                catch (NullReferenceException)
                {
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("TableVarClass exception: " + ex.ToString());
                }
            }
        }
        private void CollectionTable(DbLang dbLang)
        {
            try
            {
                var result = SdVarClass.Lookup(dbLang, new ObjectName(Source), App.Current.ExecutionDir);
                var type = result.GetType();
                var prop = type.GetProperty(PropertyList);
                // The property must hold an IList; any other value type throws an
                // InvalidCastException, reported in a message box, while a null collection ends
                // silently.
                var collection = (IList)prop.GetValue(result, null);
                if (ElementHeader.IsHeaderDisplayed)
                {
                    ElementHeader.AddHeader(RowGroups);
                }
                foreach (var entry in collection)
                {
                    var tableRow = new System.Windows.Documents.TableRow();
                    int colNo = 0;
                    foreach (var propName in PropertyColumnOrder)
                    {
                        // A failure on one property skips only that cell, for example a name the
                        // entry's type lacks; the row is still added with fewer cells.
                        try
                        {
                            var prop1 = entry.GetType().GetProperty(propName);
                            var val = prop1.GetValue(entry, null);
                            System.Windows.Documents.Run run = null;
                            if (val != null)
                            {
                                // Only an exact StatusType value updates the shared status; values
                                // of other types are just shown as text.
                                if (val.GetType().Equals(typeof(SdRptTbl.StatusType)))
                                {
                                    ElementStatus.Status = (SdRptTbl.StatusType)val;
                                }
                                run = new System.Windows.Documents.Run(val.ToString());
                            }
                            else
                            {
                                run = new System.Windows.Documents.Run(string.Empty);
                            }
                            var paragraph = new System.Windows.Documents.Paragraph(run);
                            // Check if TextAlignment set for column then set on paragraph.
                            if (colNo < Columns.Count)
                            {
                                var col = Columns[colNo];
                                var depProps = GetDependencyProperties(col);
                                // The alignment is found by name among the column's set
                                // properties, whatever type declares it.
                                var depProp = depProps.Find(p => p.Name.Equals("TextAlignment"));
                                if (depProp != null)
                                {
                                    paragraph.TextAlignment = (TextAlignment)(col.GetValue(depProp));
                                }
                            }
                            var tableCell = new TableCell(paragraph);

                            if (ElementStatus.UseStatus)
                            {
                                // The shared status changes only when a status value is read, so
                                // cells left of the status cell take the status left from the
                                // previous entry; with order Name, Status, the Name cell of entry
                                // two uses entry one's status.
                                ElementStatus.SetColor(tableCell);
                            }
                            tableRow.Cells.Add(tableCell);
                            ++colNo;

                        }
                        catch (Exception)
                        {
                        }
                    }
                    RowGroups[0].Rows.Add(tableRow);
                }
            }
            catch (NullReferenceException)
            {
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("TableVarClass exception: " + ex.ToString());
            }
        }
        private List<DependencyProperty> GetDependencyProperties(object element)
        {
            var props = new List<DependencyProperty>();

            // The markup writer lists only properties with values set on the column, so an unset
            // TextAlignment is not found and the paragraph keeps its default.
            var markupObject = MarkupWriter.GetMarkupObjectFor(element);
            if (markupObject != null)
            {
                foreach (var mP in markupObject.Properties)
                {
                    if (mP.DependencyProperty != null)
                    {
                        props.Add(mP.DependencyProperty);
                    }
                }
            }
            return props;
        }
        #endregion
    }
}
