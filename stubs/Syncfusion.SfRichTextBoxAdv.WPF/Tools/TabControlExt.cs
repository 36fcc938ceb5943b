// Stand-in for Syncfusion's WPF controls: a tab control that reports changes of the selected tab.
using System;
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>A TabControl that raises SelectedItemChangedEvent when its selected tab changes.</summary>
    public class TabControlExt : TabControl
    {
        public event EventHandler<SelectedItemChangedEventArgs> SelectedItemChangedEvent;

        // Called only for this control's own selection, not for selectors bubbling up from the tabs.
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectedItemChangedEvent?.Invoke(this, new SelectedItemChangedEventArgs());
        }
    }

    /// <summary>A plain TabItem.</summary>
    public class TabItemExt : TabItem
    {
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
    }
}
