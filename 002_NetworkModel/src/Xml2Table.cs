/*
 * Reads a spreadsheet saved as XML, made of Row and Cell elements in the root's namespace, into a
 * grid of strings, then cuts named tables out of it. A table is found by locating its name in a
 * cell. The names below that cell become row keys and the names to its right become column keys;
 * each list ends at the first empty or missing cell. XmlTable<T> parses the block between them
 * into a typed array that GetValue reads by name.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;
using System.Xml.Linq;
using System.Globalization;

public class Xml2Table {
    public class XmlData
    {
        public string fpath;
        public List<List<string>> data = new List<List<string>>();

        public XmlData(string xml)
        {
            var doc = XDocument.Parse(xml);
			XNamespace ss = doc.Root.Name.Namespace;
			
			foreach (XElement row in doc.Descendants(ss + "Row"))
			{
				// Index is 1-based and may skip rows. For example, Index="5" after two rows adds
				// empty rows 2 and 3, so this row lands at data[4]. A smaller Index adds no
				// padding and the row is still appended.
				int index = row.Attribute(ss+"Index") != null? int.Parse(row.Attribute(ss+"Index").Value) - 1 : data.Count;
				for(int iIndex = data.Count; iIndex < index; iIndex++){
					data.Add(new List<string>());
				}
				List<string> strList = new List<string>();
				foreach(XElement cell in row.Descendants(ss + "Cell"))
				{
					index = cell.Attribute(ss+"Index") != null? int.Parse(cell.Attribute(ss+"Index").Value) - 1 : strList.Count;
					for(int iIndex = strList.Count; iIndex < index; iIndex ++){
						strList.Add (string.Empty);
					}
					// Value joins the text of all nested elements, such as the cell's data child.
					strList.Add(cell.Value.ToString());
				}
				data.Add(strList);
			}
        }
    }

    public static XmlData LoadXmlFromResources(string path)
    {
        var textAsset = ResourcesLoader.Load<TextAsset>(path);
        return new XmlData(textAsset.text);
    }

    public static XmlData LoadXmlFromAsset(TextAsset xml)
    {
        return new XmlData(xml.text);
    }

    public static XmlData LoadXmlFromFile(string path)
    {
        StreamReader titleReader = new System.IO.StreamReader(path);
        return new XmlData(titleReader.ReadToEnd());
    }

    public static XmlData LoadXmlFromString(string content)
    {
        return new XmlData(content);
    }

    public class XmlTableBase
    {
        public string name;
        protected int startRow;
        protected int startColumn;
        public List<string> columNames = new List<string>();
        public List<string> rowNames = new List<string>();

        protected Dictionary<string, int> columMap = new Dictionary<string, int>();
        protected Dictionary<string, int> rowMap = new Dictionary<string, int>();

        public XmlTableBase(XmlData xmlData, string tableName)
        {
            name = tableName;
            var data = xmlData.data;
            startRow = -1; startColumn = -1;
            for (int i = 0; i < data.Count; i++ )
            {
                // The first row, scanning downward, with a cell exactly equal to the name wins,
                // and its leftmost such cell becomes the corner.
                var ci = data[i].IndexOf(name);
                if (ci >= 0)
                {
                    startRow = i;
                    startColumn = ci;
                    break;
                }
            }

            for (int i = startRow + 1; i < data.Count; i++)
            {
                // Row keys stop at the first row that is too short or blank in the name column, so
                // a table ends at its first gap.
                if (data[i].Count <= startColumn) break;
                if (data[i][startColumn] == string.Empty) break;
                var rowName = data[i][startColumn];
                rowNames.Add(rowName);
                // A duplicate row name stays twice in rowNames, while the map points only to its
                // later position.
                rowMap[rowName] = rowNames.Count - 1;
            }

            for (int i = startColumn + 1; i < data[startRow].Count; i++)
            {
                if (data[startRow][i] == string.Empty) break;
                var columName = data[startRow][i];
                columNames.Add(columName);
                columMap[columName] = columNames.Count - 1;
            }
        }

        /// <summary>
        /// The base returns empty; XmlTable&lt;T&gt; overrides this with the value's ToString, so
        /// tables of any T can be read as text through the base type.
        /// </summary>
        public virtual string GetValueStr(string rowName, string columnName)
        {
            return string.Empty;
        }
    }
    public class XmlTable<T> : XmlTableBase
    {
        public T[,] values;

        public XmlTable(XmlData xmlData, string tableName) : base(xmlData, tableName)
        {
            var data = xmlData.data;
            // Cell (i, j) comes from data[startRow+1+i][startColumn+1+j]. For example, a table
            // named at B2 (row 1, column 1) reads its first value from C3.
            values = new T[rowNames.Count, columNames.Count];
            for (int i = 0; i < rowNames.Count; i++)
            {
                for (int j = 0; j < columNames.Count; j++)
                {
                    int rowIndex = startRow + 1 + i;
                    int columnIndex = startColumn + 1 + j;
                    // A row that is too short reads as empty.
                    var str = columnIndex < data[rowIndex].Count? data[rowIndex][columnIndex] : string.Empty;
                    try
                    {
                        values[i, j] = toVal(str);
                    }
                    catch(Exception e)
                    {
                        // A cell that fails to parse, such as an empty cell for int, is logged and
                        // left at default(T), and construction continues.
                        Debug.Log( String.Format( "Exception: for table({1}) value in {2}[{3}] , {4}[{5}]\n\n{0}", e, tableName, rowNames[i], rowIndex,columNames[j], columnIndex ) );
                    }
                }
            }
        }

        /// <summary>
        /// Only string, int and float are parsed; any other T yields default(T). int.Parse uses the
        /// current culture.
        /// </summary>
        T toVal(string s)
        {
            if (typeof(T) == typeof(string))
            {
                return (T)Convert.ChangeType(s, typeof(T));
            }
            else if (typeof(T) == typeof(int))
            {
                return (T)Convert.ChangeType(int.Parse(s), typeof(T));
            }
            else if (typeof(T) == typeof(Single))
            {
                // NumberStyles.Any allows signs, thousands separators and exponents; the sheet
                // writes numbers with a decimal point whatever the machine's culture.
                return (T)Convert.ChangeType(Single.Parse(s, NumberStyles.Any, CultureInfo.InvariantCulture), typeof(T));
            }
            return default(T);
        }

        public bool HasRow(string rowName)
        {
            return rowMap.ContainsKey(rowName);
        }

        public bool HasColumn(string columnName)
        {
            return columMap.ContainsKey(columnName);
        }

        /// <summary>
        /// An unknown name throws KeyNotFoundException, so check HasRow and HasColumn first.
        /// </summary>
        public T GetValue(string rowName, string columnName)
        {
            int r = rowMap[rowName];
            int c = columMap[columnName];
            return values[r, c];
        }

        public override string GetValueStr(string rowName, string columnName)
        {
            return GetValue(rowName, columnName).ToString();
        }
    }

    public static XmlTable<T> GetTable<T>(XmlData data, string tableName) 
    {
        return new XmlTable<T>(data, tableName);
    }
}
