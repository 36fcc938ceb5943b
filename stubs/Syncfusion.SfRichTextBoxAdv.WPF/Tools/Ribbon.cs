// Stand-in for Syncfusion's WPF controls: the ribbon with its tabs, bars, buttons and combo box.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>Size of a ribbon control: Large is a tall button, Small a one-line one.</summary>
    public enum SizeForm
    {
        Large,
        Small
    }

    /// <summary>A TabControl whose tabs are RibbonTabs.</summary>
    public class Ribbon : TabControl
    {
    }

    /// <summary>A ribbon tab: Caption is its header, IsChecked selects it, its children sit in a row.</summary>
    [ContentProperty("Items")]
    public class RibbonTab : TabItem
    {
        private readonly StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonTab()
        {
            Content = panel;
        }

        public string Caption
        {
            get { return Header as string; }
            set { Header = value; }
        }

        public bool IsChecked
        {
            get { return IsSelected; }
            set { IsSelected = value; }
        }

        /// <summary>The children written inside the tab (logical children of its row panel).</summary>
        public UIElementCollection Items
        {
            get { return panel.Children; }
        }
    }

    /// <summary>A group box: the Header above a row of the controls it holds.</summary>
    [ContentProperty("Items")]
    public class RibbonBar : GroupBox
    {
        private readonly StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonBar()
        {
            Content = panel;
            Margin = new Thickness(2);
        }

        /// <summary>The children written inside the bar (logical children of its row panel).</summary>
        public UIElementCollection Items
        {
            get { return panel.Children; }
        }
    }

    /// <summary>A Button showing its Label; SizeForm picks a tall or a one-line size.</summary>
    public class RibbonButton : Button
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label", typeof(string), typeof(RibbonButton),
            new PropertyMetadata(null, (d, e) => ((RibbonButton)d).Content = e.NewValue));

        private SizeForm sizeForm;

        public RibbonButton()
        {
            Margin = new Thickness(2);
            SizeForm = SizeForm.Small;
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public SizeForm SizeForm
        {
            get { return sizeForm; }
            set { sizeForm = value; RibbonLayout.Apply(this, value); }
        }
    }

    /// <summary>A plain ComboBox, centred in its bar.</summary>
    public class RibbonComboBox : ComboBox
    {
        public RibbonComboBox()
        {
            Margin = new Thickness(2);
            VerticalAlignment = VerticalAlignment.Center;
        }
    }

    internal static class RibbonLayout
    {
        /// <summary>Large controls fill the bar's height; small ones are one line, centred.</summary>
        internal static void Apply(Control control, SizeForm form)
        {
            bool large = form == SizeForm.Large;
            control.MinWidth = large ? 48 : 0;
            control.MinHeight = large ? 60 : 22;
            control.VerticalAlignment = large ? VerticalAlignment.Stretch : VerticalAlignment.Center;
        }
    }
}
