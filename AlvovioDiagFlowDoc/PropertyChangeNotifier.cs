/*
 * Watches one property of a dependency object and raises a plain event when it changes. The
 * constructor binds its own Value property one-way to the given path on the source, so WPF pushes
 * each new source value into Value. The Value change callback then raises ValueChanged with the
 * notifier as sender. Dispose clears that binding, after which source changes no longer reach
 * Value or the event.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Alvovio.Diag.Framework
{
    public sealed class PropertyChangeNotifier : DependencyObject, IDisposable
    {
        #region Fields
        /// <summary>
        /// The metadata callback is the only place ValueChanged is raised, and it runs whenever
        /// Value changes, whether through the binding or the setter.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(PropertyChangeNotifier), new FrameworkPropertyMetadata(null, OnPropertyChanged));
        /// <summary>
        /// Held weakly for PropertySource; the binding set below keeps its own reference to the
        /// source through Binding.Source.
        /// </summary>
        private WeakReference _propertySource;
        #endregion
        #region Events
        public event EventHandler ValueChanged;
        #endregion
        #region Constructors
        public PropertyChangeNotifier(DependencyObject propertySource, string path) : this(propertySource, new PropertyPath(path))
        {
        }
        public PropertyChangeNotifier(DependencyObject propertySource, DependencyProperty property) : this(propertySource, new PropertyPath(property))
        {
        }
        public PropertyChangeNotifier(DependencyObject propertySource, PropertyPath property)
        {
            if (propertySource == null)
            {
                throw new ArgumentNullException("propertySource");
            }

            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            _propertySource = new WeakReference(propertySource);

            var binding = new Binding();
            binding.Path = property;
            binding.Mode = BindingMode.OneWay;
            binding.Source = propertySource;
            // Setting the binding may already set Value from the source before any handler can
            // subscribe, so that first value raises no visible event.
            BindingOperations.SetBinding(this, PropertyChangeNotifier.ValueProperty, binding);
        }
        #endregion
        #region Propertues
        public DependencyObject PropertySource
        {
            get
            {
                try
                {
                    // Returns null once the source object has been collected.
                    return _propertySource.IsAlive ? _propertySource.Target as DependencyObject : null;
                }
                catch
                {
                    return null;
                }
            }
        }
        #endregion
        #region Static Methods
        // Invoked when the Value changes
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Raise the ValueChanged event so the rest of the app is aware of the change
            var notifier = (PropertyChangeNotifier)d;
            if (notifier.ValueChanged != null)
            {
                notifier.ValueChanged(notifier, EventArgs.Empty);
            }
        }
        #endregion
        #region Methods
        // A CLR wrapper for the DependencyProperty just so you may get/set the property 
        // easily w/o worrying about the underlying framework specifics.
        public object Value
        {
            get { return (object)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        public void Dispose()
        {
            BindingOperations.ClearBinding(this, PropertyChangeNotifier.ValueProperty);
        }
        #endregion
    }
}
