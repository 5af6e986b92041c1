using System;
using System.Data;
using System.Reflection;

///
/// This class provides some helper functions and extension function for DataSet stuffs.
///
namespace Daldevel.Utils
{
    public static class DataSetUtils
    {
        /// <summary>
        /// Loose comparison of two cell values. Null and DBNull count as the same. A decimal or
        /// double on either side converts both sides first, so int 5 and 5.00M compare equal here,
        /// although object.Equals would say false.
        /// </summary>
        private static bool AreEqual(object aValue1, object aValue2)
        {
            if (aValue1 == null || aValue2 == null ||
                aValue1 == DBNull.Value || aValue2 == DBNull.Value)
            {
                // Reached when either side is null or DBNull, and true only if both are: null
                // against DBNull.Value gives true, and null against 0 gives false.
                return IsNullOrDBNull(aValue1) == IsNullOrDBNull(aValue2);
            }

            // Decimal is tested before double, so a decimal paired with a double compares as
            // decimal. Convert.ToDecimal throws OverflowException for NaN or for a double outside
            // decimal range.
            if (aValue1 is decimal || aValue2 is decimal)
            {
                // for precision issue in floating point.
                decimal aDecimalValue1 = ToDecimal(aValue1);
                decimal aDecimalValue2 = ToDecimal(aValue2);

                return aDecimalValue1 == aDecimalValue2;
            }

            if (aValue1 is double || aValue2 is double)
            {
                // for precision issue in floating point.
                double aDoubleValue1 = ToDouble(aValue1);
                double aDoubleValue2 = ToDouble(aValue2);

                return aDoubleValue1 == aDoubleValue2;
            }

            // Every other type falls back to Equals, which is type-sensitive: int 1 and long 1 are
            // unequal here.
            return aValue1.Equals(aValue2);
        }

        /// <summary>
        /// Only AreEqual calls this, after nulls are handled, so the 0 branch is not reached from
        /// there. Strings are parsed with the current culture, and non-numeric text throws
        /// FormatException.
        /// </summary>
        private static decimal ToDecimal(object aValue)
        {
            if (IsNullOrDBNull(aValue))
            {
                return 0.00M;
            }

            return Convert.ToDecimal(aValue);
        }

        private static double ToDouble(object aValue)
        {
            // Unlike ToDecimal, an empty string also maps to 0, so "" compared with 0.0 counts as
            // equal. The same "" compared with 0M throws instead.
            if (IsNullOrDBNullOrEmpty(aValue))
            {
                return 0.00;
            }

            return Convert.ToDouble(aValue);
        }

        /// <summary>
        /// A row created for the destination table is added as it is, so it must not already be in
        /// Rows, or Add throws. A row from any other table is copied through ItemArray: values map
        /// by column position, not by name, and the source row is left where it is.
        /// </summary>
        public static void AddOrImportRow(DataTable aDestinationDataTable, DataRow aDataRow)
        {
            if (aDataRow == null || aDestinationDataTable == null)
                return;

            if (aDataRow.Table == aDestinationDataTable)
            {
                aDestinationDataTable.Rows.Add(aDataRow);
            }
            else
            {
                aDestinationDataTable.Rows.Add(aDataRow.ItemArray);
            }
        }

        /// <summary>
        /// Empties the named table and commits, so DataTableHasChanges reports false for it
        /// afterwards. A table name the set does not contain is ignored.
        /// </summary>
        public static void ClearDataTableValues(DataSet aDataSet, string aTableName)
        {
            if (aDataSet == null)
                return;

            if (aDataSet.Tables.Contains(aTableName))
            {
                aDataSet.Tables[aTableName].Rows.Clear();
                aDataSet.Tables[aTableName].AcceptChanges();
            }
        }

        /// <summary>
        /// A DataTable yields its shared DefaultView, so a sort or filter set on the result affects
        /// every other user of that view. Any other type, or null, gives null.
        /// </summary>
        public static DataView DataSourceToDataView(object aDataSource)
        {
            if (aDataSource is DataView)
                return (aDataSource as DataView);

            if (aDataSource is DataTable)
                return ((aDataSource as DataTable).DefaultView);

            return null;
        }

        public static DataView DataSourceToDataView(object aDataSource, string aTableName)
        {
            if (aDataSource is DataView)
                return (aDataSource as DataView);
            else if (aDataSource is DataTable)
                return ((aDataSource as DataTable).DefaultView);
            else if (aDataSource is DataSet)
            {
                // The DataTableCollection indexer returns null for an unknown name, and that null
                // is passed back to the caller.
                DataTable aDataTable = (aDataSource as DataSet).Tables[aTableName];

                if (aDataTable == null)
                    return null;

                return aDataTable.DefaultView;
            }

            return null;
        }

