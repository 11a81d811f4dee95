// Stand-in for the phone's Silverlight runtime (not the product): the controls the project's code and
// views name. They hold their content and raise their events; nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Markup
{
    /// <summary>Names the property that a XAML element's children go into.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }
}

namespace System.Windows.Controls
{
    /// <summary>A list of children that become their owner's.</summary>
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement _owner;

        internal UIElementCollection(FrameworkElement owner) { _owner = owner; }

        protected override void InsertItem(int index, UIElement item)
        {
            _owner.Adopt(item);
            base.InsertItem(index, item);
        }
    }

    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), null);

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        /// <summary>
        /// This stub always returns true and moves no focus, where Silverlight gives the control
        /// focus and returns false when it cannot take it.
        /// </summary>
        public bool Focus()
        {
            return true;
        }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        private object _content;

        public object Content
        {
            get { return _content; }
            set { _content = value; Adopt(value); }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Single(_content); }
        }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        private UIElement _content;

        public UIElement Content
        {
            get { return _content; }
            set { _content = value; Adopt(value); }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Single(_content); }
        }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        private readonly UIElementCollection _children;

        public Panel() { _children = new UIElementCollection(this); }

        public UIElementCollection Children { get { return _children; } }
        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return _children.OfType<FrameworkElement>(); }
        }
    }

    public class Grid : Panel { }
    public class StackPanel : Panel { }

    [ContentProperty("Child")]
    public class Border : FrameworkElement
    {
        private UIElement _child;

        public UIElement Child
        {
            get { return _child; }
            set { _child = value; Adopt(value); }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Single(_child); }
        }
    }

    public class Viewbox : Border { }

    public class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextBlock), null);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata(string.Empty));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }

        internal void RaiseClick()
        {
            if (Click != null)
                Click(this, new RoutedEventArgs { OriginalSource = this });
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }
    }

    /// <summary>Its content is not expanded: the binding engine is not rebuilt.</summary>
    public class DataTemplate
    {
    }

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        private readonly ObservableCollection<object> _items = new ObservableCollection<object>();
        private IEnumerable _itemsSource;

        public ItemsControl()
        {
            _items.CollectionChanged += (sender, e) =>
            {
                if (e.NewItems != null)
                    foreach (var item in e.NewItems)
                        Adopt(item);
            };
        }

        public ObservableCollection<object> Items { get { return _items; } }
        public DataTemplate ItemTemplate { get; set; }

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            // No check is made here, where Silverlight throws when ItemsSource is set while Items
            // still has entries.
            set { _itemsSource = value; OnItemsSourceChanged(); }
        }

        internal virtual void OnItemsSourceChanged() { }

        /// <summary>What the control lists: its ItemsSource where set, else its Items.</summary>
        internal IList<object> ShownItems
        {
            get { return _itemsSource != null ? _itemsSource.Cast<object>().ToList() : _items.ToList(); }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return _items.OfType<FrameworkElement>(); }
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList RemovedItems { get; private set; }
        public IList AddedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class Selector : ItemsControl
    {
        private int _selectedIndex = -1;

        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                var old = SelectedItem;
                _selectedIndex = value;
                var now = SelectedItem;
                // When nothing was or is selected, RemovedItems or AddedItems holds a single null,
                // where Silverlight gives an empty list.
                if (!Equals(old, now) && SelectionChanged != null)
                    SelectionChanged(this, new SelectionChangedEventArgs(new[] { old }, new[] { now }));
            }
        }

        public object SelectedItem
        {
            get
            {
                var items = ShownItems;
                return _selectedIndex >= 0 && _selectedIndex < items.Count ? items[_selectedIndex] : null;
            }
            set { SelectedIndex = ShownItems.IndexOf(value); }
        }

        internal override void OnItemsSourceChanged()
        {
            _selectedIndex = -1;
        }
    }

    public class ListBox : Selector { }
    public class ListBoxItem : ContentControl { }
}
