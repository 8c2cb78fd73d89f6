using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Linq;
using Caliburn.Micro;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// Property changes as observables, and observables that raise property changes.
    /// </summary>
    public static class PropertyChangeExtensions
    {
        /// <summary>
        /// The property's new value each time the source says it changed.
        /// </summary>
        public static IObservable<TProperty> OnPropertyChanges<TSource, TProperty>(this TSource source, Expression<Func<TSource, TProperty>> property)
            where TSource : INotifyPropertyChanged
        {
            string propertyName = property.GetMemberInfo().Name;
            Func<TSource, TProperty> getValue = property.Compile();

            return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                    handler => source.PropertyChanged += handler,
                    handler => source.PropertyChanged -= handler)
                .Where(change => string.IsNullOrEmpty(change.EventArgs.PropertyName) || change.EventArgs.PropertyName == propertyName)
                .Select(_ => getValue(source));
        }

        /// <summary>
        /// Raises a change of the target's properties each time the source gives a value.
        /// </summary>
        public static IDisposable NotifyPropertyChanges<T>(this IObservable<T> source, INotifyPropertyChangedEx target, params Expression<Func<object>>[] properties)
        {
            return source.Subscribe(_ =>
            {
                foreach (var property in properties)
                {
                    target.NotifyOfPropertyChange(property.GetMemberInfo().Name);
                }
            });
        }
    }
}
