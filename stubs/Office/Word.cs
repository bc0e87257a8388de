// Stand-in for Word's object model (Microsoft.Office.Interop.Word), which is not here: a
// document that receives tables, with only the members the add-in calls.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    public class ApplicationClass
    {
        private readonly Documents m_Documents = new Documents();

        public bool Visible { get; set; }

        public Documents Documents
        {
            get { return this.m_Documents; }
        }
    }

    public class Documents : List<Document>
    {
        /// <summary>
        /// All four arguments are ignored; Word would apply the template and visibility they give.
        /// </summary>
        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            Document document = new Document();
            this.Add(document);
            return document;
        }
    }

    public class Document
    {
        private readonly Tables m_Tables = new Tables();

        public Tables Tables
        {
            get { return this.m_Tables; }
        }

        public bool Active { get; private set; }

        public Range Range(ref object Start, ref object End)
        {
            return new Range((int)Start, (int)End);
        }

        public void Activate()
        {
            this.Active = true;
        }
    }

    public class Range
    {
        public Range(int start, int end)
        {
            this.Start = start;
            this.End = end;
        }

        public int Start { get; private set; }

        public int End { get; private set; }
    }

    /// <summary>The document's tables, numbered from 1.</summary>
    public class Tables
    {
        private readonly List<Table> m_Tables = new List<Table>();

        public int Count
        {
            get { return this.m_Tables.Count; }
        }

        public Table this[int index]
        {
            get { return this.m_Tables[index - 1]; }
        }

        /// <summary>
        /// The range and both behavior arguments are ignored, and each new table is inserted first
        /// so that Tables[1] is the latest; Word numbers tables by their place in the document.
        /// </summary>
        public Table Add(Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior)
        {
            Table table = new Table(NumRows, NumColumns);
            this.m_Tables.Insert(0, table);
            return table;
        }
    }

    public class Table
    {
        public Table(int rows, int columns)
        {
            this.Rows = rows;
            this.Columns = columns;
        }

        public int Rows { get; private set; }

        public int Columns { get; private set; }

        public Cell Cell(int Row, int Column)
        {
            if (Row < 1 || Row > this.Rows || Column < 1 || Column > this.Columns)
            {
                throw new System.ArgumentOutOfRangeException("Row");
            }
            return new Cell(Row, Column);
        }
    }

    public class Cell
    {
        public Cell(int row, int column)
        {
            this.RowIndex = row;
            this.ColumnIndex = column;
        }

        public int RowIndex { get; private set; }

        public int ColumnIndex { get; private set; }
    }
}
