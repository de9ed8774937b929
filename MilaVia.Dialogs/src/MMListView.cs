using System;
using System.Windows.Forms;

namespace MilaVia.Dialogs
{
	/// <summary>
	/// Summary description for MMListView.
	/// </summary>
	public class MMListView : System.Windows.Forms.ListView
	{
		private int sortIndex;
		private MMListviewSorter  mmListViewSorter = new MMListviewSorter();
		private bool sortAsc = true;

		public MMListView() 
		{
			AllowColumnReorder = true;
			ListViewItemSorter = mmListViewSorter;
		}

		public int SortIndex
		{
			get{ return sortIndex;}
			set
			{
				sortIndex = value;
				DoSort();
			}
		}

		public bool SortAsc
		{
			get{ return sortAsc;}
			set
			{
				sortAsc = value;
				DoSort();
			}
		}

		private void DoSort()
		{
			// An index at or past the column count is stored but sorts nothing.
			if (SortIndex<Columns.Count)
			{
				mmListViewSorter.SortColumn =SortIndex;
				if (SortAsc) mmListViewSorter.Order = SortOrder.Ascending; else mmListViewSorter.Order = SortOrder.Descending;
				Sort();
			}
		}

		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			base.OnColumnClick (e);
			if (e!=null)
			{
				// Clicking the current sort column flips the order. Another column becomes the
				// sort column and keeps the current order.
				if (e.Column == SortIndex) 
				{
					SortAsc = !SortAsc; 
					return;
				}
				SortIndex = e.Column; 
			}
		}
	}
    // Implements the manual sorting of items by columns.
    #region MMListviewSorter
      
    public class MMListviewSorter : System.Collections.IComparer
    {
        private int ColumnToSort;
        private SortOrder OrderOfSort;
        private System.Collections.CaseInsensitiveComparer ObjectCompare;

        // Class constructor.  Initializes various elements
        public MMListviewSorter()
        {
            // Initialize the column to '0'
            ColumnToSort = 0;

            // Initialize the sort order to 'none'
            OrderOfSort = SortOrder.None;

            // Initialize the CaseInsensitiveComparer object
            ObjectCompare = new System.Collections.CaseInsensitiveComparer();
        }

        // This method is inherited from the IComparer interface. It 
        // compares the two objects passed using a case
        // insensitive comparison.
	    //
        // x: First object to be compared
        // y: Second object to be compared
        //
        // The result of the comparison. "0" if equal,
        // negative if 'x' is less than 'y' and
        // positive if 'x' is greater than 'y'
        public int Compare(object x, object y)
        {
            int compareResult;
            ListViewItem listviewX, listviewY;

            // Cast the objects to be compared to ListViewItem objects
            listviewX = (ListViewItem)x;
            listviewY = (ListViewItem)y;

            // Compare the two items
            compareResult = ObjectCompare.Compare(listviewX.SubItems[ColumnToSort].Text, listviewY.SubItems[ColumnToSort].Text);

            // Calculate correct return value based on object comparison
            if (OrderOfSort == SortOrder.Ascending)
            {
                // Ascending sort is selected,
                // return normal result of compare operation
                return compareResult;
            }
            else if (OrderOfSort == SortOrder.Descending)
            {
                // Descending sort is selected,
                // return negative result of compare operation
                return (-compareResult);
            }
            else
            {
                // Return '0' to indicate that they are equal
                return 0;
            }
        }

        // Gets or sets the number of the column to which to
        // apply the sorting operation
        public int SortColumn
        {
            set
            {
                ColumnToSort = value;
            }
            get
            {
                return ColumnToSort;
            }
        }

        // Gets or sets the order of sorting to apply
        public SortOrder Order
        {
            set
            {
                OrderOfSort = value;
            }
            get
            {
                return OrderOfSort;
            }
        }
    }
    #endregion /* MMListviewSorter */
}
