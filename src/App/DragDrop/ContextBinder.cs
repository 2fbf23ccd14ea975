/*
 * Holds a DataContext that follows an empty binding and, while unwrapping is on, is coerced from a
 * collection to its view's current item. The constructor sets up the binding and turns unwrapping
 * on.
 */
using System.Windows.Data;

namespace App.DragDrop
{
    internal sealed class ContextBinder : System.Windows.Freezable
    {
        public static readonly System.Windows.DependencyProperty ContextProperty = System.Windows.FrameworkElement.DataContextProperty.AddOwner(typeof(ContextBinder), new System.Windows.PropertyMetadata(null, null, CoerceDataContext));

        /// <summary>
        /// Changing this flag does not re-coerce the held value; it only affects values that arrive
        /// later.
        /// </summary>
        private bool unwrapCollections;

        public bool GetUnwrapCollections() {
            return unwrapCollections;
        }

        public void SetUnwrapCollections(bool value) {
            unwrapCollections = value;
        }

        public object DataContext {
            get => GetValue(ContextProperty);
            set => SetValue(ContextProperty, value);
        }


        private static object CoerceDataContext(System.Windows.DependencyObject dependencyObject, object value) {
            ContextBinder binder = dependencyObject as ContextBinder;
            if (binder != null && binder.GetUnwrapCollections()) {
                // When the value has a default collection view, its current item replaces the
                // collection; otherwise the value passes through unchanged.
                System.ComponentModel.ICollectionView collectionView = CollectionViewSource.GetDefaultView(value);
                if (collectionView != null) {
                    return collectionView.CurrentItem;
                }
            }
            return value;
        }

        public ContextBinder() {
            BindingOperations.SetBinding(this, ContextProperty, new Binding());
            SetUnwrapCollections(true);
        }

        protected override System.Windows.Freezable CreateInstanceCore() {
            return new ContextBinder();
        }
    }
}
