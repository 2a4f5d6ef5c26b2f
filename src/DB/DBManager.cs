/*
 * Loads one CSV table per row class from resources and fills a new object for each line. Header
 * names are matched to public fields by reflection, and cells are converted to each field's type.
 * Each loaded table is cached per type, so later calls return the same list instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using ReadWriteCsv;
using UnityEngine;

namespace DB
{
    /// <summary>
    /// 数据表：$DB/Csv/表名.csv，第一行为字段名
    /// </summary>
    public class DBManager
    {
        /// <summary>
        /// Maps each row type to its boxed List of that type; only tables that loaded are stored.
        /// </summary>
        private static Dictionary<Type, object> m_DataDic = new Dictionary<Type, object>();

        /// <summary>
        /// 表中所有行，按文件顺序。表读不到时返回空表，下次再读。
        /// </summary>
        public static List<T> GetDataList<T>() where T : class, new()
        {
            if (m_DataDic.ContainsKey(typeof(T)))
            {
                return (List<T>)m_DataDic[typeof(T)];
            }

            List<T> list = new List<T>();
            // The file name comes from the class name; for example, a table of DBGun rows is read
            // from PATH_DB_CSV + "DBGun.csv".
            TextAsset text = FrameworkManager<ResourceManager>.Instance.LoadResource<TextAsset>(Global.Path.PATH_DB_CSV + typeof(T).Name + ".csv");
            if (text == null)
            {
                return list;
            }
            using (CsvFileReader reader = new CsvFileReader(new MemoryStream(text.bytes)))
            {
                // One row object is reused for the header and for every line.
                CsvRow row = new CsvRow();
                reader.ReadRow(row);
                // Columns are matched by header name; an unknown column is skipped.
                FieldInfo[] fields = new FieldInfo[row.Count];
                for (int i = 0; i < row.Count; i++)
                {
                    // GetField finds public fields only, by their exact case-sensitive name.
                    fields[i] = typeof(T).GetField(row[i].Trim());
                }
                // A row may be shorter than the header; an empty cell leaves the field at its default.
                while (reader.ReadRow(row))
                {
                    T item = new T();
                    for (int i = 0; i < row.Count && i < fields.Length; i++)
                    {
                        if (fields[i] != null && row[i] != string.Empty)
                        {
                            // The invariant culture makes "1.5" parse as 1.5 on any device locale.
                            // A cell that can't be converted throws, and the whole load fails.
                            fields[i].SetValue(item, Convert.ChangeType(row[i], fields[i].FieldType, CultureInfo.InvariantCulture));
                        }
                    }
                    list.Add(item);
                }
            }
            m_DataDic.Add(typeof(T), list);
            return list;
        }
    }
}
