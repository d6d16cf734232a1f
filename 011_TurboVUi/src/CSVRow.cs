/*
 * Splits one text line into trimmed fields on commas outside double quotes and stores them in
 * Fields. Quote characters only switch quoting on or off and never appear in a field.
 */
using System;
using System.Collections.Generic;
namespace TurboVUi
{
    public class CSVRow
    {
        private string[] _fields;
        public string[] Fields
        {
            get { return this._fields; }
            private set { this._fields = value; }
        }
        public CSVRow(string data)
        {
            bool bInQuote = false;
            List<string> strFields = new List<string>();
            string strTempField = "";
            for (int i = 0; i < data.Length; i++)
            {
                char c = data[i];
                if (c == '\"')
                {
                    // Example: a, "b,c" ,d yields a, b,c and d.
                    bInQuote = !bInQuote;
                }
                else if (c == ',' && bInQuote == false)
                {
                    strFields.Add(strTempField.Trim());
                    strTempField = "";
                }
                else
                {
                    strTempField += c;
                }
            }
            // Adds the last field, so empty input still yields one empty field.
            strFields.Add(strTempField.Trim());
            this.Fields = strFields.ToArray();
        }
    }
}
