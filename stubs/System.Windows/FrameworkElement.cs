// Stand-in for the phone's Silverlight runtime (not the product): elements, their tree, names,
// inherited DataContext, sizes and the gestures and keys the person gives. Nothing is rendered.
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public struct Size
    {
        public Size(double width, double height) : this() { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height) : this() { X = x; Y = y; Width = width; Height = height; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        public Size NewSize { get; set; }
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class PropertyPath
    {
        public PropertyPath(string path, params object[] pathParameters) { Path = path; }
        public string Path { get; private set; }
    }

    public class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), null);

        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        public Projection Projection { get; set; }
        public Size RenderSize { get; internal set; }

        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event KeyEventHandler KeyDown;

        /// <summary>
        /// Does nothing: no desired size is worked out, unlike Silverlight's layout pass.
        /// </summary>
        public void Measure(Size availableSize)
        {
        }

        public virtual void Arrange(Rect finalRect)
        {
            RenderSize = new Size(finalRect.Width, finalRect.Height);
        }

        internal bool RaiseTap(GestureEventArgs e, bool doubleTap)
        {
            var handler = doubleTap ? DoubleTap : Tap;
            if (handler != null)
                handler(this, e);
            return e.Handled;
        }

        internal void RaiseKeyDown(KeyEventArgs e)
        {
            if (KeyDown != null)
                KeyDown(this, e);
        }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty =
            DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null);

        private readonly Dictionary<DependencyProperty, BindingExpression> _bindings = new Dictionary<DependencyProperty, BindingExpression>();
        private double _width = double.NaN;
        private double _height = double.NaN;
        private ResourceDictionary _resources;
        internal Dictionary<string, object> NameScope;

        public string Name { get; set; }
        public DependencyObject Parent { get; internal set; }

        public object DataContext
        {
            get { return GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        internal override object GetDefaultValue(DependencyProperty dp)
        {
            // DataContext is inherited from the parent where it is not set here.
            var parent = Parent as FrameworkElement;
            if (dp == DataContextProperty && parent != null)
                return parent.DataContext;
            return base.GetDefaultValue(dp);
        }

        public ResourceDictionary Resources
        {
            get { return _resources ?? (_resources = new ResourceDictionary()); }
        }

        public double Width
        {
            get { return _width; }
            set { _width = value; OnSizeChanged(); }
        }

        public double Height
        {
            get { return _height; }
            set { _height = value; OnSizeChanged(); }
        }

        public double ActualWidth
        {
            get { return double.IsNaN(_width) ? RenderSize.Width : _width; }
        }

        public double ActualHeight
        {
            get { return double.IsNaN(_height) ? RenderSize.Height : _height; }
        }

        public event SizeChangedEventHandler SizeChanged;
        public event RoutedEventHandler Loaded;

        public override void Arrange(Rect finalRect)
        {
            base.Arrange(finalRect);
            OnSizeChanged();
            // Each child is given the parent's whole rectangle, and no panel layout is done.
            foreach (var child in LogicalChildren)
                child.Arrange(finalRect);
        }

        /// <summary>
        /// Raised at once on every Width or Height set and on every Arrange, even when the size is
        /// unchanged. Silverlight raises it after layout and only when the size changes.
        /// </summary>
        private void OnSizeChanged()
        {
            if (SizeChanged != null)
                SizeChanged(this, new SizeChangedEventArgs { OriginalSource = this, NewSize = new Size(ActualWidth, ActualHeight) });
        }

        /// <summary>The elements this one holds, in order.</summary>
        internal virtual IEnumerable<FrameworkElement> LogicalChildren
        {
            get { yield break; }
        }

        internal static IEnumerable<FrameworkElement> Single(object child)
        {
            var element = child as FrameworkElement;
            return element != null ? new[] { element } : new FrameworkElement[0];
        }

        internal void Adopt(object child)
        {
            var element = child as FrameworkElement;
            if (element != null)
                element.Parent = this;
        }

        public object FindName(string name)
        {
            for (DependencyObject scope = this; scope != null; scope = (scope as FrameworkElement)?.Parent)
            {
                var element = scope as FrameworkElement;
                object found;
                if (element.NameScope != null && element.NameScope.TryGetValue(name, out found))
                    return found;
            }
            return null;
        }

        public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
        {
            // The binding engine is not rebuilt: the binding is kept, not evaluated.
            var expression = new BindingExpression();
            _bindings[dp] = expression;
            return expression;
        }

        public BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            BindingExpression expression;
            return _bindings.TryGetValue(dp, out expression) ? expression : null;
        }

        internal void RaiseLoaded()
        {
            if (Loaded != null)
                Loaded(this, new RoutedEventArgs { OriginalSource = this });
            foreach (var child in LogicalChildren)
                child.RaiseLoaded();
        }
    }

}

namespace System.Windows.Input
{
    public enum Key { None, Back, Tab, Enter, Escape, Space, Unknown }

    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public class KeyEventArgs : RoutedEventArgs
    {
        public Key Key { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
}
