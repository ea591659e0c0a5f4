/*
 * Turns a DataTable into named SerializationInfo entries and back: table properties and per-column
 * schema go under "DataTable." keys, then, when the streaming context allows contents, constraints
 * and row data go under "DataTable_0" keys through the static helpers. Rows travel column by
 * column: each column becomes one typed array of records plus a BitArray of null flags, and every
 * row has three state bits in a shared BitArray. A Modified row takes two records in a row,
 * original then current, so records and rows are counted apart. Reading follows a fixed order:
 * columns, then expressions, then constraints, then data inside BeginLoadData/EndLoadData.
 */
using System;
using System.Data;
using System.Globalization;
using System.Collections;

namespace TalraZo.System.Runtime.Serialization.Surrogates.Binary
{
    public class DataTableSerializationSurrogate : ISerializationSurrogate
    {
        /// <summary>
        /// Private and assigned only here, so both directions take the Binary branch; with another
        /// value GetObjectData would write only the version and format entries, and SetObjectData
        /// would return the table untouched.
        /// </summary>
        static private SerializationFormat serializationFormat = SerializationFormat.Binary;

        public DataTableSerializationSurrogate()
        {
            DataSetSerializationSurrogate.Initialize();
        }

        #region ISerializationSurrogate Members

        void ISerializationSurrogate.GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            DataTable dt = (DataTable)obj;
            // A null context counts as true. When it is true the expressions, constraints and rows
            // are also written; when false only the column schema goes out.
            bool includeContents = context.Context != null ? Convert.ToBoolean(context.Context, CultureInfo.InvariantCulture) : true;

            // Version 2.0 is fixed here, and SetObjectData restores only when the stored major
            // version is at least 2, so every table written by this method passes that check.
            info.AddValue("DataTable.RemotingVersion", new Version(2, 0));
            info.AddValue("DataTable.RemotingFormat", serializationFormat);

            if (serializationFormat == SerializationFormat.Binary)
            {
                #region Write Table Properties

                info.AddValue("DataTable.TableName", dt.TableName);
                info.AddValue("DataTable.Namespace", dt.Namespace);
                info.AddValue("DataTable.Prefix", dt.Prefix);
                info.AddValue("DataTable.CaseSensitive", dt.CaseSensitive);
                // The entries written with literal values (caseSensitiveAmbient, NestedInDataSet,
                // TypeName, RepeatableElement) are never read back by SetObjectData, which
                // restores only name, namespace, prefix, case sensitivity, locale, minimum
                // capacity and extended properties.
                info.AddValue("DataTable.caseSensitiveAmbient", true);
                // Only the locale's LCID is stored, and SetObjectData rebuilds the CultureInfo
                // from that number alone.
                info.AddValue("DataTable.LocaleLCID", dt.Locale.LCID);
                info.AddValue("DataTable.MinimumCapacity", dt.MinimumCapacity);
                info.AddValue("DataTable.NestedInDataSet", true);
                // Normal dataTable properties
                info.AddValue("DataTable.TypeName", String.Empty);
                info.AddValue("DataTable.RepeatableElement", false);
                info.AddValue("DataTable.ExtendedProperties", dt.ExtendedProperties);

                #endregion

                #region Write DataColumn properties
                // Write the number of columns in dt
                info.AddValue("DataTable.Columns.Count", dt.Columns.Count);

                // Write each datacolumn.
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    DataColumn dc = dt.Columns[i];
                    // Keys are built from the column ordinal, e.g. the third column writes
                    // "DataTable.DataColumn_2.ColumnName"; the reader rebuilds the same prefixes
                    // from 0 upward, so columns come back in the order written here.
                    string prefix = "DataTable.DataColumn_" + i;

                    info.AddValue(prefix + ".ColumnName", dc.ColumnName);
                    info.AddValue(prefix + ".Namespace", dc.Namespace);
                    info.AddValue(prefix + ".Prefix", dc.Prefix);
                    info.AddValue(prefix + ".ColumnMapping", dc.ColumnMapping);
                    info.AddValue(prefix + ".AllowDBNull", dc.AllowDBNull);
                    info.AddValue(prefix + ".AutoIncrement", dc.AutoIncrement);
                    info.AddValue(prefix + ".AutoIncrementStep", dc.AutoIncrementStep);
                    info.AddValue(prefix + ".AutoIncrementSeed", dc.AutoIncrementSeed);
                    info.AddValue(prefix + ".Caption", dc.Caption);
                    info.AddValue(prefix + ".DefaultValue", dc.DefaultValue);
                    info.AddValue(prefix + ".ReadOnly", dc.ReadOnly);
                    info.AddValue(prefix + ".MaxLength", dc.MaxLength);
                    info.AddValue(prefix + ".DataType", dc.DataType);
                    // XmlDataType, SimpleType and AutoIncrementCurrent are written as fixed values
                    // (null, null, 0) and SetObjectData does not read them.
                    info.AddValue(prefix + ".XmlDataType", null);
                    info.AddValue(prefix + ".SimpleType", null);
                    info.AddValue(prefix + ".DateTimeMode", dc.DateTimeMode);
                    info.AddValue(prefix + ".AutoIncrementCurrent", 0);
                    // The Expression key exists only when contents are included, and SetObjectData
                    // reads it under the same condition, so both sides need the same context flag
                    // or the read fails on a missing key.
                    if (includeContents)
                    {
                        info.AddValue(prefix + ".Expression", dc.Expression);
                    }
                    info.AddValue(prefix + ".ExtendedProperties", dc.ExtendedProperties);
                }
                #endregion

