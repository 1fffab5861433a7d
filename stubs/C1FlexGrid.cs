// Stand-in for the grid component that the host's views use (C1.Win.C1FlexGrid). It is a plain
// WinForms list, one row a bound item, in which the user selects several rows with the mouse.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public class C1FlexGrid : ListBox
    {
        public C1FlexGrid()
        {
            SelectionMode = SelectionMode.MultiExtended;
            FormattingEnabled = true;
        }

        public RowCollection Rows
        {
            get { return new RowCollection(this); }
        }
    }

    public class RowCollection
    {
        private readonly C1FlexGrid grid;

        public RowCollection(C1FlexGrid grid)
        {
            this.grid = grid;
        }

        /// <summary>
        /// The rows that the user has selected, in the grid's order.
        /// </summary>
        public IEnumerable<Row> Selected
        {
            get { return grid.SelectedItems.Cast<object>().Select(item => new Row(item)).ToList(); }
        }
    }

    public class Row
    {
        public Row(object dataSource)
        {
            DataSource = dataSource;
        }

        public object DataSource { get; private set; }
    }
}
