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
}
