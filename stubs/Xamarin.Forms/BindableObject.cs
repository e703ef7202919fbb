// Stand-in for Xamarin.Forms: bindable objects, bindings and the element tree.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        internal bool IsClr; // kept in the CLR property of the same name (the stand-in's own views)
        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; private set; }

        /// <summary>
        /// The default binding mode is dropped here; Xamarin.Forms stores it and uses it when a
        /// binding's mode is Default.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay)
            => new BindableProperty { PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue };

        internal static BindableProperty Clr(Type declaringType, string propertyName)
            => new BindableProperty { PropertyName = propertyName, ReturnType = Values.Property(declaringType, propertyName).PropertyType, DeclaringType = declaringType, IsClr = true };
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public Binding() { }
        public Binding(string path) { Path = path; }
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }

        /// <summary>False when the source has no property of the path's name (the target then keeps its value).</summary>
        internal bool TryEvaluate(object context, Type targetType, out object value)
        {
            var source = Source ?? context;
            value = source;
            // Reads a single property by name; Xamarin.Forms also follows dotted paths and
            // indexers.
            if (source != null && !string.IsNullOrEmpty(Path) && Path != ".")
            {
                var property = source.GetType().GetProperty(Path);
                if (property == null) return false;
                value = property.GetValue(source);
            }
            if (Converter != null) value = Converter.Convert(value, targetType, ConverterParameter, CultureInfo.CurrentCulture);
            return true;
        }
    }

    public class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, Binding> bindings = new Dictionary<BindableProperty, Binding>();
        object bindingContext;
        internal bool ContextSet;
        INotifyPropertyChanged watched;

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => ContextSet ? bindingContext : InheritedContext;
            set { bindingContext = value; ContextSet = true; OnBindingContextChanged(); }
        }

        internal virtual object InheritedContext => null;

        protected virtual void OnBindingContextChanged()
        {
            var context = BindingContext;
            if (!ReferenceEquals(context, watched))
            {
                if (watched != null) watched.PropertyChanged -= SourceChanged;
                watched = context as INotifyPropertyChanged;
                if (watched != null) watched.PropertyChanged += SourceChanged;
            }
            foreach (var b in bindings) ApplyBinding(b.Key, b.Value);
        }

        void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null or empty property name refreshes nothing here, while Xamarin.Forms reapplies
            // every binding on it.
            foreach (var b in bindings.Where(b => b.Value.Path == e.PropertyName).ToList()) ApplyBinding(b.Key, b.Value);
        }

        void ApplyBinding(BindableProperty property, Binding binding)
        {
            if ((binding.Source != null || BindingContext != null) && binding.TryEvaluate(BindingContext, property.ReturnType, out var value))
                SetValue(property, value);
        }

        /// <summary>
        /// Values only flow from source to target here; unlike Xamarin.Forms, a TwoWay or
        /// OneWayToSource binding never writes back to its source.
        /// </summary>
        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            bindings[targetProperty] = (Binding)binding;
            ApplyBinding(targetProperty, (Binding)binding);
        }

        public void SetBinding(BindableProperty targetProperty, string path) => SetBinding(targetProperty, new Binding(path));

        /// <summary>
        /// Raises PropertyChanged even when the value is unchanged and checks no type;
        /// Xamarin.Forms skips equal values and throws on a value of the wrong type.
        /// </summary>
        public void SetValue(BindableProperty property, object value)
        {
            if (property.IsClr) { Values.Property(GetType(), property.PropertyName).SetValue(this, Values.Convert(value, property.ReturnType)); return; }
            values[property] = value;
            OnPropertyChanged(property.PropertyName);
        }

        public object GetValue(BindableProperty property)
        {
            if (property.IsClr) return Values.Property(GetType(), property.PropertyName).GetValue(this);
            return values.TryGetValue(property, out var value) ? value : property.DefaultValue;
        }

        protected virtual void OnPropertyChanged(string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public class Element : BindableObject
    {
        Element parent;

        public Element Parent
        {
            get => parent;
            set { parent = value; if (!ContextSet) OnBindingContextChanged(); }
        }

        internal override object InheritedContext => Parent?.BindingContext;

        /// <summary>The elements this one holds (stand-in: lets the phone and the tests walk the screen).</summary>
        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        /// <summary>The x:Name scope of a page or template root.</summary>
        public Dictionary<string, object> NameScope { get; internal set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var child in LogicalChildren.ToList())
                if (child != null && !child.ContextSet) child.OnBindingContextChanged();
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            for (var e = element; e != null; e = e.Parent)
                if (e.NameScope != null)
                    return e.NameScope.TryGetValue(name, out var found) ? (T)found : default(T);
            return default(T);
        }
    }

    /// <summary>A collection of child elements that gives each child its parent.</summary>
    public sealed class ElementCollection<T> : Collection<T> where T : Element
    {
        readonly Element owner;
        internal ElementCollection(Element owner) { this.owner = owner; }
        /// <summary>
        /// Removing a child leaves its Parent set here; Xamarin.Forms clears it.
        /// </summary>
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); if (item != null) item.Parent = owner; }
        protected override void SetItem(int index, T item) { base.SetItem(index, item); if (item != null) item.Parent = owner; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>Conversions of XAML texts and bound values to property types.</summary>
    internal static class Values
    {
        public static PropertyInfo Property(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        public static object Convert(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (value is string s) return FromString(s, type);
            if (type == typeof(string)) return value.ToString();
            if (type == typeof(ImageSource)) return FromString(value.ToString(), type);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public static object FromString(string s, Type type)
        {
            if (type == typeof(string) || type == typeof(object)) return s;
            s = s.Trim();
            if (type == typeof(bool)) return bool.Parse(s);
            if (type.IsEnum) return Enum.Parse(type, s, true);
            if (type == typeof(double) && Enum.TryParse(s, out NamedSize size)) return Device.GetNamedSize(size, typeof(Label));
            if (type == typeof(Color)) return Color.Parse(s);
            if (type == typeof(Thickness)) return Thickness.Parse(s);
            if (type == typeof(ImageSource) || type == typeof(FileImageSource)) return new FileImageSource { File = s };
            if (type == typeof(LayoutOptions) || type == typeof(Keyboard))
                return (object)type.GetField(s)?.GetValue(null) ?? type.GetProperty(s).GetValue(null);
            return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }
    }
}
