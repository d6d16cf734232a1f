/*
 * Reads all lines of the file at once and wraps each one, in order, as a CSVRow exposed through
 * Rows. An empty file gives an empty array.
 */
using System.Collections.Generic;
using System.IO;

namespace TurboVUi
{
    public class CSVReader
    {
        public CSVRow[] Rows { get; private set; }

        public CSVReader(string path)
        {
            List<CSVRow> _rows = new List<CSVRow>();

            string[] lines = File.ReadAllLines(path);

            for (int i = 0; i < lines.Length; i++)
            {
                string line;
                line = lines[i];

                _rows.Add(new CSVRow(line));
            }

            this.Rows = _rows.ToArray();
        }
    }
}
