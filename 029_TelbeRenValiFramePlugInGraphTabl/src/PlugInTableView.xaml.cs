/*
 * Shows test results from a VFTableData in a WPF data grid. The view adds one text column per
 * source column, wraps each label into a multiline header, and binds column i to a property named
 * "Column" + i. The view model fills a collection of TableResult rows whose dynamic properties
 * have those same names, and it formats numeric entries with each column's multiplier and
 * precision. TableResult is a DynamicObject, so the grid's bindings read stored values through
 * TryGetMember. SetPropertyValue raises PropertyChanged, so cells refresh in place. The header and
 * the rows are matched only by column index, so both should be built from the same table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Dynamic;
using System.Collections;
using System.Windows.Threading;
using System.ComponentModel.Composition;
using Agilent.SeriesM80XX.Api.Presentation.ViewModels;
using Agilent.SeriesM80XX.Api.Presentation.Views;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using Agilent.SeriesM80XX.Api.Presentation;

namespace TelbeRen.ValiFrame.PlugInGraphTableViewer
{
    [Export]
    public partial class PlugInTableView : UserControl
    {
        /// <summary>
        /// Set by PopulateTableHeader before BuildHeader reads it.
        /// </summary>
        private VFTableData m_TableData;
        public PlugInTableView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Removes every generated column and makes the grid re-read its items; m_TableData is left
        /// as it was.
        /// </summary>
        public void ClearContent()
        {
            DetailResultsDataGrid.Columns.Clear();
            DetailResultsDataGrid.Items.Refresh();
        }
        public void PopulateTableHeader(VFTableData table)
        {
            // Column changes must run on the thread that owns the grid, so calls from other
            // threads are sent there synchronously and this call returns.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => PopulateTableHeader(table));
                return;
            }
            m_TableData = table;
            BuildHeader();
        }
        /// <summary>
        /// Appends columns to those already present, so earlier columns stay until ClearContent
        /// removes them.
        /// </summary>
        private void BuildHeader()
        {
            for (int i = 0; i < m_TableData.ColumnList.Count; i++)
            {
                VFColumnData column = (VFColumnData)m_TableData.ColumnList[i];
                DataGridTextColumn dataColumn = new DataGridTextColumn();

                // Constraints the linebreak so it will not be in the middle of a word
                int maxShowLength = column.DisplayedCharactersLimit;
                String[] columnNameByWords = column.Label.Split(' ');

                String header = "";
                String buffer = "";
                String word = "";
                // Example with limit 8 and label "Rise Time Max": "Rise " is taken as is; "Rise
                // Time" has 9 characters, so "Time" starts a new line; "Time Max" has 8, which
                // does not exceed the limit, so the header becomes "Rise \nTime Max ". The first
                // word never wraps, even when it is longer than the limit.
                for (int j = 0; j < columnNameByWords.Length; j++)
                {
                    word = columnNameByWords[j];

                    if ((buffer + word).Length > maxShowLength && j != 0)
                    {
                        header = header + "\n" + word + " ";
                        buffer = word + " ";
                    }
                    else
                    {
                        buffer += word + " ";
                        header += word + " ";
                    }
                }
                dataColumn.Header = header;


                // Auto width sizes each column to fit its header and its cells.
                DataGridLength autoWidth = new DataGridLength(1, DataGridLengthUnitType.Auto);
                dataColumn.Width = autoWidth;
                dataColumn.HeaderStyle = DetailResultsDataGrid.FindResource("DataGridColumnHeaderStyle") as Style;

                // The path "ColumnN" matches the property names that InitializeTable gives each
                // TableResult, so column i shows entry i of every row.
                Binding columnBinding = new Binding("Column" + i.ToString());
                dataColumn.Binding = columnBinding;

                // Only an exact label "Result" gets the result cell style. FindResource throws
                // when a key is not found.
                if (column.Label == "Result")
                {
                    Style resultCellStyle = DetailResultsDataGrid.FindResource("DataGridResultCellStyle") as Style;
                    dataColumn.CellStyle = resultCellStyle;
                }
                else
                {
                    dataColumn.CellStyle = DetailResultsDataGrid.FindResource("DataGridNormalCellStyle") as Style;
                }

                DetailResultsDataGrid.Columns.Add(dataColumn);
            }
        }
    }

    public class PlugInTableViewModel : NotifyPropertyChanged, IDisposable
    {
        public MultiThreadObservableCollection<TableResult> Results { get { return m_Results; } }
        private MultiThreadObservableCollection<TableResult> m_Results;
        private VFTableData m_TableData;
        private List<String> m_ListOfProperties;

        public PlugInTableViewModel()
        {
        }
        /// <summary>
        /// Clearing m_Results makes UpdateTable build a new collection. The property names Column0
        /// to ColumnN-1 follow the column count.
        /// </summary>
        public void InitializeTable(VFTableData table)
        {
            m_TableData = table;
            m_Results = null;
            m_ListOfProperties = new List<string>();
            for (int i = 0; i < m_TableData.ColumnList.Count; i++)
            {
                m_ListOfProperties.Add("Column" + i.ToString());
            }
            UpdateTable();
        }
        public void UpdateTable()
        {
            // The collection is created once per InitializeTable and reused. Later calls overwrite the existing rows
            // in place, raising PropertyChanged for each cell.
            if (m_Results == null)
            {
                m_Results = new MultiThreadObservableCollection<TableResult>();
            }
            // The row count is the shortest column's entry count, so every EntryList[i] read below
            // exists.
            int maxElements = GetMaxTableElements();

            // Rows are only appended. Rows past maxElements keep their earlier values.
            if (maxElements > m_Results.Count)
            {
                int elementsToAdd = maxElements - m_Results.Count;
                for (int i = 0; i < elementsToAdd; i++)
                {
                    TableResult tableResult = new TableResult(m_ListOfProperties);
                    m_Results.Add(tableResult);
                }
            }
            for (int i = 0; i < maxElements; i++)
            {
                TableResult tableResult = m_Results[i];
                for (int j = 0; j < m_TableData.ColumnList.Count; j++)
                {
                    VFColumnData column = (VFColumnData)m_TableData.ColumnList[j];
                    if (column.EntryType == ColumnEntryType.Number)
                    {
                        // Example: entry 0.0025, multiplier 1000 and precision 2 give 2.5, shown
                        // as "2.50". With Unit 17 it is shown as "2.500E+000".
                        double multiplier = column.Multiplier;
                        double precision = column.DisplayedPrecision;
                        double multipliedData = (double)column.EntryList[i] * multiplier;
                        VFValue dataHandler = new VFValue((double)column.EntryList[i], UnitType.NoUnit);

                        // The sentinel values NotApplicable, Invalid and EmptyString are not
                        // scaled; VFValue formats them itself.
                        if (!dataHandler.Value.Equals(VFNumber.NotApplicable) &&
                            !dataHandler.Value.Equals(VFNumber.Invalid) &&
                            !dataHandler.Value.Equals(VFNumber.EmptyString))
                        {
                            if (column.Unit == 17)
                            {
                                tableResult.SetPropertyValue("Column" + j.ToString(), multipliedData.ToString("E3"));
                            }
                            else
                            {
                                tableResult.SetPropertyValue("Column" + j.ToString(), multipliedData.ToString("F" + precision.ToString()));
                            }
                        }
                        else
                        {
                            tableResult.SetPropertyValue("Column" + j.ToString(), dataHandler.ToString());
                        }
                    }
                    else if (column.EntryType == ColumnEntryType.String)
                    {
                        // String entries and entries of any other type are stored as the raw
                        // object, with no formatting.
                        tableResult.SetPropertyValue("Column" + j.ToString(), column.EntryList[i]);
                    }
                    else
                    {
                        tableResult.SetPropertyValue("Column" + j.ToString(), column.EntryList[i]);
                    }
                }
            }
            // Notifies the change to Results because InitializeTable may have replaced the
            // collection instance.
            RaisePropertyChanged(() => Results);
        }

        /// <summary>
        /// Example: columns holding 5, 3 and 7 entries give 3, and a table with no columns gives 0.
        /// Each column is looked up again by Name in ColumnHashTable.
        /// </summary>
        private int GetMaxTableElements()
        {
            int maxElements = m_TableData.ColumnList.Count == 0 ? 0 : Int32.MaxValue;
            foreach (VFColumnData vfcolumn in m_TableData.ColumnList)
            {
                VFColumnData column = (VFColumnData)m_TableData.ColumnHashTable[vfcolumn.Name];
                if (maxElements >= column.EntryList.Count)
                    maxElements = column.EntryList.Count;
            }
            return maxElements;
        }

        public void Dispose()
        {
        }
    }
    public class TableResult : DynamicObject, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The keys are fixed in the constructor. SetPropertyValue ignores names that are not among
        /// them.
        /// </summary>
        private Dictionary<string, object> m_DynamicProperties;

        /// <summary>
        /// The empty delegate means PropertyChanged is never null, so OnPropertyChanged can raise
        /// it without a check.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = delegate { };

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public TableResult(IEnumerable<String> propertyNames)
        {
            if (propertyNames == null)
                throw new Exception("propertyNames is empty");
            m_DynamicProperties = new Dictionary<string, object>();
            propertyNames.ToList().ForEach(propName => m_DynamicProperties.Add(propName, null));
        }


        public void SetPropertyValue(String propertyName, Object value)
        {
            if (m_DynamicProperties.ContainsKey(propertyName))
            {
                this.m_DynamicProperties[propertyName] = value;
                OnPropertyChanged(propertyName);
            }
        }

        public Object GetPropertyValue(String propertyName)
        {

            if (!m_DynamicProperties.ContainsKey(propertyName))
                return null;
            else
                return this.m_DynamicProperties[propertyName];
        }

        /// <summary>
        /// Members the base class does not resolve are read from the dictionary. A key holding null
        /// reports failure, just like an unknown name.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            var tryGetMember = base.TryGetMember(binder, out result);
            if (!tryGetMember)
            {
                result = GetPropertyValue(binder.Name);
                if (result != null)
                {
                    tryGetMember = true;
                }            
            }
            return tryGetMember;
        }

        /// <summary>
        /// To dynamic callers every assignment succeeds, even for unknown names that
        /// SetPropertyValue drops.
        /// </summary>
        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            var trySetMember = base.TrySetMember(binder, value);
            if (!trySetMember)
            {
                SetPropertyValue(binder.Name, value);
                trySetMember = true;
            }
            return trySetMember;
        }
    }        
}
