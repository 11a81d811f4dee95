// Stand-in for the phone's Silverlight runtime (not the product): bindings are kept but not
// evaluated; CollectionViewSource really filters and sorts its source.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace System.ComponentModel
{
    public struct SortDescription
    {
        public SortDescription(string propertyName, ListSortDirection direction) : this()
        {
            PropertyName = propertyName;
            Direction = direction;
        }

        public string PropertyName { get; set; }
        public ListSortDirection Direction { get; set; }
    }

    public interface ICollectionView : IEnumerable
    {
        void Refresh();
    }

    public static class DesignerProperties
    {
        public static bool IsInDesignTool
        {
            get { return false; }
        }
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public PropertyPath Path { get; set; }
        public object Source { get; set; }
    }

    public class BindingExpression
    {
        /// <summary>
        /// Does nothing, since no binding is evaluated. In Silverlight it writes the target's value
        /// back to the source.
        /// </summary>
        public void UpdateSource() { }
    }

    public class FilterEventArgs : EventArgs
    {
        internal FilterEventArgs(object item) { Item = item; Accepted = true; }

        public object Item { get; private set; }
        public bool Accepted { get; set; }
    }

    public delegate void FilterEventHandler(object sender, FilterEventArgs e);

    public class CollectionViewSource
    {
        private readonly SortDescriptionCollection _sortDescriptions = new SortDescriptionCollection();
        private object _source;
        private CollectionView _view;

        public event FilterEventHandler Filter;

        public SortDescriptionCollection SortDescriptions { get { return _sortDescriptions; } }

        public object Source
        {
            get { return _source; }
            set
            {
                _source = value;
                _view = new CollectionView(this);
                var notifying = value as INotifyCollectionChanged;
                var view = _view;
                if (notifying != null)
                    notifying.CollectionChanged += (sender, e) => view.Refresh();
            }
        }

        public ICollectionView View { get { return _view; } }

        internal List<object> Read()
        {
            var items = ((IEnumerable)_source ?? new object[0]).Cast<object>().Where(Accepts).ToList();
            IOrderedEnumerable<object> sorted = null;
            foreach (var sort in _sortDescriptions)
            {
                Func<object, object> key = item => item == null ? null : item.GetType().GetProperty(sort.PropertyName).GetValue(item, null);
                var descending = sort.Direction == ListSortDirection.Descending;
                if (sorted == null)
                    sorted = descending ? items.OrderByDescending(key, Comparer<object>.Default) : items.OrderBy(key, Comparer<object>.Default);
                else
                    sorted = descending ? sorted.ThenByDescending(key, Comparer<object>.Default) : sorted.ThenBy(key, Comparer<object>.Default);
            }
            return sorted != null ? sorted.ToList() : items;
        }

        private bool Accepts(object item)
        {
            if (Filter == null)
                return true;
            var e = new FilterEventArgs(item);
            Filter(this, e);
            return e.Accepted;
        }
    }

    public class SortDescriptionCollection : Collection<SortDescription> { }

    /// <summary>A snapshot of the source, filtered and sorted, read again by Refresh.</summary>
    internal class CollectionView : ICollectionView
    {
        private readonly CollectionViewSource _owner;
        private List<object> _items;

        public CollectionView(CollectionViewSource owner) { _owner = owner; }

        /// <summary>
        /// Changing SortDescriptions does not refresh the view here, unlike Silverlight. It stays
        /// as last read until Refresh or a change of a notifying source.
        /// </summary>
        public void Refresh() { _items = _owner.Read(); }

        public IEnumerator GetEnumerator()
        {
            if (_items == null)
                Refresh();
            return _items.GetEnumerator();
        }
    }
}