                if (includeContents)
                {
                    // Table index 0 with all set to false: entries land under "DataTable_0" keys,
                    // and only foreign keys whose parent and child are both this table are kept.
                    SerializeConstraints(dt, info, 0, false);
                    SerializeData(dt, info, 0);
                }
            }
        }

        object ISerializationSurrogate.SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            // obj is filled in place and returned as is at the end.
            DataTable dt = (DataTable)obj;
            bool includeContents = context.Context != null ? Convert.ToBoolean(context.Context, CultureInfo.InvariantCulture) : true;

            // The format is read as object and cast; a non-Binary format or a major version below
            // 2 leaves the table unchanged.
            if ((SerializationFormat)info.GetValue("DataTable.RemotingFormat", typeof(object)) == SerializationFormat.Binary)
            {
                Version ver = (Version)info.GetValue("DataTable.RemotingVersion", typeof(Version));
                if (ver.Major >= 2)
                {
                    #region Read table properties
                    dt.TableName = info.GetString("DataTable.TableName");
                    dt.Namespace = info.GetString("DataTable.Namespace");
                    dt.Prefix = info.GetString("DataTable.Prefix");
                    dt.CaseSensitive = info.GetBoolean("DataTable.CaseSensitive");
                    dt.Locale = new CultureInfo(info.GetInt32("DataTable.LocaleLCID"));
                    dt.MinimumCapacity = info.GetInt32("DataTable.MinimumCapacity");
                    // Extended properties are copied only when the stored collection is non-null
                    // and non-empty; otherwise dt.ExtendedProperties stays as it was.
                    PropertyCollection prop = (PropertyCollection)info.GetValue("DataTable.ExtendedProperties", typeof(PropertyCollection));
                    if ((prop != null) && prop.Count > 0)
                    {
                        DataSetSerializationSurrogate.AssignProperties(dt.ExtendedProperties, prop);
                    }
                    #endregion

                    #region Read DataColumns
                    int numCols = info.GetInt32("DataTable.Columns.Count");

                    // Used to set the Expression of the columns in a last phase
                    string[] expressions = new string[numCols];

                    for (int i = 0; i < numCols; i++)
                    {
                        string prefix = "DataTable.DataColumn_" + i;
                        DataColumn dc = new DataColumn();

                        dc.ColumnName = info.GetString(prefix + ".ColumnName");
                        dc.Namespace = info.GetString(prefix + ".Namespace");
                        dc.Prefix = info.GetString(prefix + ".Prefix");
                        dc.ColumnMapping = (MappingType)info.GetValue(prefix + ".ColumnMapping", typeof(MappingType));
                        dc.AllowDBNull = info.GetBoolean(prefix + ".AllowDBNull");
                        dc.AutoIncrement = info.GetBoolean(prefix + ".AutoIncrement");
                        dc.AutoIncrementStep = info.GetInt64(prefix + ".AutoIncrementStep");
                        dc.AutoIncrementSeed = info.GetInt64(prefix + ".AutoIncrementSeed");
                        dc.Caption = info.GetString(prefix + ".Caption");
                        dc.DefaultValue = info.GetValue(prefix + ".DefaultValue", typeof(object));
                        dc.ReadOnly = info.GetBoolean(prefix + ".ReadOnly");
                        dc.MaxLength = info.GetInt32(prefix + ".MaxLength");
                        dc.DataType = (Type)info.GetValue(prefix + ".DataType", typeof(Type));
                        dc.DateTimeMode = (DataSetDateTime)info.GetValue(prefix + ".DateTimeMode", typeof(DataSetDateTime));
                        prop = (PropertyCollection)info.GetValue(prefix + ".ExtendedProperties", typeof(PropertyCollection));
                        if ((prop != null) && prop.Count > 0)
                        {
                            DataSetSerializationSurrogate.AssignProperties(dc.ExtendedProperties, prop);
                        }

                        // A column whose name dt already has is not added, so the existing column
                        // keeps its own definition for that name.
                        if (!dt.Columns.Contains(dc.ColumnName))
                        {
                            dt.Columns.Add(dc);
                        }
                        // Expressions are assigned at the end of the method
                        if (includeContents)
                        {
                            expressions[i] = info.GetString(prefix + ".Expression");
                        }
                    }
                    #endregion

                    // Expressions are set only once every column exists, because an expression may
                    // name a column that comes later in the order and setting it earlier would
                    // fail on the unknown name.
                    if (includeContents)
                    {
                        // Loop to set the columns expressions
                        for (int i = 0; i < numCols; i++)
                        {
                            dt.Columns[i].Expression = expressions[i];
                        }

                        // Constraints are rebuilt before any row is loaded; DeserializeData then
                        // adds rows between BeginLoadData and EndLoadData, which holds constraint
                        // checks until loading ends.
                        DeserializeConstraints(dt, info, 0, false);
                        DeserializeData(dt, info, 0);
                    }
                }
            }
            return obj;
        }

        #endregion

        /// <summary>
        /// Decodes one row's three state bits starting at index (row number times 3), as
        /// SerializeData wrote them: 010 is Added, 110 Deleted, 000 Unchanged, 001 Detached, and
        /// any other pattern, including SerializeData's 100, is Modified. Example: bits 1,0,0 at
        /// index 3 make row 1 Modified.
        /// </summary>
        static internal DataRowState GetRowState(BitArray states, int index)
        {
            if ((states[index] == false) && (states[index + 1] == false) && (states[index + 2] == true))
            {
                return DataRowState.Detached;
            }
            else if ((states[index] == false) && (states[index + 1] == false) && (states[index + 2] == false))
            {
                return DataRowState.Unchanged;
            }
            else if ((states[index] == false) && (states[index + 1] == true) && (states[index + 2] == false))
            {
                return DataRowState.Added;
            }
            else if ((states[index] == true) && (states[index + 1] == true) && (states[index + 2] == false))
            {
                return DataRowState.Deleted;
            }
            else
            {
                return DataRowState.Modified;
            }
        }

        /// <summary>
        /// Assigns each column's Expression from a key built from table index and column ordinal,
        /// e.g. table 1, column 3 reads "DataTable_1.DataColumn_3.Expression"; it goes by position,
        /// so the columns must already exist in the order written, and every key must be present.
        /// </summary>
        static internal void DeserializeExpressionColumns(DataTable dt, SerializationInfo info, int tableIndex)
        {
            CultureInfo cultInfo = CultureInfo.InvariantCulture;
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                DataColumn dc = dt.Columns[j];
                dc.Expression = info.GetString(String.Format(cultInfo, "DataTable_{0}.DataColumn_{1}.Expression", tableIndex, j));
            }
        }

        /// <summary>
        /// Rebuilds rows from the column-wise arrays SerializeData wrote: Records holds one array
        /// per column and NullBits one BitArray per column, each as long as the record count. i
        /// counts rows and recordIndex counts records, which runs one ahead of i for each Modified
        /// row met so far.
        /// </summary>
        static internal void DeserializeData(DataTable dt, SerializationInfo info, int tableIndex)
        {
            string prefix = "DataTable_" + tableIndex;

            ArrayList NullBits = (ArrayList)info.GetValue(prefix + ".NullBits", typeof(ArrayList));
            ArrayList Records = (ArrayList)info.GetValue(prefix + ".Records", typeof(ArrayList));
            BitArray RowStates = (BitArray)info.GetValue(prefix + ".RowStates", typeof(BitArray));
            Hashtable rowErrors = (Hashtable)info.GetValue(prefix + ".RowErrors", typeof(Hashtable));
            Hashtable columnErrors = (Hashtable)info.GetValue(prefix + ".ColumnErrors", typeof(Hashtable));

            dt.BeginLoadData();
            try
            {
                // With no columns there is no array to take the record count from, so nothing is
                // loaded.
                if (Records.Count > 0)
                {
                    // recRow is reused for every row; Rows.Add copies its values into the new row.
                    object[] recRow = new object[Records.Count];
                    int recordIndex = 0;
                    int i = 0;

                    // The loop runs over records, bounded by the length of column 0's array, e.g.
                    // 4 for rows Unchanged, Modified, Added, where the Modified row uses records 1
                    // and 2.
                    while (recordIndex < ((Array)Records[0]).Length)
                    {
                        int colIndex;
                        for (colIndex = 0; colIndex < Records.Count; colIndex++)
                        {
                            // A set null bit gives DBNull, which the row stores as is.
                            recRow[colIndex] = ((BitArray)NullBits[colIndex])[recordIndex] ? DBNull.Value : ((Array)Records[colIndex]).GetValue(recordIndex);
                        }
                        // State bits are indexed by row number, three per row, so row i starts at
                        // bit 3 * i no matter how many records earlier rows used.
                        DataRowState rowState = GetRowState(RowStates, 3 * i);
                        DataRow newRow = dt.Rows.Add(recRow);
                        // An Added row is left pending; every other row is first accepted so the
                        // loaded values become its original version.
                        if (rowState != DataRowState.Added)
                        {
                            newRow.AcceptChanges();

                            // For a Modified row the record just loaded held its original values;
                            // the next record holds the current ones, written over the accepted
                            // row inside BeginEdit/EndEdit so the row ends up Modified with both
                            // versions.
                            if (rowState == DataRowState.Modified)
                            {
                                recordIndex++;
                                newRow.BeginEdit();
                                for (int iCol = 0; iCol < Records.Count; iCol++)
                                {
                                    if (!dt.Columns[iCol].ReadOnly) // Only setting the ReadOnly columns causes errors
                                    {
                                        newRow[iCol] = ((BitArray)NullBits[iCol])[recordIndex] ? DBNull.Value : ((Array)Records[iCol]).GetValue(recordIndex);
                                    }
                                }
                                newRow.EndEdit();
                            }
                            else if (rowState == DataRowState.Deleted)
                            {
                                // Deleting an accepted row marks it Deleted and keeps the loaded
                                // values as its original version, matching what SerializeData
                                // wrote for deleted rows.
                                newRow.Delete();
                            }
                        }
                        // Row and column errors are keyed by row number i, not by record index.
                        if (rowErrors != null && rowErrors.ContainsKey(i))
                        {
                            newRow.RowError = (string)rowErrors[i];
                        }
                        if (columnErrors != null && columnErrors.ContainsKey(i))
                        {
                            ArrayList colError = (ArrayList)columnErrors[i];
                            // Columns have been added in outer loop
                            int[] errorColIdx = (int[])colError[0];
                            string[] errors = (string[])colError[1];
                            for (int errorIdx = 0; errorIdx < errorColIdx.Length; errorIdx++)
                            {
                                newRow.SetColumnError(errorColIdx[errorIdx], errors[errorIdx]);
                            }
                        }
                        // This step, plus the extra one in the Modified branch, keeps recordIndex
                        // on the next row's first record.
                        recordIndex++;
                        i++;
                    }
                }
            }
            finally
            {
                // Runs even when a row fails, so the table always leaves load mode and its
                // suspended constraint checks and index upkeep resume.
                dt.EndLoadData();
            }
        }

        /// <summary>
        /// Reads the list SerializeConstraints wrote. A "U" entry is {tag, name, column ordinals,
        /// isPrimaryKey, extended properties}; any other tag is read as a foreign key {tag, name,
        /// parent ordinals, child ordinals, rules, extended properties}. A constraint whose name
        /// dt.Constraints already holds is skipped.
        /// </summary>
        static internal void DeserializeConstraints(DataTable dt, SerializationInfo info, int tableIndex, bool all)
        {
            ArrayList arrConstraints = (ArrayList)info.GetValue(String.Format(CultureInfo.InvariantCulture, "DataTable_{0}.Constraints", tableIndex), typeof(ArrayList));

            for (int j = 0; j < arrConstraints.Count; j++)
            {
                ArrayList cnstr = (ArrayList)arrConstraints[j];
                if (((string)cnstr[0]).Equals("U"))
                {
                    int[] ord = (int[])cnstr[2];
                    DataColumn[] cols = new DataColumn[ord.Length];
                    for (int i = 0; i < ord.Length; i++)
                    {
                        cols[i] = dt.Columns[ord[i]];
                    }

                    // The isPrimaryKey flag is passed to the constructor so a restored primary key
                    // is again marked as one when added.
                    UniqueConstraint uc = new UniqueConstraint((string)cnstr[1], cols, (bool)cnstr[3]);
                    PropertyCollection pc = (PropertyCollection)cnstr[4];
                    if (pc != null && pc.Count > 0)
                    {
                        DataSetSerializationSurrogate.AssignProperties(uc.ExtendedProperties, pc);
                    }
                    if (!dt.Constraints.Contains(uc.ConstraintName))
                    {
                        dt.Constraints.Add(uc);
                    }
                }
                else
                {
                    String name = (String)cnstr[1];
                    int[] parentCols = (int[])cnstr[2];
                    int[] cOrd = (int[])cnstr[3];
                    int[] rules = (int[])cnstr[4];

                    // Slot 0 of each ordinal array is a table index: with all true it picks a
                    // table of dt's DataSet, otherwise it is ignored and dt is used. The remaining
                    // slots are column ordinals, e.g. parent {0, 0} and child {0, 2} tie column 2
                    // to column 0 of the same table.
                    DataTable pdt = all ? dt.DataSet.Tables[parentCols[0]] : dt;
                    DataColumn[] parents = new DataColumn[parentCols.Length - 1];

                    for (int i = 0; i < parents.Length; i++)
                    {
                        parents[i] = pdt.Columns[parentCols[i + 1]];
                    }

                    DataTable cdt = all ? dt.DataSet.Tables[cOrd[0]] : dt;
                    DataColumn[] childs = new DataColumn[cOrd.Length - 1];
                    for (int i = 0; i < childs.Length; i++)
                    {
                        childs[i] = cdt.Columns[cOrd[i + 1]];
                    }

                    ForeignKeyConstraint fk = new ForeignKeyConstraint(name, parents, childs);
                    // Rules are stored as ints in the order AcceptRejectRule, UpdateRule,
                    // DeleteRule.
                    fk.AcceptRejectRule = (AcceptRejectRule)rules[0];
                    fk.UpdateRule = (Rule)rules[1];
                    fk.DeleteRule = (Rule)rules[2];

                    PropertyCollection pc = (PropertyCollection)cnstr[5];
                    if (pc != null && pc.Count > 0)
                    {
                        DataSetSerializationSurrogate.AssignProperties(fk.ExtendedProperties, pc);
                    }
                    if (!dt.Constraints.Contains(fk.ConstraintName))
                    {
                        dt.Constraints.Add(fk);
                    }
                }
            }
        }

        /// <summary>
        /// Collects dt's constraints into one ArrayList stored under
        /// "DataTable_{tableIndex}.Constraints", in the layout DeserializeConstraints reads;
        /// columns are stored by ordinal, not by name.
        /// </summary>
        static internal void SerializeConstraints(DataTable dt, SerializationInfo info, int tableIndex, bool all)
        {
            ArrayList arrConstraints = new ArrayList();
            for (int j = 0; j < dt.Constraints.Count; j++)
            {
                Constraint t = dt.Constraints[j];
                ArrayList cnst = new ArrayList();
                if (t is UniqueConstraint)
                {
                    UniqueConstraint cr = (UniqueConstraint)t;
                    int[] order = new int[cr.Columns.Length];
                    for (int i = 0; i < order.Length; i++)
                    {
                        order[i] = cr.Columns[i].Ordinal;
                    }
                    cnst.Add("U"); cnst.Add(cr.ConstraintName); cnst.Add(order); cnst.Add(cr.IsPrimaryKey);
                    cnst.Add(cr.ExtendedProperties);
                }
                else if (t is ForeignKeyConstraint)
                {
                    ForeignKeyConstraint cr = (ForeignKeyConstraint)t;
                    // With all false only a foreign key whose parent and child are both dt is
                    // written; any other leaves cnst empty and is dropped by the Count check
                    // below.
                    if (all || (cr.Table == dt && cr.RelatedTable == dt))
                    {
                        int[] parent = new int[cr.RelatedColumns.Length + 1];
                        // Slot 0 holds the table's index in the DataSet when all is true, else 0;
                        // column ordinals start at slot 1, so the array is one longer than the
                        // column list.
                        parent[0] = all ? dt.DataSet.Tables.IndexOf(cr.RelatedTable) : 0;
                        for (int i = 1; i < parent.Length; i++)
                        {
                            parent[i] = cr.RelatedColumns[i - 1].Ordinal;
                        }
                        int[] ch = new int[cr.Columns.Length + 1];
                        ch[0] = all ? dt.DataSet.Tables.IndexOf(cr.Table) : 0;
                        for (int i = 1; i < ch.Length; i++)
                        {
                            ch[i] = cr.Columns[i - 1].Ordinal;
                        }
                        cnst.Add("F"); cnst.Add(cr.ConstraintName); cnst.Add(parent); cnst.Add(ch);
                        cnst.Add(new int[] { (int)cr.AcceptRejectRule, (int)cr.UpdateRule, (int)cr.DeleteRule });
                        cnst.Add(cr.ExtendedProperties);
                    }
                }
                // A constraint that is neither unique nor a foreign key also leaves cnst empty and
                // is not written.
                if (cnst.Count > 0)
                {
                    arrConstraints.Add(cnst);
                }
            }
            info.AddValue(String.Format(CultureInfo.InvariantCulture, "DataTable_{0}.Constraints", tableIndex), arrConstraints);
        }

        /// <summary>
        /// Writes every column's Expression, including columns that have none, under the per-table,
        /// per-column keys DeserializeExpressionColumns reads.
        /// </summary>
        static internal void SerializeExpressionColumns(DataTable dt, SerializationInfo info, int tableIndex)
        {
            CultureInfo cultInfo = CultureInfo.InvariantCulture;
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                info.AddValue(String.Format(cultInfo, "DataTable_{0}.DataColumn_{1}.Expression", tableIndex, j), dt.Columns[j].Expression);
            }
        }

        /// <summary>
        /// Writes rows column by column. numRecords starts at the row count and grows by one per
        /// Modified row, since such a row stores original and current values as two records; e.g.
        /// rows Unchanged, Modified, Added give 3 rows and 4 records.
        /// </summary>
        static internal void SerializeData(DataTable dt, SerializationInfo info, int tableIndex)
        {
            int numCols = dt.Columns.Count;
            int numRows = dt.Rows.Count;
            int numRecords = numRows;

            Hashtable rowErrors = new Hashtable();
            Hashtable columnErrors = new Hashtable();

            // Three bits per row, all false at first, so Unchanged sets none: Added sets bit 1,
            // Deleted bits 0 and 1, Modified bit 0, the patterns GetRowState decodes.
            BitArray rowStates = new BitArray(numRows * 3, false);

            for (int i = 0; i < numRows; i++)
            {
                int index = (i * 3);

                switch (dt.Rows[i].RowState)
                {
                    case DataRowState.Added:
                        rowStates[index + 1] = true;
                        break;

                    case DataRowState.Deleted:
                        rowStates[index + 0] = true;
                        rowStates[index + 1] = true;
                        break;

                    case DataRowState.Modified:
                        rowStates[index + 0] = true;
                        numRecords++; // position saptial occupied by innactive rows
                        break;

                    case DataRowState.Unchanged:
                        break;

                    case DataRowState.Detached | DataRowState.Unchanged:
                        break;
                }

                DataRow row = dt.Rows[i];
                // A row with errors always gets a rowErrors entry, even when only its columns
                // carry messages; columnErrors stores {ordinals, messages} for its columns in
                // error, keyed by the same row number.
                if (row.HasErrors)
                {
                    rowErrors.Add(i, row.RowError);
                    DataColumn[] colInError = row.GetColumnsInError();
                    if (colInError.Length > 0)
                    {
                        int[] errColOrd = new int[colInError.Length];
                        string[] errors = new string[colInError.Length];
                        for (int j = 0; j < colInError.Length; j++)
                        {
                            errColOrd[j] = colInError[j].Ordinal;
                            errors[j] = row.GetColumnError(colInError[j]);
                        }
                        ArrayList columnError = new ArrayList();
                        columnError.Add(errColOrd); columnError.Add(errors);
                        columnErrors.Add(i, columnError);
                    }
                }
            }

            ArrayList arrRecords = new ArrayList(numCols);
            ArrayList nullBits = new ArrayList(numCols);

            for (int j = 0; j < numCols; j++)
            {
                // Each column gets a typed array of numRecords values plus one null bit per
                // record; a typed array such as int[] cannot hold DBNull, so nulls are flagged in
                // the bits and leave the array's default value in that slot.
                BitArray nullB = new BitArray(numRecords, false);
                DataColumn dc = dt.Columns[j];
                Type type = dc.DataType;
                // Guid, byte[], char[], Type and Uri columns use an object[]; every other DataType
                // gets an array of exactly that type.
                if (type == typeof(Guid) || type == typeof(byte[]) || type == typeof(char[])
                       || type == typeof(Type) || type == typeof(Uri))
                {
                    type = typeof(object);
                }
                Array colArray = Array.CreateInstance(type, numRecords);

                int rowIndex = 0;
                int recordIndex = 0;
                while (rowIndex < numRows)
                {
                    DataRow row = dt.Rows[rowIndex];
                    // Default gives the current values of Added and Unchanged rows. A Modified row
                    // first writes its Original values and advances recordIndex, then its Current
                    // ones. A Deleted row has no current version to read, so its Original values
                    // are written.
                    DataRowVersion rowVersion = DataRowVersion.Default;
                    if (row.RowState == DataRowState.Modified)
                    {
                        if (row.IsNull(dc, DataRowVersion.Original))
                        {
                            nullB[recordIndex] = true;
                        }
                        else
                        {
                            colArray.SetValue(row[j, DataRowVersion.Original], recordIndex);
                        }
                        recordIndex++;
                        rowVersion = DataRowVersion.Current;
                    }
                    else if (row.RowState == DataRowState.Deleted)
                    {
                        rowVersion = DataRowVersion.Original;
                    }

                    if (row.IsNull(dc, rowVersion))
                    {
                        nullB[recordIndex] = true;
                    }
                    else
                    {
                        colArray.SetValue(row[j, rowVersion], recordIndex);
                    }
                    rowIndex++;
                    recordIndex++;
                }
                arrRecords.Add(colArray);
                nullBits.Add(nullB);
            }

            string prefix = "DataTable_" + tableIndex;
            // Rows.Count and Records.Count are written, but DeserializeData takes the record count
            // from the arrays' length instead.
            info.AddValue(prefix + ".Rows.Count", numRows);
            info.AddValue(prefix + ".Records.Count", numRecords);
            info.AddValue(prefix + ".RowStates", rowStates);
            info.AddValue(prefix + ".Records", arrRecords);
            info.AddValue(prefix + ".NullBits", nullBits);
            info.AddValue(prefix + ".RowErrors", rowErrors);
            info.AddValue(prefix + ".ColumnErrors", columnErrors);
        }
    }
}
