// Stand-in for the device's layout inflater: reads Resources/layout XML and builds the view tree.
// Tag names are read as a device reads them: framework views by short name (TextView), support and
// library views by Java class name (android.support.v7.widget.RecyclerView), the app's own views by
// lower-case namespace and class name (gartevel.droid.helper.RadiusImageView).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidStandIn
{
    /// <summary>The attributes of one layout element.</summary>
    public sealed class StandInAttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly XElement element;

        public StandInAttributeSet(XElement element) { this.element = element; }

        /// <summary>An android: attribute's raw value.</summary>
        public string Get(string name) => (string)element.Attribute(ResourceTable.AndroidNs + name);

        /// <summary>An app (res-auto) attribute's raw value.</summary>
        public string GetApp(string name) => (string)element.Attribute(ResourceTable.AppNs + name) ?? (string)element.Attribute(name);

        /// <summary>A text attribute with @string references resolved.</summary>
        public string Text(string name)
        {
            string raw = Get(name);
            return raw == null ? null : Device.ResourceTable.Resolve(raw);
        }

        public int Size(string name)
        {
            string raw = Get(name);
            if (raw == "match_parent" || raw == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
            if (raw == null || raw == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
            return (int)Device.ResourceTable.ParseDimension(raw);
        }
    }

    internal static class Inflater
    {
        static Dictionary<string, Type> javaNames;

        /// <summary>Java class name → view type: the stand-in's [Register] names and the app's own views.</summary>
        static Dictionary<string, Type> JavaNames
        {
            get
            {
                if (javaNames != null) return javaNames;
                var map = new Dictionary<string, Type>(StringComparer.Ordinal);
                foreach (var t in typeof(View).Assembly.GetTypes())
                {
                    var reg = t.GetCustomAttribute<RegisterAttribute>(false);
                    if (reg != null && typeof(View).IsAssignableFrom(t)) map[reg.Name.Replace('/', '.').Replace('$', '.')] = t;
                }
                if (Device.AppAssembly != null)
                    foreach (var t in Device.AppAssembly.GetTypes())
                        if (typeof(View).IsAssignableFrom(t) && !t.IsAbstract && t.Namespace != null)
                            map[t.Namespace.ToLowerInvariant() + "." + t.Name] = t;
                return javaNames = map;
            }
        }

        static readonly string[] framePrefixes = { "android.widget.", "android.webkit.", "android.app.", "android.view." };

        public static Type ResolveTag(string tag)
        {
            if (tag.IndexOf('.') < 0)
            {
                foreach (var p in framePrefixes)
                    if (JavaNames.TryGetValue(p + tag, out var t)) return t;
            }
            else if (JavaNames.TryGetValue(tag, out var t)) return t;
            return null;
        }

        public static View Inflate(Context context, int resource, ViewGroup root, bool attachToRoot)
        {
            var doc = Device.ResourceTable.Xml(resource, "layout");
            string name = Device.ResourceTable.NameOf(resource);
            try
            {
                var top = doc.Root;
                if (top.Name.LocalName == "merge")
                {
                    if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                    AddChildren(context, top, root);
                    return root;
                }
                var view = Create(context, top, root);
                if (view is ViewGroup group) AddChildren(context, top, group);
                if (root != null && attachToRoot) { root.AddView(view); return root; }
                return view;
            }
            catch (InflateException ex) when (!ex.Message.StartsWith("layout/", StringComparison.Ordinal))
            {
                throw new InflateException($"layout/{name}: {ex.Message}");
            }
        }

        static void AddChildren(Context context, XElement parentElement, ViewGroup parent)
        {
            foreach (var e in parentElement.Elements())
            {
                string tag = e.Name.LocalName;
                // <requestFocus/> and <tag> are skipped here, while Android's inflater gives focus
                // to the enclosing view or sets a tag on it.
                if (tag == "requestFocus" || tag == "tag") continue;
                if (tag == "include")
                {
                    string layout = (string)e.Attribute("layout");
                    int id = Device.ResourceTable.IdFromReference(layout);
                    var includedDoc = Device.ResourceTable.Xml(id, "layout");
                    if (includedDoc.Root.Name.LocalName == "merge") { AddChildren(context, includedDoc.Root, parent); continue; }
                    var included = Create(context, includedDoc.Root, parent);
                    if (included is ViewGroup ig) AddChildren(context, includedDoc.Root, ig);
                    var attrs = new StandInAttributeSet(e);
                    if (attrs.Get("id") != null) included.Id = Device.ResourceTable.IdFromAttribute(attrs.Get("id"));
                    if (attrs.Get("layout_width") != null) included.LayoutParameters = parent.GenerateLayoutParams(attrs);
                    switch (attrs.Get("visibility"))
                    {
                        case "gone": included.Visibility = ViewStates.Gone; break;
                        case "invisible": included.Visibility = ViewStates.Invisible; break;
                    }
                    parent.AddView(included, included.LayoutParameters);
                    continue;
                }
                var view = Create(context, e, parent);
                if (view is ViewGroup group) AddChildren(context, e, group);
                parent.AddView(view, view.LayoutParameters);
            }
        }

        static View Create(Context context, XElement e, ViewGroup parent)
        {
            string tag = e.Name.LocalName;
            if (tag == "view") tag = (string)e.Attribute("class");
            var type = ResolveTag(tag);
            int line = ((IXmlLineInfo)e).LineNumber;
            if (type == null) throw new InflateException($"Binary XML file line #{line}: Error inflating class {tag}");
            var attrs = new StandInAttributeSet(e);
            View view;
            try
            {
                var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                // Android requires a (Context, IAttributeSet) constructor and fails without one,
                // but this stub falls back to a (Context) constructor.
                view = ctor != null
                    ? (View)ctor.Invoke(new object[] { context, attrs })
                    : (View)Activator.CreateInstance(type, context);
            }
            catch (TargetInvocationException ex)
            {
                throw new InflateException($"Binary XML file line #{line}: Error inflating class {tag}: {ex.InnerException?.Message}");
            }
            catch (MissingMethodException)
            {
                throw new InflateException($"Binary XML file line #{line}: Error inflating class {tag}: no (Context, IAttributeSet) constructor");
            }
            // Here a top element inflated without a parent still gets layout params from its
            // attributes, while Android leaves them unset.
            view.LayoutParameters = parent != null ? parent.GenerateLayoutParams(attrs) : new ViewGroup.LayoutParams(attrs);
            return view;
        }
    }
}

namespace Android.Views
{
    public partial class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
    }
}
