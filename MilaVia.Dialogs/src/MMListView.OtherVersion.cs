/*
 * ListView that sorts through an MMListviewSorter by the column in SortIndex and the direction in
 * SortAsc. Changing either re-sorts at once, and header clicks update them. No sort happens while
 * SortIndex is not below Columns.Count, e.g. before columns are added.
 */
using System;
using System.Windows.Forms;

namespace MilaVia.Dialogs
{
	public class MMListView : ListView
	{
		private int sortIndex = 0;
		private MMListviewSorter mmListViewSorter = new MMListviewSorter();
		private bool sortAsc = true;

		public MMListView()
		{
			AllowColumnReorder = true;
			ListViewItemSorter = mmListViewSorter;
		}

		public int SortIndex
		{
			get
			{   
				return sortIndex;
			}   
			set
			{   
				sortIndex = value;
				DoSort();
			}   
		}   

		public bool SortAsc
		{
			get
			{   
				return sortAsc;
			}   
			set
			{   
				sortAsc = value;
				DoSort();
			}   
		}   

		private void DoSort()
		{
			if (SortIndex < Columns.Count)
			{
				mmListViewSorter.SortColumn = SortIndex;
				if (SortAsc) 
					mmListViewSorter.Order = SortOrder.Ascending;
				else
					mmListViewSorter.Order = SortOrder.Descending;
				Sort();
			}
		}

		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			base.OnColumnClick (e);
			if (e !=  null)
			{
				// Clicking the current sort column flips the direction; clicking another column
				// makes it the sort column and keeps the current direction.
				if (e.Column == SortIndex)
				{
					SortAsc = !SortAsc;
				}
				else
					SortIndex = e.Column;
			}
		}
	}
}
