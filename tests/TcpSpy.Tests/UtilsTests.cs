/*
 * Checks two database helpers: quoting doubles embedded apostrophes and wraps the text in single
 * quotes, and filling a row copies properties into columns of the same name.
 */
using System.Data;
using Daldevel.Utils;
using Xunit;

namespace TcpSpy.Tests
{
    public class UtilsTests
    {
        private class Row
        {
            /// <summary>
            /// No column has this name, so filling must skip it rather than fail.
            /// </summary>
            public string Unmapped { get { return "x"; } }
            public string Name { get { return "O'Brien"; } }
        }

        [Fact]
        public void DatabaseHelpersQuoteTextAndFillEveryMatchingColumn()
        {
            Assert.Equal("'O''Brien'", StringUtils.QuoteDBString("O'Brien"));

            DataTable lTable = new DataTable();
            lTable.Columns.Add("Name", typeof(string));
            DataRow lRow = lTable.NewRow();
            DataSetUtils.FillDataRowFromObject(typeof(Row), lRow, new Row());
            Assert.Equal("O'Brien", lRow["Name"]);
        }
    }
}
