// Stand-in for Syncfusion's WPF controls: drop-down and split buttons that show their content in a popup.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// What DropDownButton and SplitButton share: a Label, a popup showing the Content that
    /// IsDropDownOpen opens and closes, and a SizeForm. The Content stays the button's logical
    /// child, so its Parent is this button and it inherits the DataContext.
    /// </summary>
    public abstract class DropDownButtonBase : ContentControl
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label", typeof(string), typeof(DropDownButtonBase));

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            "IsDropDownOpen", typeof(bool), typeof(DropDownButtonBase), DropDownParts.CreateOpenMetadata());

        private SizeForm sizeForm;

        protected DropDownButtonBase(bool split)
        {
            Template = DropDownParts.CreateTemplate(split);
            Focusable = false; // the inner buttons take the focus
            Margin = new Thickness(2);
            SizeForm = SizeForm.Small;
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public SizeForm SizeForm
        {
            get { return sizeForm; }
            set { sizeForm = value; RibbonLayout.Apply(this, value); }
        }
    }

    /// <summary>A labelled toggle that opens a popup showing the Content.</summary>
    public class DropDownButton : DropDownButtonBase
    {
        public DropDownButton() : base(false)
        {
        }
    }

    /// <summary>
    /// Like DropDownButton, but split: the main part raises Click, the arrow opens the popup.
    /// Not a DropDownButton subclass, so "is DropDownButton" stays false for it.
    /// </summary>
    public class SplitButton : DropDownButtonBase
    {
        /// <summary>Its own event, so button clicks inside the drop-down do not count as Click.</summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            "Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SplitButton));

        public SplitButton() : base(true)
        {
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
        }

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        // A click of the main part becomes this button's Click (sender is the SplitButton);
        // clicks bubbling from the drop-down content are left alone.
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource != null && e.OriginalSource == GetTemplateChild(DropDownParts.MainPart))
            {
                e.Handled = true;
                RaiseEvent(new RoutedEventArgs(ClickEvent, this));
            }
        }
    }

    /// <summary>The template and open/close handling shared by DropDownButton and SplitButton.</summary>
    internal static class DropDownParts
    {
        internal const string MainPart = "PART_Main";
        internal const string TogglePart = "PART_Toggle";

        internal static FrameworkPropertyMetadata CreateOpenMetadata()
        {
            return new FrameworkPropertyMetadata(
                false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsDropDownOpenChanged);
        }

        /// <summary>
        /// Row of [main button (split only)] and a toggle bound to IsDropDownOpen, plus a popup
        /// below them bound to IsDropDownOpen that presents the Content.
        /// </summary>
        internal static ControlTemplate CreateTemplate(bool split)
        {
            var open = new Binding
            {
                Path = new PropertyPath(DropDownButtonBase.IsDropDownOpenProperty),
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay
            };
            var label = new TemplateBindingExtension(DropDownButtonBase.LabelProperty);

            var root = new FrameworkElementFactory(typeof(StackPanel));
            root.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            // The toggle shows "Label ▾", or only "▾" next to the split button's main part.
            var arrow = new FrameworkElementFactory(typeof(StackPanel));
            arrow.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            if (split)
            {
                var main = new FrameworkElementFactory(typeof(Button), MainPart);
                main.SetValue(ContentControl.ContentProperty, label);
                root.AppendChild(main);
            }
            else
            {
                var text = new FrameworkElementFactory(typeof(TextBlock));
                text.SetValue(TextBlock.TextProperty, label);
                text.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 4, 0));
                arrow.AppendChild(text);
            }
            var glyph = new FrameworkElementFactory(typeof(TextBlock));
            glyph.SetValue(TextBlock.TextProperty, "\u25BE");
            arrow.AppendChild(glyph);

            var toggle = new FrameworkElementFactory(typeof(ToggleButton), TogglePart);
            toggle.SetBinding(ToggleButton.IsCheckedProperty, open);
            toggle.AppendChild(arrow);
            root.AppendChild(toggle);

            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentControl.ContentProperty));
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, SystemColors.WindowBrush);
            border.SetValue(Border.BorderBrushProperty, Brushes.Gray);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            border.SetValue(Border.PaddingProperty, new Thickness(2));
            border.AppendChild(presenter);

            // Placed relative to its parent, the row; StaysOpen=false closes it on outside clicks.
            var popup = new FrameworkElementFactory(typeof(Popup));
            popup.SetBinding(Popup.IsOpenProperty, open);
            popup.SetValue(Popup.StaysOpenProperty, false);
            popup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
            popup.AppendChild(border);
            root.AppendChild(popup);

            return new ControlTemplate { VisualTree = root };
        }

        // While open, the toggle ignores the mouse: a click on it then only closes the popup
        // (StaysOpen=false) instead of closing and at once reopening it.
        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (Control)d;
            var toggle = control.Template?.FindName(TogglePart, control) as UIElement;
            if (toggle != null)
            {
                toggle.IsHitTestVisible = !(bool)e.NewValue;
            }
        }
    }
}
