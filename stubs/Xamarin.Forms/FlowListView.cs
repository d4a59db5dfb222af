// Stand-in for DLToolkit.Forms.Controls.FlowListView (not served here): a ListView whose rows are FlowItemsSource's
// items shown through FlowColumnTemplate; FlowPerformTap raises FlowItemTapped, as a touch on a row does.
using System;
using System.Collections;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public enum FlowColumnExpand { None, First, Last, Proportional, ProportionalFirst, ProportionalLast, Both }

    public class FlowListView : ListView
    {
        public IList FlowItemsSource { get; set; }
        public int FlowColumnCount { get; set; } = 1;
        public DataTemplate FlowColumnTemplate { get; set; }
        public bool FlowUseAbsoluteLayoutInternally { get; set; }
        public Color FlowRowBackgroundColor { get; set; }
        public FlowColumnExpand FlowColumnExpand { get; set; }
        public event EventHandler<ItemTappedEventArgs> FlowItemTapped;

        /// <summary>
        /// This raises only the event; the toolkit also runs FlowItemTappedCommand.
        /// </summary>
        public void FlowPerformTap(object sender, object item) => FlowItemTapped?.Invoke(sender, new ItemTappedEventArgs(null, item));
    }
}
