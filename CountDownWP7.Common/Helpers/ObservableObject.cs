/*
 * Base class that raises PropertyChanged from a name string or from a lambda such as () => Title.
 * Both overloads copy the event to a local first, so a handler removed after the null check is not
 * invoked as null.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace CountDownWP7.Helpers
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var h = PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            // The lambda body must be a direct member access. Any other shape leaves
            // memberExpression null, and the next line then throws.
            var memberExpression = property.Body as MemberExpression;

            var memberInfo = memberExpression.Member;

            var h = PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(memberInfo.Name));
        }
    }
}
