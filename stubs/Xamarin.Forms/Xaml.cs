// Stand-in for Xamarin.Forms.Xaml: the attributes, and the run-time loader that builds a page from its embedded .xaml.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    [Flags]
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        /// <summary>
        /// The real constructor marks filePath with CallerFilePath, so an attribute written without
        /// an argument records the source file path. Here it stays the empty string.
        /// </summary>
        public XamlFilePathAttribute(string filePath = "") { FilePath = filePath; }
        public string FilePath { get; }
    }

    public static class Extensions
    {
        /// <summary>Builds <paramref name="view"/> from the .xaml embedded for <paramref name="callingType"/>.</summary>
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            // The stub finds the resource by the type's full name plus ".xaml". Xamarin.Forms
            // instead maps types to their embedded XAML through XamlResourceIdAttribute entries on
            // the assembly.
            using (var stream = callingType.Assembly.GetManifestResourceStream(callingType.FullName + ".xaml"))
            {
                if (stream == null) throw new InvalidOperationException("No XAML embedded for " + callingType.FullName);
                new XamlLoader(view, callingType.Assembly).Load(XDocument.Load(stream).Root);
            }
            return view;
        }
    }

    internal sealed class XamlLoader
    {
        const string X = "http://schemas.microsoft.com/winfx/2009/xaml", Forms = "http://xamarin.com/schemas/2014/forms";
        readonly object root;
        readonly Assembly assembly;
        readonly List<ResourceDictionary> resources = new List<ResourceDictionary>();
        Dictionary<string, object> names = new Dictionary<string, object>();
        List<Action> deferred = new List<Action>();

        public XamlLoader(object root, Assembly assembly) { this.root = root; this.assembly = assembly; }

        public void Load(XElement element)
        {
            if (root is Element e) e.NameScope = names;
            Fill(root, element);
            Finish();
        }

        void Finish()
        {
            foreach (var action in deferred) action();
            deferred = new List<Action>();
        }

        object LoadTemplate(XElement element)
        {
            var (outerNames, outerDeferred) = (names, deferred);
            (names, deferred) = (new Dictionary<string, object>(), new List<Action>());
            var content = Create(element);
            if (content is Element e) e.NameScope = names;
            Finish();
            (names, deferred) = (outerNames, outerDeferred);
            return content;
        }

        object Create(XElement element)
        {
            var type = ResolveType(element.Name);
            if (type == typeof(string)) return element.Value;
            if (type == typeof(DataTemplate))
            {
                var content = element.Elements().Single();
                return new DataTemplate(() => LoadTemplate(content));
            }
            if (!element.HasElements && element.Value.Trim() != "") return Values.FromString(element.Value, type);
            var target = type == typeof(Style) ? currentStyle = new Style(StyleTarget(element)) : Activator.CreateInstance(type);
            if (target is ResourceDictionary dictionary) resources.Add(dictionary);
            Fill(target, element);
            return target;
        }

        void Fill(object target, XElement element)
        {
            foreach (var attribute in element.Attributes())
            {
                var name = attribute.Name;
                if (name.NamespaceName == X) { if (name.LocalName == "Name") names[attribute.Value.Trim()] = target; continue; }
                if (attribute.IsNamespaceDeclaration || name.LocalName.Contains(".") || name.NamespaceName != "") continue;
                SetAttribute(target, name.LocalName, attribute.Value, element);
            }
            foreach (var child in element.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot > 0)
                {
                    var property = Values.Property(target.GetType(), child.Name.LocalName.Substring(dot + 1));
                    foreach (var item in child.Elements()) AddOrSet(target, property, item);
                }
                else
                    AddOrSet(target, Values.Property(target.GetType(), target.GetType().GetCustomAttribute<ContentPropertyAttribute>()?.Name ?? ""), child);
            }
        }

        void AddOrSet(object target, PropertyInfo property, XElement element)
        {
            if (target is ResourceDictionary dictionary) { dictionary.Add((string)element.Attribute(XName.Get("Key", X)), Create(element)); return; }
            if (property == null) return;
            var value = Create(element);
            var current = property.GetValue(target);
            if (current is IList list && (!property.CanWrite || !(value is IList))) list.Add(value);
            else property.SetValue(target, value);
        }

        void SetAttribute(object target, string name, string text, XElement element)
        {
            var type = target.GetType();
            var handler = type.GetEvent(name);
            if (handler != null)
            {
                var method = root.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, method));
                return;
            }
            if (target is Setter setter && name == "Property") { setter.Property = BindableProperty.Clr(currentStyle.TargetType, text); return; }
            var property = Values.Property(type, name);
            if (property == null || !property.CanWrite) return;
            if (!text.StartsWith("{")) { property.SetValue(target, Values.FromString(text, property.PropertyType)); return; }

            var (extension, argument) = SplitExtension(text);
            switch (extension)
            {
                case "Binding":
                    var binding = ParseBinding(argument);
                    if (typeof(BindingBase).IsAssignableFrom(property.PropertyType)) property.SetValue(target, binding);
                    else ((BindableObject)target).SetBinding(BindableProperty.Clr(type, name), binding);
                    break;
                case "StaticResource":
                    property.SetValue(target, Values.Convert(Resource(argument) ?? throw new KeyNotFoundException(argument), property.PropertyType));
                    break;
                // In Xamarin.Forms a DynamicResource keeps the property tied to the key and
                // updates it when the resource changes. This stub copies the current value once
                // and leaves the property untouched when the key is absent.
                case "DynamicResource":
                    var value = Resource(argument);
                    if (value != null) property.SetValue(target, Values.Convert(value, property.PropertyType));
                    break;
                case "x:Reference":
                    var scope = names;
                    deferred.Add(() => property.SetValue(target, scope[argument]));
                    break;
                case "x:Static":
                    var dot = argument.LastIndexOf('.');
                    var owner = ResolveType(QualifiedName(argument.Substring(0, dot), element));
                    var member = argument.Substring(dot + 1);
                    property.SetValue(target, (object)owner.GetField(member)?.GetValue(null) ?? owner.GetProperty(member).GetValue(null));
                    break;
                case "x:Type":
                    property.SetValue(target, ResolveType(QualifiedName(argument, element)));
                    break;
                case "x:Null":
                    property.SetValue(target, null);
                    break;
            }
        }

        Style currentStyle;

        Type StyleTarget(XElement style)
        {
            var text = (string)style.Attribute("TargetType");
            return ResolveType(QualifiedName(text.StartsWith("{") ? SplitExtension(text).Item2 : text, style));
        }

        static (string, string) SplitExtension(string text)
        {
            var inner = text.Trim().Substring(1, text.Trim().Length - 2).Trim();
            var space = inner.IndexOf(' ');
            return space < 0 ? (inner, "") : (inner.Substring(0, space), inner.Substring(space + 1).Trim());
        }

        /// <summary>
        /// Only Path, Converter and ConverterParameter are read. Other binding options that
        /// Xamarin.Forms honours, such as Mode, Source or StringFormat, are skipped without error.
        /// </summary>
        Binding ParseBinding(string argument)
        {
            var binding = new Binding();
            foreach (var part in SplitTopLevel(argument))
            {
                var eq = part.IndexOf('=');
                var key = eq < 0 ? "Path" : part.Substring(0, eq).Trim();
                var value = eq < 0 ? part.Trim() : part.Substring(eq + 1).Trim();
                if (key == "Path") binding.Path = value;
                else if (key == "Converter") binding.Converter = (IValueConverter)Resource(SplitExtension(value).Item2);
                else if (key == "ConverterParameter") binding.ConverterParameter = value;
            }
            return binding;
        }

        static IEnumerable<string> SplitTopLevel(string text)
        {
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '{') depth++;
                else if (text[i] == '}') depth--;
                else if (text[i] == ',' && depth == 0) { yield return text.Substring(start, i - start); start = i + 1; }
            }
            if (text.Trim() != "") yield return text.Substring(start);
        }

        /// <summary>
        /// The stub searches only the dictionaries created during this load, newest first. In
        /// Xamarin.Forms, StaticResource also walks the Resources of parent elements and the
        /// application's resources.
        /// </summary>
        object Resource(string key)
        {
            for (int i = resources.Count - 1; i >= 0; i--)
                if (resources[i].TryGetValue(key, out var value)) return value;
            return null;
        }

        static XName QualifiedName(string name, XElement scope)
        {
            var colon = name.IndexOf(':');
            return colon < 0 ? XName.Get(name, Forms) : scope.GetNamespaceOfPrefix(name.Substring(0, colon)) + name.Substring(colon + 1);
        }
        static readonly Dictionary<XName, Type> types = new Dictionary<XName, Type>();

        Type ResolveType(XName name)
        {
            if (name.NamespaceName == X) return typeof(string);
            lock (types)
            {
                if (types.TryGetValue(name, out var known)) return known;
                string fullName;
                if (name.NamespaceName == Forms) fullName = "Xamarin.Forms." + name.LocalName;
                else fullName = name.NamespaceName.Split(';')[0].Substring("clr-namespace:".Length) + "." + name.LocalName;
                var candidates = AppDomain.CurrentDomain.GetAssemblies()
                    .Concat(assembly.GetReferencedAssemblies().Select(Assembly.Load)).Append(assembly);
                var type = candidates.Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null)
                    ?? throw new TypeLoadException("XAML type not found: " + fullName);
                return types[name] = type;
            }
        }
    }
}
