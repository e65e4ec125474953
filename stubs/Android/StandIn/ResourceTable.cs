// Stand-in for the device's resource table: ids and names come from the app's generated Resource
// class (aapt's R.java), values and layouts from the app's Resources/ folder beside it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace AndroidStandIn
{
    /// <summary>
    /// Maps ids to type and name by reflecting over the class the app's ResourceDesignerAttribute
    /// names and over Android.Resource.Id, and reads the plain values folder into a (type, name) to
    /// text map. From these it serves strings, colours, dimensions and XML files, following @
    /// references a bounded number of steps. Unlike Android, no device configuration chooses among
    /// alternative resources.
    /// </summary>
    public sealed class ResourceTable
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        public static readonly XNamespace AppNs = "http://schemas.android.com/apk/res-auto";

        static readonly Dictionary<string, string> typeOfClass = new Dictionary<string, string>
        {
            ["Animation"] = "anim", ["Attribute"] = "attr", ["Color"] = "color", ["Dimension"] = "dimen",
            ["Drawable"] = "drawable", ["Id"] = "id", ["Layout"] = "layout", ["Menu"] = "menu",
            ["Mipmap"] = "mipmap", ["String"] = "string", ["Style"] = "style", ["Array"] = "array",
            ["Boolean"] = "bool", ["Integer"] = "integer", ["Xml"] = "xml", ["Raw"] = "raw", ["Font"] = "font",
        };

        readonly Dictionary<int, (string Type, string Name)> byId = new Dictionary<int, (string, string)>();
        readonly Dictionary<(string, string), int> byName = new Dictionary<(string, string), int>();
        readonly Dictionary<(string, string), string> values = new Dictionary<(string, string), string>();
        readonly Dictionary<string, XDocument> xmlCache = new Dictionary<string, XDocument>();
        int nextId = 0x7f7f0000;

        public string Directory { get; }

        public ResourceTable(Assembly app, string resourcesDirectory)
        {
            Directory = resourcesDirectory;
            var designer = app?.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>();
            var resource = designer != null ? app.GetType(designer.FullName) : null;
            if (resource != null)
                foreach (var nested in resource.GetNestedTypes())
                {
                    if (!typeOfClass.TryGetValue(nested.Name, out var type)) continue;
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                        if (f.FieldType == typeof(int)) Add(type, f.Name, (int)f.GetValue(null));
                }
            foreach (var f in typeof(Android.Resource.Id).GetFields()) Add("android:id", f.Name, (int)f.GetValue(null));
            LoadValues();
        }

        void Add(string type, string name, int id)
        {
            byId[id] = (type, name);
            byName[(type, name)] = id;
            // aapt writes "Theme.App" styles as Theme_App: keep both spellings findable.
            if (type == "style") byName[(type, name.Replace('_', '.'))] = id;
        }

        void LoadValues()
        {
            if (Directory == null || !System.IO.Directory.Exists(Directory)) return;
            foreach (var dir in System.IO.Directory.GetDirectories(Directory))
            {
                // Folders such as values-night or values-v21 are skipped, so their values never
                // apply, where Android would use them on a matching device.
                if (!string.Equals(Path.GetFileName(dir), "values", StringComparison.OrdinalIgnoreCase)) continue;
                foreach (var file in System.IO.Directory.GetFiles(dir, "*.xml"))
                {
                    var doc = XDocument.Load(file, LoadOptions.SetLineInfo);
                    foreach (var e in doc.Root.Elements())
                    {
                        string name = (string)e.Attribute("name");
                        if (name == null) continue;
                        string type = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                        if (type == "string-array") type = "array";
                        if (type == "declare-styleable") continue;
                        values[(type, name)] = e.Value;
                    }
                }
            }
        }

        public bool TryGetName(int id, out string type, out string name)
        {
            if (byId.TryGetValue(id, out var n)) { type = n.Type; name = n.Name; return true; }
            type = name = null;
            return false;
        }

        public string NameOf(int id) => byId.TryGetValue(id, out var n) ? n.Name : null;

        /// <summary>The id of type/name; an @+id the Resource class lacks gets a fresh id.</summary>
        public int IdOf(string type, string name, bool create = false)
        {
            if (byName.TryGetValue((type, name), out int id)) return id;
            if (!create) return 0;
            id = nextId++;
            Add(type, name, id);
            return id;
        }

        (string Type, string Name) Require(int id, string expected)
        {
            if (!byId.TryGetValue(id, out var n) || (expected != null && n.Type != expected && !(expected == "drawable" && n.Type == "mipmap")))
                throw new Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{id:x}" + (expected != null ? $" type {expected}" : string.Empty));
            return n;
        }

        /// <summary>A file resource (layout, menu, drawable, anim) as XML, or null when it is a picture.</summary>
        public XDocument Xml(int id, string expectedType)
        {
            var n = Require(id, expectedType);
            return XmlByName(n.Type, n.Name);
        }

        public XDocument XmlByName(string type, string name)
        {
            // A values alias (<item type="layout" name="Login">@layout/login</item>) names the file.
            for (int i = 0; i < 5 && values.TryGetValue((type, name), out var alias) && alias.Trim().StartsWith("@", StringComparison.Ordinal); i++)
            {
                var (t, n) = SplitReference(alias.Trim());
                if (t == null) break;
                type = t; name = n;
            }
            string key = type + "/" + name;
            if (xmlCache.TryGetValue(key, out var cached)) return cached;
            string file = FindFile(type, name);
            if (file == null)
                throw new Android.Content.Res.Resources.NotFoundException($"Resource {type}/{name} has no file in {Directory}");
            var doc = file.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? XDocument.Load(file, LoadOptions.SetLineInfo) : null;
            xmlCache[key] = doc;
            return doc;
        }

        public string FindFile(string type, string name)
        {
            if (Directory == null || !System.IO.Directory.Exists(Directory)) return null;
            // The shortest folder name wins, so the plain folder beats any qualified one, without
            // the density or configuration matching Android does.
            foreach (var dir in System.IO.Directory.GetDirectories(Directory).OrderBy(d => d.Length))
            {
                string folder = Path.GetFileName(dir);
                if (folder != type && !folder.StartsWith(type + "-", StringComparison.Ordinal)) continue;
                foreach (var file in System.IO.Directory.GetFiles(dir))
                    if (string.Equals(Path.GetFileNameWithoutExtension(file).Replace(".9", string.Empty), name, StringComparison.OrdinalIgnoreCase))
                        return file;
            }
            return null;
        }

        public string GetString(int id)
        {
            // A colour read as text comes back as #aarrggbb, as Android coerces a resource value to a string.
            if (byId.TryGetValue(id, out var c) && c.Type == "color") return "#" + ((uint)GetColor(id)).ToString("x8");
            var n = Require(id, "string");
            return Resolve(values.TryGetValue(("string", n.Name), out var s) ? Unescape(s) : throw new Android.Content.Res.Resources.NotFoundException("String resource " + n.Name));
        }

        static string Unescape(string s) => s.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n").Trim('"');

        public int GetColor(int id)
        {
            var n = Require(id, "color");
            return ParseColor("@color/" + n.Name);
        }

        public float GetDimension(int id)
        {
            var n = Require(id, "dimen");
            return ParseDimension(values.TryGetValue(("dimen", n.Name), out var s) ? s : "0");
        }

        /// <summary>Follows @string/@color/@dimen references to their value.</summary>
        public string Resolve(string raw)
        {
            for (int i = 0; raw != null && raw.StartsWith("@", StringComparison.Ordinal) && !raw.StartsWith("@+", StringComparison.Ordinal) && i < 10; i++)
            {
                var (type, name) = SplitReference(raw);
                // References into android: resources stay unresolved here, while Android finds
                // them among the framework's own values.
                if (type == null || type.StartsWith("android", StringComparison.Ordinal) || !values.TryGetValue((type, name), out var next)) break;
                raw = type == "string" ? Unescape(next) : next.Trim();
            }
            return raw;
        }

        public static (string Type, string Name) SplitReference(string raw)
        {
            if (string.IsNullOrEmpty(raw) || (raw[0] != '@' && raw[0] != '?')) return (null, null);
            string body = raw.Substring(raw.StartsWith("@+", StringComparison.Ordinal) ? 2 : 1);
            string prefix = string.Empty;
            int colon = body.IndexOf(':');
            if (colon >= 0) { prefix = body.Substring(0, colon) + ":"; body = body.Substring(colon + 1); }
            int slash = body.IndexOf('/');
            if (slash < 0) return (prefix + "attr", body);
            return (prefix + body.Substring(0, slash), body.Substring(slash + 1));
        }

        public int ParseColor(string raw)
        {
            raw = Resolve(raw?.Trim());
            if (string.IsNullOrEmpty(raw)) return 0;
            if (raw.StartsWith("@android:color/", StringComparison.Ordinal))
            {
                // Only white, black and transparent are known here; any other framework colour
                // throws, though Android defines it.
                switch (raw.Substring(15))
                {
                    case "white": return unchecked((int)0xFFFFFFFF);
                    case "black": return unchecked((int)0xFF000000);
                    case "transparent": return 0;
                    default: throw new Android.Content.Res.Resources.NotFoundException("Resource " + raw);
                }
            }
            if (raw[0] == '#') return Android.Graphics.Color.ParseColor(raw).ToArgb();
            return 0;
        }

        public float ParseDimension(string raw)
        {
            raw = Resolve(raw?.Trim());
            if (string.IsNullOrEmpty(raw)) return 0;
            string number = new string(raw.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out float value);
            string unit = raw.Substring(number.Length);
            // Every unit but px is multiplied by the density, so 2sp at density 2 gives 4. Android
            // also applies the font scale to sp, and converts in, mm and pt from the screen's dpi.
            return unit == "px" ? value : value * Device.Density;
        }

        /// <summary>Id named by an "@+id/x" / "@id/x" / "@android:id/x" attribute.</summary>
        public int IdFromAttribute(string raw)
        {
            var (type, name) = SplitReference(raw);
            if (type == null) return 0;
            return IdOf(type == "android:id" ? "android:id" : "id", name, true);
        }

        /// <summary>Id of a "@drawable/x" / "@layout/x" / "@color/x" reference.</summary>
        public int IdFromReference(string raw)
        {
            var (type, name) = SplitReference(raw);
            return type == null ? 0 : IdOf(type, name);
        }
    }
}
