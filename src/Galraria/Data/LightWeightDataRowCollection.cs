/*
 * LightWeightDataRowCollection copies up to a fixed number of rows from a data reader into an
 * in-memory two-dimensional array, then disposes the reader. Rows can then be read by row and
 * column index, or by column name. CreateInstance is the only way to build one. It checks the
 * reader, sizes the array as maxRowsCount rows by the field count, and records in Count how many
 * rows were actually read. GetOrdinal searches a list of column names, and values can be
 * overwritten in place through SetValue or the indexers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.SessionState;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Xml.XPath;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Data.Common;


namespace Galraria.Data
{
    public class LightWeightDataRowCollection
    {
        /// <summary>
        /// The private constructor forces every instance through CreateInstance.
        /// </summary>
        private LightWeightDataRowCollection()
        {
        }

        /// <summary>
        /// A row index at or above Count but below the allocated capacity returns null, not an
        /// error. Indices past the capacity throw IndexOutOfRangeException from the array.
        /// </summary>
        public object this[int i, int j]
        {
            get
            {
                return this.GetValue(i, j);
            }
            set
            {
                this.SetValue(i, j, value);
            }
        }

        /// <summary>
        /// The name is resolved with GetOrdinal first, so an unknown name throws before any row is
        /// touched.
        /// </summary>
        public object this[int i, string columnName]
        {
            get
            {
                return this.GetValue(i, this.GetOrdinal(columnName));
            }
            set
            {
                this.SetValue(i, this.GetOrdinal(columnName), value);
            }
        }

        public int FieldCount
        {
            get
            {
                return this.mFieldCount;
            }
        }

        public int Count
        {
            get
            {
                return this.mCount;
            }
        }

        /// <summary>
        /// A null reader throws ArgumentNullException, a maxRowsCount of zero or less throws
        /// ArgumentOutOfRangeException, and a closed reader throws InvalidOperationException. A
        /// reader with no fields returns null and is not disposed.
        /// </summary>
        public static LightWeightDataRowCollection CreateInstance(IDataReader dr, int maxRowsCount)
        {
            if (dr == null)
            {
                throw new ArgumentNullException();
            }
            if (maxRowsCount <= 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (dr.IsClosed)
            {
                throw new InvalidOperationException();
            }
            int fieldCount = dr.FieldCount;
            LightWeightDataRowCollection result;
            if (fieldCount <= 0)
            {
                result = null;
            }
            else
            {
                LightWeightDataRowCollection collection = new LightWeightDataRowCollection();
                // Storage for all maxRowsCount rows is allocated up front. With maxRowsCount 2 and
                // a query that yields one row, Count is 1 and the second row's slots stay null.
                collection.mDepository = new object[maxRowsCount, fieldCount];
                collection.mCount = 0;
                collection.mFieldCount = fieldCount;
                collection.mArrayList = new ArrayList(fieldCount);
                // The using block disposes the reader even when reading fails. It disposes only
                // the reader, not its connection.
                using (dr)
                {
                    for (int i = 0; i < maxRowsCount; i++)
                    {
                        if (!dr.Read())
                        {
                            break;
                        }
                        for (int j = 0; j < fieldCount; j++)
                        {
                            // Values are stored exactly as the reader returns them, so a database
                            // NULL is kept as DBNull.
                            collection.mDepository[i, j] = dr[j];
                            // Names are appended again for every row read. The first fieldCount
                            // entries hold the column order, which is what GetName and GetOrdinal
                            // rely on.
                            collection.mArrayList.Add(dr.GetName(j));
                        }
                        // Count is raised only after a whole row has been copied. Reading stops at
                        // the first failed Read or at maxRowsCount.
                        collection.mCount = i + 1;
                    }
                }
                result = collection;
            }
            return result;
        }

        public object GetValue(int rowIndex, int colIndex)
        {
            return this.mDepository[rowIndex, colIndex];
        }

        public void SetValue(int rowIndex, int colIndex, object value)
        {
            this.mDepository[rowIndex, colIndex] = value;
        }

        public string GetName(int colIndex)
        {
            return (string)this.mArrayList[colIndex];
        }

        public int GetOrdinal(string name)
        {
            // IndexOf compares the name exactly, with case counted, and returns the first match.
            // When no row was read the list is empty, so every name throws
            // IndexOutOfRangeException.
            int ordinal = this.mArrayList.IndexOf(name);
            if (-1 == ordinal)
            {
                throw new IndexOutOfRangeException();
            }
            return ordinal;
        }

        private object[,] mDepository;

        private int mFieldCount = 0;

        private int mCount = 0;

        private ArrayList mArrayList;
    }
}