        public static bool DataTableHasChanges(DataSet aDataSet, string aTableName)
        {
            if (aDataSet == null)
                return false;

            if (!aDataSet.Tables.Contains(aTableName))
            {
                return false;
            }

            DataTable aDataTable = aDataSet.Tables[aTableName];
            // The three state filters together cover every pending change, and Unchanged rows are
            // left out. For example, a table whose edits were all rejected yields three empty
            // arrays and false.
            DataRow[] aDirtyRows = aDataTable.Select(null, null, DataViewRowState.ModifiedCurrent);
            DataRow[] aNewRows = aDataTable.Select(null, null, DataViewRowState.Added);
            DataRow[] aDeletedRows = aDataTable.Select(null, null, DataViewRowState.Deleted);

            if ((aDirtyRows.Length > 0) || (aNewRows.Length > 0) || (aDeletedRows.Length > 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies each public property declared on aType, with its value read from aObject, into
        /// the column of the same name. Because aType is passed separately, a base type can narrow
        /// which properties are copied. A null value becomes DBNull.
        /// </summary>
        public static void FillDataRowFromObject(Type aType, DataRow aDataRow, object aObject)
        {
            if (aDataRow == null || aObject == null || aType == null)
                return;

            PropertyInfo[] aPropertyInfos = aType.GetProperties();
            DataTable aDataTable = aDataRow.Table;

            foreach (PropertyInfo aPropertyInfo in aPropertyInfos)
            {
                DataColumn aPropertyColumn = aDataTable.Columns[aPropertyInfo.Name];

                // A property with no matching column is skipped.
                if (aPropertyColumn == null) { continue; }

                object aValue = aPropertyInfo.GetValue(aObject, null);

                if (aValue == null)
                {
                    aDataRow[aPropertyInfo.Name] = DBNull.Value;
                }
                else if (aPropertyInfo.PropertyType == typeof(DateTime))
                {
                    // An unset DateTime (MinValue) is stored as an empty cell. A DateTime?
                    // property has a different PropertyType, so it takes the ToString branch below
                    // instead.
                    if ((DateTime)aValue == DateTime.MinValue)
                    {
                        aDataRow[aPropertyInfo.Name] = DBNull.Value;
                    }
                    else
                    {
                        aDataRow[aPropertyInfo.Name] = aValue;
                    }
                }
                else if ((aPropertyInfo.PropertyType == typeof(string)) ||
                    (aPropertyInfo.PropertyType == typeof(int)) ||
                    (aPropertyInfo.PropertyType == typeof(double)) ||
                    (aPropertyInfo.PropertyType == typeof(bool))
                    )
                {
                    aDataRow[aPropertyInfo.Name] = aValue;
                }
                else
                {
                    // Any other type, such as decimal 1.5 or an enum, is stored as its ToString
                    // text. This matches the string columns FillMetaDataRowFromObject creates for
                    // such types.
                    aDataRow[aPropertyInfo.Name] = aValue.ToString();
                }
            }
        }

        /// <summary>
        /// Adds one column per public property and returns the same table. The column type is
        /// string, int, bool, double or DateTime when the property has that type, and string
        /// otherwise. Columns.Add throws DuplicateNameException if a column of that name exists, so
        /// the table must not already hold those columns.
        /// </summary>
        public static DataTable FillMetaDataRowFromObject(Type aType, DataTable aDataTable)
        {
            if (aType == null || aDataTable == null)
            {
                return null;
            }

            PropertyInfo[] aPropertyInfos = aType.GetProperties();

            foreach (PropertyInfo aPropertyInfo in aPropertyInfos)
            {
                DataColumn aColumn = new DataColumn(aPropertyInfo.Name);

                if (aPropertyInfo.PropertyType == typeof(string))
                {
                    aColumn.DataType = typeof(string);
                }
                else if (aPropertyInfo.PropertyType == typeof(int))
                {
                    aColumn.DataType = typeof(int);
                }
                else if (aPropertyInfo.PropertyType == typeof(bool))
                {
                    aColumn.DataType = typeof(bool);
                }
                else if (aPropertyInfo.PropertyType == typeof(double))
                {
                    aColumn.DataType = typeof(double);
                }
                else if (aPropertyInfo.PropertyType == typeof(DateTime))
                {
                    aColumn.DataType = typeof(DateTime);
                }
                else
                {
                    aColumn.DataType = typeof(string);
                }

                aDataTable.Columns.Add(aColumn);
            }

            return aDataTable;
        }

        /// <summary>
        /// Returns the first row whose cell, as text, equals aSearchValue under ordinal,
        /// case-sensitive comparison. DBNull reads as "", so searching for "" also matches empty
        /// cells.
        /// </summary>
        public static DataRow FindDataRow(DataTable aDataTable, string aSearchFieldName, string aSearchValue)
        {
            if (aDataTable == null)
                return null;

            if (aDataTable.Rows.Count > 0)
            {
                DataColumn aColumn = aDataTable.Columns[aSearchFieldName];

                //If the mapping fields are the primary key on the table we can use
                //Find instead of Select (might be faster in some cases)
                if (aDataTable.PrimaryKey != null && aDataTable.PrimaryKey.Length == 1 && aDataTable.PrimaryKey[0].ColumnName == aSearchFieldName)
                {
                    // Rows.Find converts aSearchValue to the key column's type and looks it up in
                    // the key index. It returns null when no row has that key.
                    return aDataTable.Rows.Find(aSearchValue);
                }


                // A linear scan, so the first match in collection order wins.
                foreach (DataRow aRow in aDataTable.Rows)
                {
                    if (aRow[aColumn].ToString() == aSearchValue)
                    {
                        return aRow;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same text match as the DataTable overload, but it runs over the view. Only rows passing
        /// its RowFilter and RowStateFilter are seen, and they are visited in the view's sort
        /// order.
        /// </summary>
        public static DataRow FindDataRow(DataView aDataView, string aSearchFieldName, string aSearchValue)
        {
            if (aDataView == null)
                return null;

            if (aDataView.Count > 0)
            {
                foreach (DataRowView aDataRowView in aDataView)
                {
                    if (aDataRowView[aSearchFieldName].ToString() == aSearchValue)
                    {
                        return aDataRowView.Row;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the row by reference and returns its position within the view. The result is -1
        /// when the row is absent or hidden by the view's filter. The cost grows linearly with the
        /// view's size.
        /// </summary>
        public static int FindIndexOfDataRowInDataView(DataView aDataView, DataRow aDataRow)
        {
            if ((aDataView == null) || (aDataRow == null))
            {
                return -1;
            }

            for (int i = 0; i < aDataView.Count; i++)
            {
                if (aDataView[i].Row == aDataRow)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Collects the same three row states DataTableHasChanges checks into one array. The order
        /// is modified rows, then added, then deleted, not table order. An empty array means no
        /// pending changes.
        /// </summary>
        public static DataRow[] GetChangedRows(DataSet aDataSet, string aTableName)
        {
            if (aDataSet == null)
                return null;

            System.Collections.Generic.List<DataRow> aList = new System.Collections.Generic.List<DataRow>();

            DataTable aDataTable = aDataSet.Tables[aTableName];

            aList.AddRange(aDataTable.Select(null, null, DataViewRowState.ModifiedCurrent));
            aList.AddRange(aDataTable.Select(null, null, DataViewRowState.Added));
            // Deleted rows allow reading only their Original version; reading their default
            // version throws DeletedRowInaccessibleException.
            aList.AddRange(aDataTable.Select(null, null, DataViewRowState.Deleted));

            return aList.ToArray();
        }

        /// <summary>
        /// Returns the named table's rows in the given state. The flags can be combined, for
        /// example Added | ModifiedCurrent.
        /// </summary>
        public static DataRow[] GetRows(DataSet aDataSet, string aTableName, DataViewRowState aDataViewRowState)
        {
            if ((aDataSet == null) || string.IsNullOrEmpty(aTableName))
            {
                return null;
            }

            DataTable aDataTable = aDataSet.Tables[aTableName];

            return aDataTable.Select(null, null, aDataViewRowState);
        }

        public static bool IsNullOrDBNull(object aObject)
        {
            if ((aObject == DBNull.Value) || (aObject == null))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Also true for any object whose ToString is null or empty, such as an empty
        /// StringBuilder. Whitespace such as "  " does not count as empty.
        /// </summary>
        public static bool IsNullOrDBNullOrEmpty(object aObject)
        {
            if ((aObject == DBNull.Value) || (aObject == null) || string.IsNullOrEmpty(aObject.ToString()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A missing row or column, null and DBNull all read as string.Empty.
        /// </summary>
        public static string ReadValueAsString(DataRow aDataRow, string aFieldName)
        {
            return ReadValueAsString(aDataRow, aFieldName, false);
        }

        /// <summary>
        /// With aReturnNullOnEmptyString set, every case that would give "" gives null instead: a
        /// missing column gives null, a "" cell gives null, and "x" stays "x". Values go through
        /// ToString, so dates and decimals follow the current culture.
        /// </summary>
        public static string ReadValueAsString(DataRow aDataRow, string aFieldName, bool aReturnNullOnEmptyString)
        {
            // The Contains check comes first because the DataRow indexer throws ArgumentException
            // for an unknown column.
            if (aDataRow != null && aDataRow.Table.Columns.Contains(aFieldName) && aDataRow[aFieldName] != null && aDataRow[aFieldName] != DBNull.Value)
            {
                object aValue = aDataRow[aFieldName];

                if (aReturnNullOnEmptyString && string.IsNullOrEmpty(aValue.ToString()))
                {
                    return null;
                }

                return aValue.ToString();
            }

            if (aReturnNullOnEmptyString)
                return null;
            return string.Empty;
        }

        /// <summary>
        /// Writes only when AreEqual reports a difference. Setting 5 on a cell holding 5.00M leaves
        /// the cell as it is and raises no column-change events. Null is turned into DBNull first,
        /// so comparison and storage use the same empty value.
        /// </summary>
        public static void SetDataRowValue(DataRow aDataRow, string aColumnName, object aValue)
        {
            if (aDataRow == null)
                return;

            if (aValue == null)
                aValue = DBNull.Value;

            // An unknown column name makes the indexer throw here, before any comparison.
            if (!AreEqual(aDataRow[aColumnName], aValue))
            {
                aDataRow[aColumnName] = aValue;
            }
        }
    }
}
