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
        private LightWeightDataRowCollection()
        {
        }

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

        public static LightWeightDataRowCollection CreateInstance(IDataReader dr, int maxRowsCount)
        {
            bool flag = dr == null;
            if (flag)
            {
                throw new ArgumentNullException();
            }
            bool flag2 = maxRowsCount <= 0;
            if (flag2)
            {
                throw new ArgumentOutOfRangeException();
            }
            bool isClosed = dr.IsClosed;
            if (isClosed)
            {
                throw new InvalidOperationException();
            }
            int fieldCount = dr.FieldCount;
            bool flag3 = fieldCount <= 0;
            LightWeightDataRowCollection result;
            if (flag3)
            {
                result = null;
            }
            else
            {
                LightWeightDataRowCollection lightWeightDataRowCollection = new LightWeightDataRowCollection();
                lightWeightDataRowCollection.mDepository = new object[maxRowsCount, fieldCount];
                lightWeightDataRowCollection.mCount = 0;
                lightWeightDataRowCollection.mFieldCount = fieldCount;
                lightWeightDataRowCollection.mArrayList = new ArrayList(fieldCount);
                using (dr)
                {
                    int num;
                    for (int i = 0; i < maxRowsCount; i = num + 1)
                    {
                        bool flag4 = !dr.Read();
                        if (flag4)
                        {
                            break;
                        }
                        for (int j = 0; j < fieldCount; j = num + 1)
                        {
                            lightWeightDataRowCollection.mDepository[i, j] = dr[j];
                            lightWeightDataRowCollection.mArrayList.Add(dr.GetName(j));
                            num = j;
                        }
                        lightWeightDataRowCollection.mCount = i + 1;
                        num = i;
                    }
                }
                result = lightWeightDataRowCollection;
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
            int num = this.mArrayList.IndexOf(name);
            bool flag = -1 == num;
            if (flag)
            {
                throw new IndexOutOfRangeException();
            }
            return num;
        }

        private object[,] mDepository;

        private int mFieldCount = 0;

        private int mCount = 0;

        private ArrayList mArrayList;
    }
}
