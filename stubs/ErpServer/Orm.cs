// Replacement for the ERP server: the generic record engine behind stubs/ErpServer. Records are kept in
// memory per model (JObject per record: many2one as an id or false, x2many as a list of ids) and every
// reply is computed from them: domains, many2one as [id, "name"], x2many commands, limit/offset/order,
// name_search/name_get/name_create, read_group, default_get.
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ErpServer
{
    /// <summary>An error the client is shown (JSON-RPC error with data.arguments[0] = message).</summary>
    public class UserError : Exception
    {
        public UserError(string message) : base(message) { }
    }

    /// <summary>One company database: its records, seeded from the seed file, and the seed's rule tables.</summary>
    public sealed class Database
    {
        public readonly string Name;
        public readonly JObject Seed;
        public readonly object Lock = new object();
        readonly Dictionary<string, SortedDictionary<int, JObject>> tables = new Dictionary<string, SortedDictionary<int, JObject>>();

        public Database(string name, JObject seed)
        {
            Name = name;
            Seed = seed;
            foreach (var model in (JObject)seed["records"])
                foreach (JObject rec in (JArray)model.Value)
                {
                    var copy = Table(model.Key)[(int)rec["id"]] = (JObject)rec.DeepClone();
                    foreach (var stamp in new[] { "create_date", "write_date" }) copy[stamp] = copy[stamp] ?? seed["created"];
                    foreach (var uid in new[] { "create_uid", "write_uid" }) copy[uid] = copy[uid] ?? 1;
                }
        }

        readonly Dictionary<string, int> lastIds = new Dictionary<string, int>();

        /// <summary>A new id for the model; ids are never used twice, even after an unlink.</summary>
        public int NextId(string model)
        {
            lastIds.TryGetValue(model, out var last);
            return lastIds[model] = Math.Max(last, Table(model).Keys.DefaultIfEmpty(0).Max()) + 1;
        }

        public SortedDictionary<int, JObject> Table(string model)
        {
            if (!tables.TryGetValue(model, out var t))
                tables[model] = t = new SortedDictionary<int, JObject>();
            return t;
        }
    }

    public enum Kind { Scalar, Many2one, Many2many, One2many }

    /// <summary>
    /// The engine as one call sees it: a database, the signed-in user and the call's context.
    /// </summary>
    public partial class Env
    {
        public readonly Database Db;
        public readonly int Uid;
        public JObject Context = new JObject();

        public Env(Database db, int uid)
        {
            Db = db;
            Uid = uid;
        }

        public static string Now => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        public static string Today => DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        /// <summary>Fields that read as 0, not false, when a record has no value (the client reads them as numbers).</summary>
        static readonly Regex Numeric = new Regex(@"^(color|sequence|probability|planned_revenue|duration|quantity|unit_amount|list_price|.*_count|.*_total|total_.*|amount.*|price_.*|residual.*|discount.*|qty_.*|product_uom_qty.*|number_of_days.*|round.*)$");

        /// <summary>x2many fields that link records of any model through res_model/res_id.</summary>
        static readonly Dictionary<string, string> Polymorphic = new Dictionary<string, string>
        {
            ["message_ids"] = "mail.message/res_id@model",
            ["message_follower_ids"] = "mail.followers/res_id@res_model",
            ["activity_ids"] = "mail.activity/res_id@res_model",
            ["attachment_ids"] = "ir.attachment/res_id@res_model",
        };

        #region Records and fields

        public JObject Rec(string model, int id) => model != null && Db.Table(model).TryGetValue(id, out var r) ? r : null;

        /// <summary>
        /// Field kind from the seed's "relations" (per model, then "*"): "comodel" many2one,
        /// "comodel[]" many2many, "comodel/inverse" one2many, "" not relational; else by name
        /// (parent_id, child_ids, *_id, *_ids).
        /// </summary>
        public (Kind Kind, string Comodel, string Inverse) Field(string model, string field)
        {
            var spec = (string)Db.Seed["relations"][model]?[field] ?? (string)Db.Seed["relations"]["*"]?[field];
            if (spec == null && Polymorphic.TryGetValue(field, out var poly) && !poly.StartsWith(model + "/")) spec = poly;
            if (spec == null && field == "parent_id") spec = model;
            if (spec == null && field == "child_ids") spec = model + "/parent_id";
            if (spec == null)
                return (field.EndsWith("_ids") ? Kind.Many2many : field.EndsWith("_id") ? Kind.Many2one : Kind.Scalar, null, null);
            if (spec == "") return (Kind.Scalar, null, null);
            if (spec.EndsWith("[]")) return (Kind.Many2many, spec.Substring(0, spec.Length - 2), null);
            var slash = spec.IndexOf('/');
            return slash > 0 ? (Kind.One2many, spec.Substring(0, slash), spec.Substring(slash + 1)) : (Kind.Many2one, spec, null);
        }

        /// <summary>Children of a one2many: records of the comodel whose inverse points at rec.</summary>
        IEnumerable<JObject> Children(string model, JObject rec, (Kind Kind, string Comodel, string Inverse) f)
        {
            var parts = f.Inverse.Split('@');
            return Db.Table(f.Comodel).Values.Where(c => AsId(c[parts[0]]) == (int)rec["id"] && (parts.Length == 1 || (string)Get(f.Comodel, c, parts[1]) == model));
        }

        /// <summary>Stored or computed value: many2one as id or false, x2many as a list of ids.</summary>
        public JToken Get(string model, JObject rec, string field)
        {
            if (field == "id") return rec["id"];
            var computed = Rules.Computed(this, model, rec, field);
            if (computed != null) return computed;
            var f = Field(model, field);
            if (f.Kind == Kind.One2many) return new JArray(Children(model, rec, f).Select(c => c["id"]));
            var v = rec[field];
            if (v == null || v.Type == JTokenType.Null)
                return f.Kind == Kind.Many2many ? new JArray() : field == "active" ? true : (JToken)false;
            return v;
        }

        /// <summary>Value as the client reads it: many2one [id, name] or false, numbers never false.</summary>
        public JToken Out(string model, JObject rec, string field)
        {
            if (field == "password") return false;
            var f = Field(model, field);
            var v = Get(model, rec, field);
            if (f.Kind == Kind.Many2one && v.Type != JTokenType.Array)
            {
                var id = AsId(v);
                if (id == 0) return false;
                if (f.Comodel == null) return new JArray(id, id.ToString());
                var target = Rec(f.Comodel, id);
                return target == null ? (JToken)false : new JArray(id, DisplayName(f.Comodel, target));
            }
            if (v.Type == JTokenType.Boolean && !(bool)v && rec[field] == null && Numeric.IsMatch(field)) return 0;
            return v.DeepClone();
        }

        public string DisplayName(string model, JObject rec)
        {
            var name = Rules.Name(this, model, rec) ?? rec[(string)Db.Seed["rec_name"]?[model] ?? "name"];
            return name != null && name.Type == JTokenType.String && (string)name != "" ? (string)name : $"{model},{rec["id"]}";
        }

        public JObject Read(string model, JObject rec, IEnumerable<string> fields)
        {
            var all = fields == null || !fields.Any();
            var names = all ? rec.Properties().Select(p => p.Name)
                    .Concat(((JObject)Db.Seed["relations"][model])?.Properties().Select(p => p.Name) ?? Enumerable.Empty<string>())
                    .Concat(Rules.ComputedFields(model)).Append("display_name")
                : fields.Concat(Rules.ExtraFields(model));
            var o = new JObject { ["id"] = rec["id"] };
            foreach (var name in names.Where(n => n != "password"))
                if (o[name] == null) o[name] = Out(model, rec, name);
            return o;
        }

        #endregion

        #region Values

        public static int AsId(JToken v)
        {
            if (v == null) return 0;
            switch (v.Type)
            {
                case JTokenType.Integer: return (int)v;
                case JTokenType.Float: return (int)(double)v;
                case JTokenType.String: return int.TryParse((string)v, out var i) ? i : 0;
                case JTokenType.Array: return ((JArray)v).Count > 0 ? AsId(v[0]) : 0;
                default: return 0;
            }
        }

        /// <summary>Ids held by a value: a many2one id, a list of ids or [id, name] pairs, or a bare id.</summary>
        public static List<int> Ids(JToken v)
        {
            if (v is JArray a)
                return a.Count == 2 && a[1].Type == JTokenType.String ? new List<int> { AsId(a[0]) }
                    : a.Select(AsId).Where(i => i != 0).ToList();
            var id = AsId(v);
            return id == 0 ? new List<int>() : new List<int> { id };
        }

        static bool IsFalse(JToken v) => v == null || v.Type == JTokenType.Null || (v.Type == JTokenType.Boolean && !(bool)v);

        /// <summary>Plain value for comparing: booleans (also "true"/"false"), numbers as double, text.</summary>
        static object Plain(JToken v)
        {
            if (IsFalse(v)) return false;
            switch (v.Type)
            {
                case JTokenType.Boolean: return (bool)v;
                case JTokenType.Integer:
                case JTokenType.Float: return (double)v;
                case JTokenType.String:
                    var s = (string)v;
                    return s == "true" ? true : s == "false" ? false : (object)s;
                default: return v.ToString();
            }
        }

        static bool Truthy(object o) => o is bool b ? b : o is double d ? d != 0 : o is string s && s != "";

        static bool Equal(object a, object b)
        {
            if (a is bool || b is bool) return Truthy(a) == Truthy(b);
            if (a is double x && b is double y) return x == y;
            return Convert.ToString(a, CultureInfo.InvariantCulture) == Convert.ToString(b, CultureInfo.InvariantCulture);
        }

        /// <summary>Order of two plain values: missing first, then numbers, then text (dates compare as text).</summary>
        public static int CompareKeys(object a, object b)
        {
            if (a is bool ba && b is bool bb) return ba.CompareTo(bb);
            if (a is bool || a == null) return b is bool || b == null ? 0 : -1;
            if (b is bool || b == null) return 1;
            if (a is double x && b is double y) return x.CompareTo(y);
            return string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
        }

        static bool TextMatch(string text, string op, JToken pattern)
        {
            var p = IsFalse(pattern) ? "" : pattern.ToString();
            var neg = op.StartsWith("not ") || op == "!=";
            op = op.Replace("not ", "");
            bool r;
            if (op == "=" || op == "!=") r = text == p;
            else if (op.StartsWith("="))
                r = Regex.IsMatch(text, "^" + Regex.Escape(p).Replace("%", ".*").Replace("_", ".") + "$", op == "=ilike" ? RegexOptions.IgnoreCase : RegexOptions.None);
            else r = text.IndexOf(p, op == "ilike" ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0;
            return neg ? !r : r;
        }

        #endregion

        #region Domains

        /// <summary>Prefix-notation domain with '&amp;', '|', '!' and an implicit AND; an empty term is true.</summary>
        public bool Match(string model, JObject rec, JArray domain)
        {
            var stack = new Stack<bool>();
            for (var i = domain.Count - 1; i >= 0; i--)
            {
                var t = domain[i];
                if (t.Type != JTokenType.String) { stack.Push(Leaf(model, rec, t as JArray)); continue; }
                var op = (string)t;
                if (op == "!") { stack.Push(!(stack.Count == 0 || stack.Pop())); continue; }
                var a = stack.Count > 0 ? stack.Pop() : op == "&";
                var b = stack.Count > 0 ? stack.Pop() : op == "&";
                stack.Push(op == "|" ? a || b : a && b);
            }
            return stack.All(x => x);
        }

        bool Leaf(string model, JObject rec, JArray term)
        {
            if (term == null || term.Count < 3) return true;
            var path = (string)term[0];
            var op = ((string)term[1]).ToLowerInvariant();
            var val = term[2];
            var dot = path.IndexOf('.');
            if (dot > 0)
            {
                var head = path.Substring(0, dot);
                var co = Field(model, head).Comodel;
                var sub = new JArray { new JArray(path.Substring(dot + 1), op, val) };
                return co != null && Ids(Get(model, rec, head)).Select(id => Rec(co, id)).Any(r => r != null && Match(co, r, sub));
            }
            var f = path == "id" ? (Kind: Kind.Many2one, Comodel: model, Inverse: (string)null) : Field(model, path);
            var v = Get(model, rec, path);
            if (f.Kind == Kind.Scalar)
            {
                var x = Plain(v);
                switch (op)
                {
                    case "=": case "==": return Equal(x, Plain(val));
                    case "!=": case "<>": return !Equal(x, Plain(val));
                    case "in": return val is JArray a && a.Any(e => Equal(x, Plain(e)));
                    case "not in": return !(val is JArray n && n.Any(e => Equal(x, Plain(e))));
                    case "<": case ">": case "<=": case ">=":
                        if (x is bool) return false;
                        var c = CompareKeys(x, Plain(val));
                        return op == "<" ? c < 0 : op == ">" ? c > 0 : op == "<=" ? c <= 0 : c >= 0;
                    default: return TextMatch(x is bool ? "" : Convert.ToString(x, CultureInfo.InvariantCulture), op, val);
                }
            }
            var have = Ids(v);
            switch (op)
            {
                case "child_of":
                    var want = Ids(val);
                    return have.Any(id => Lineage(f.Comodel, id).Any(want.Contains));
                case "=": case "==":
                    if (IsFalse(val)) return have.Count == 0;
                    if (val.Type == JTokenType.String && AsId(val) == 0) return have.Any(id => Rec(f.Comodel, id) is JObject r && DisplayName(f.Comodel, r) == (string)val);
                    return have.Contains(AsId(val));
                case "!=": case "<>": return !Leaf(model, rec, new JArray(path, "=", val));
                case "in":
                    var list = val as JArray ?? new JArray(val);
                    return have.Intersect(Ids(list)).Any() || (have.Count == 0 && list.Any(IsFalse));
                case "not in": return !Leaf(model, rec, new JArray(path, "in", val));
                case "<": case ">": case "<=": case ">=":
                    if (have.Count == 0) return false;
                    var d = have[0].CompareTo(AsId(val));
                    return op == "<" ? d < 0 : op == ">" ? d > 0 : op == "<=" ? d <= 0 : d >= 0;
                default:
                    var names = have.Select(id => Rec(f.Comodel, id)).Where(r => r != null).Select(r => DisplayName(f.Comodel, r)).ToList();
                    return op.StartsWith("not ") ? names.All(n => TextMatch(n, op, val)) : names.Any(n => TextMatch(n, op, val));
            }
        }

        /// <summary>The record and its parents, up the parent_id chain.</summary>
        IEnumerable<int> Lineage(string model, int id)
        {
            var seen = new HashSet<int>();
            for (var r = Rec(model, id); r != null && seen.Add((int)r["id"]); r = Rec(model, AsId(r["parent_id"])))
                yield return (int)r["id"];
        }

        static bool Mentions(JArray domain, string field) =>
            domain.OfType<JArray>().Any(t => t.Count > 0 && t[0].Type == JTokenType.String && ((string)t[0]).Split('.')[0] == field);

        /// <summary>Records matching the domain; records with active = false only when the domain tests active.</summary>
        public List<JObject> Search(string model, JToken domain, int offset = 0, int limit = 0, string order = null)
        {
            var dom = domain as JArray ?? new JArray();
            var withInactive = Mentions(dom, "active");
            // Inactive records pass only when the domain itself names active, because this filter
            // does not read the call's context. The server also includes them when the context
            // sets active_test to false.
            var found = Db.Table(model).Values.Where(r => (withInactive || !IsFalse(r["active"] ?? true)) && Match(model, r, dom));
            found = Order(model, found, order);
            if (offset > 0) found = found.Skip(offset);
            if (limit > 0) found = found.Take(limit);
            return found.ToList();
        }

        IEnumerable<JObject> Order(string model, IEnumerable<JObject> records, string order)
        {
            if (string.IsNullOrWhiteSpace(order)) order = (string)Db.Seed["order"]?[model] ?? "id";
            var comparer = Comparer<object>.Create(CompareKeys);
            IOrderedEnumerable<JObject> sorted = null;
            foreach (var part in order.Split(','))
            {
                var bits = part.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (bits.Length == 0) continue;
                var desc = bits.Length > 1 && bits[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
                Func<JObject, object> key = r => SortKey(model, r, bits[0]);
                sorted = sorted == null ? (desc ? records.OrderByDescending(key, comparer) : records.OrderBy(key, comparer))
                    : (desc ? sorted.ThenByDescending(key, comparer) : sorted.ThenBy(key, comparer));
            }
            return sorted ?? records;
        }

        object SortKey(string model, JObject rec, string field)
        {
            var v = Out(model, rec, field);
            // A many2one sorts by the linked record's display name, which is the second item of
            // its [id, name] pair. The server orders a many2one field by its comodel's own record
            // order instead.
            return v is JArray a && a.Count == 2 ? (string)a[1] : Plain(v) is bool b ? (b ? (object)1d : null) : Plain(v);
        }

        #endregion

        #region Create, write, unlink

        public int Create(string model, JObject vals)
        {
            var table = Db.Table(model);
            var id = Db.NextId(model);
            var rec = new JObject { ["id"] = id };
            foreach (var d in (Db.Seed["defaults"][model] as JObject ?? new JObject()).Properties())
                rec[d.Name] = Special(d.Value);
            rec["create_date"] = rec["write_date"] = Now;
            rec["create_uid"] = rec["write_uid"] = Uid;
            table[id] = rec;
            Assign(model, rec, vals ?? new JObject());
            return id;
        }

        /// <summary>Seed defaults may say "$uid", "$today" or "$now".</summary>
        JToken Special(JToken v) =>
            (v as JValue)?.Value is string s && s.StartsWith("$") ? s == "$uid" ? Uid : s == "$today" ? Today : s == "$now" ? (JToken)Now : v.DeepClone() : v.DeepClone();

        public void Write(string model, IEnumerable<int> ids, JObject vals)
        {
            foreach (var id in ids.ToList())
            {
                var rec = Rec(model, id) ?? throw new UserError($"Record does not exist or has been deleted. ({model}, {id})");
                Assign(model, rec, vals ?? new JObject());
                rec["write_date"] = Now;
                rec["write_uid"] = Uid;
            }
        }

        public void Unlink(string model, IEnumerable<int> ids)
        {
            foreach (var id in ids.ToList()) Db.Table(model).Remove(id);
        }

        void Assign(string model, JObject rec, JObject vals)
        {
            foreach (var p in vals.Properties())
            {
                var f = Field(model, p.Name);
                if (f.Kind == Kind.Many2one)
                {
                    var id = AsId(p.Value);
                    rec[p.Name] = id == 0 ? false : (JToken)id;
                }
                else if (f.Kind == Kind.Many2many) rec[p.Name] = new JArray(Commands(Ids(rec[p.Name]), p.Value, f.Comodel));
                else if (f.Kind == Kind.One2many) Commands(model, rec, f, p.Value);
                else rec[p.Name] = p.Value.Type == JTokenType.Null ? false : p.Value.DeepClone();
            }
        }

        /// <summary>x2many commands as a list; a bare list of ids, or one unwrapped command, is taken too.</summary>
        static IEnumerable<JArray> CommandList(JToken value)
        {
            if (!(value is JArray a) || a.Count == 0) return Enumerable.Empty<JArray>();
            if (a.All(x => x.Type == JTokenType.Integer)) return new[] { new JArray(6, false, a) };
            if (a[0].Type == JTokenType.Integer) return new[] { a };
            return a.OfType<JArray>().Where(c => c.Count > 0);
        }

        List<int> Commands(List<int> ids, JToken value, string comodel)
        {
            if (IsFalse(value)) return new List<int>();
            foreach (var c in CommandList(value))
            {
                var id = c.Count > 1 ? AsId(c[1]) : 0;
                switch (AsId(c[0]))
                {
                    case 0: if (comodel != null) ids.Add(Create(comodel, c.Count > 2 ? c[2] as JObject : null)); break;
                    case 1: if (ids.Contains(id)) Write(comodel, new[] { id }, c[2] as JObject); break;
                    case 2: if (ids.Remove(id)) Unlink(comodel, new[] { id }); break;
                    case 3: ids.Remove(id); break;
                    case 4: if (!ids.Contains(id)) ids.Add(id); break;
                    case 5: ids.Clear(); break;
                    case 6: ids = Ids(c.Count > 2 ? c[2] : null); break;
                }
            }
            return ids;
        }

        void Commands(string model, JObject rec, (Kind Kind, string Comodel, string Inverse) f, JToken value)
        {
            var inverse = f.Inverse.Split('@');
            void Link(JObject child, bool on)
            {
                child[inverse[0]] = on ? rec["id"] : false;
                if (inverse.Length > 1) child[inverse[1]] = on ? model : (JToken)false;
            }
            var children = Children(model, rec, f).Select(c => (int)c["id"]).ToList();
            foreach (var c in CommandList(value))
            {
                var id = c.Count > 1 ? AsId(c[1]) : 0;
                switch (AsId(c[0]))
                {
                    case 0:
                        var vals = (c.Count > 2 ? c[2] as JObject : null) ?? new JObject();
                        vals[inverse[0]] = rec["id"];
                        if (inverse.Length > 1) vals[inverse[1]] = model;
                        Create(f.Comodel, vals);
                        break;
                    case 1: if (children.Contains(id)) Write(f.Comodel, new[] { id }, c[2] as JObject); break;
                    case 2: if (children.Contains(id)) Unlink(f.Comodel, new[] { id }); break;
                    case 3: if (children.Contains(id)) Link(Rec(f.Comodel, id), false); break;
                    case 4: if (Rec(f.Comodel, id) is JObject r4) Link(r4, true); break;
                    case 5: foreach (var k in children) Link(Rec(f.Comodel, k), false); break;
                    case 6:
                        var keep = Ids(c.Count > 2 ? c[2] : null);
                        foreach (var k in children.Except(keep)) Link(Rec(f.Comodel, k), false);
                        foreach (var k in keep) if (Rec(f.Comodel, k) is JObject r6) Link(r6, true);
                        break;
                }
            }
        }

        #endregion

        #region Generic methods

        static JToken Arg(JArray args, int i, JObject kwargs, string name) =>
            kwargs[name] ?? (args.Count > i ? args[i] : null);

        static List<string> Names(JToken fields) =>
            (fields as JArray)?.Select(f => f.Type == JTokenType.String ? ((string)f).Split(':')[0] : null).Where(f => f != null).ToList();

        static int Int(JToken v) => v == null || v.Type != JTokenType.Integer ? 0 : (int)v;

        /// <summary>Runs model.method(*args, **kwargs) as call_kw / call_button do.</summary>
        public JToken Call(string model, string method, JArray args, JObject kwargs)
        {
            args = args ?? new JArray();
            kwargs = kwargs ?? new JObject();
            Context = kwargs["context"] as JObject ?? new JObject();
            var ruled = Rules.Method(this, model, method, args, kwargs);
            if (ruled != null) return ruled;
            switch (method)
            {
                case "search_read":
                    return new JArray(Search(model, Arg(args, 0, kwargs, "domain"), Int(Arg(args, 2, kwargs, "offset")), Int(Arg(args, 3, kwargs, "limit")),
                        (string)Arg(args, 4, kwargs, "order")).Select(r => Read(model, r, Names(Arg(args, 1, kwargs, "fields")))));
                case "read":
                    // Ids that have no record are dropped from the reply here. The ERP server
                    // instead refuses to read records that do not exist or have been deleted, and
                    // answers with an error.
                    return new JArray(Ids(args.Count > 0 ? args[0] : kwargs["ids"]).Select(id => Rec(model, id)).Where(r => r != null)
                        .Select(r => Read(model, r, Names(Arg(args, 1, kwargs, "fields")))));
                case "search":
                    var ids = Search(model, Arg(args, 0, kwargs, "domain"), Int(Arg(args, 1, kwargs, "offset")), Int(Arg(args, 2, kwargs, "limit")),
                        (string)Arg(args, 3, kwargs, "order")).Select(r => r["id"]);
                    return kwargs["count"]?.Type == JTokenType.Boolean && (bool)kwargs["count"] ? (JToken)ids.Count() : new JArray(ids);
                case "search_count":
                    return Search(model, Arg(args, 0, kwargs, "domain")).Count;
                case "create":
                    var vals = Arg(args, 0, kwargs, "vals");
                    return vals is JArray many ? new JArray(many.Select(v => Create(model, v as JObject))) : (JToken)Create(model, vals as JObject);
                case "write":
                    Write(model, Ids(args.Count > 0 ? args[0] : null), Arg(args, 1, kwargs, "vals") as JObject);
                    return true;
                case "unlink":
                    Unlink(model, Ids(args.Count > 0 ? args[0] : null));
                    return true;
                case "name_get":
                    return new JArray(Ids(args.Count > 0 ? args[0] : null).Select(id => Rec(model, id)).Where(r => r != null)
                        .Select(r => new JArray(r["id"], DisplayName(model, r))));
                case "name_search":
                    var name = (string)Arg(args, 0, kwargs, "name") ?? "";
                    var op = (string)Arg(args, 2, kwargs, "operator") ?? "ilike";
                    var found = Search(model, Arg(args, 1, kwargs, "args")).Where(r => name == "" || TextMatch(DisplayName(model, r), op, name));
                    // When no limit is given, every match is returned. The server's name_search
                    // uses a limit of 100 by default.
                    var limit = Int(Arg(args, 3, kwargs, "limit"));
                    return new JArray((limit > 0 ? found.Take(limit) : found).Select(r => new JArray(r["id"], DisplayName(model, r))));
                case "name_create":
                    var created = Create(model, new JObject { [(string)Db.Seed["rec_name"]?[model] ?? "name"] = Arg(args, 0, kwargs, "name") });
                    return new JArray(created, DisplayName(model, Rec(model, created)));
                case "read_group":
                    // Only the first groupby field is used, and lazy, offset, limit and orderby
                    // are never read. With lazy set to false, the server groups by every field
                    // listed.
                    return ReadGroup(model, Arg(args, 0, kwargs, "domain") as JArray ?? new JArray(), Names(Arg(args, 1, kwargs, "fields")) ?? new List<string>(),
                        (string)(Arg(args, 2, kwargs, "groupby") as JArray)?.FirstOrDefault() ?? (string)Arg(args, 2, kwargs, "groupby"));
                case "default_get":
                    return DefaultGet(model, Names(Arg(args, 0, kwargs, "fields_list")) ?? new List<string>());
                case "onchange":
                    // onchange ignores its arguments and always answers with an empty value and
                    // domain. The server runs the model's onchange handlers and returns the values
                    // they change.
                    return new JObject { ["value"] = new JObject(), ["domain"] = new JObject() };
                default:
                    throw new UserError($"The method '{method}' does not exist on the model '{model}'");
            }
        }

        /// <summary>Seed defaults of the model and context default_* keys, for the fields asked.</summary>
        public JObject DefaultGet(string model, List<string> fields)
        {
            var o = new JObject();
            foreach (var d in (Db.Seed["defaults"][model] as JObject ?? new JObject()).Properties())
                if (fields.Contains(d.Name)) o[d.Name] = Special(d.Value);
            foreach (var p in Context.Properties())
                if (p.Name.StartsWith("default_") && fields.Contains(p.Name.Substring(8))) o[p.Name.Substring(8)] = p.Value.DeepClone();
            return o;
        }

        /// <summary>
        /// Groups by one field (many2one, value, or date with :day/:week/:month/:quarter/:year, month by
        /// default); each group has the label, &lt;field&gt;_count, __domain and the sums of numeric fields.
        /// </summary>
        JArray ReadGroup(string model, JArray domain, List<string> fields, string groupby)
        {
            var records = Search(model, domain);
            var field = groupby.Split(':')[0];
            var f = Field(model, field);
            var isDate = groupby.Contains(':') || records.Any(r => r[field]?.Type == JTokenType.String && Regex.IsMatch((string)r[field], @"^\d{4}-\d\d-\d\d"));
            var granularity = groupby.Contains(':') ? groupby.Split(':')[1] : "month";
            var rank = f.Kind == Kind.Many2one && f.Comodel != null
                ? Order(f.Comodel, Db.Table(f.Comodel).Values, null).Select((r, i) => (Id: (int)r["id"], Rank: i + 1d)).ToDictionary(x => x.Id, x => x.Rank) : null;
            var groups = new List<(object Key, JToken Label, JArray Terms, List<JObject> Records)>();
            foreach (var rec in records)
            {
                var v = Get(model, rec, field);
                object key;
                JToken label;
                JArray terms;
                if (isDate && v.Type == JTokenType.String && DateTime.TryParse(((string)v).Substring(0, 10), CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
                {
                    var (start, end, text) = Period(day, granularity);
                    var format = ((string)v).Length > 10 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd";
                    key = start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    label = text;
                    terms = new JArray(new JArray(field, ">=", start.ToString(format, CultureInfo.InvariantCulture)), new JArray(field, "<", end.ToString(format, CultureInfo.InvariantCulture)));
                }
                else
                {
                    label = Out(model, rec, field);
                    key = f.Kind == Kind.Many2one ? (object)(rank != null && rank.TryGetValue(AsId(v), out var at) ? at : AsId(v)) : Plain(v);
                    terms = new JArray { new JArray(field, "=", f.Kind == Kind.Many2one ? (AsId(v) == 0 ? false : (JToken)AsId(v)) : v) };
                }
                var g = groups.FindIndex(x => Equals(x.Key, key));
                if (g < 0) groups.Add((key, label, terms, new List<JObject> { rec }));
                else groups[g].Records.Add(rec);
            }
            var result = new JArray();
            foreach (var g in groups.OrderBy(x => x.Key is double d && d == 0 ? null : x.Key, Comparer<object>.Create(CompareKeys)))
            {
                var o = new JObject { [groupby] = g.Label, [field + "_count"] = g.Records.Count, ["__domain"] = new JArray(domain.Concat(g.Terms)) };
                foreach (var sum in fields.Where(n => n != field && Field(model, n).Kind == Kind.Scalar))
                    if (g.Records.Any(r => r[sum]?.Type == JTokenType.Integer || r[sum]?.Type == JTokenType.Float))
                        o[sum] = g.Records.Sum(r => r[sum]?.Type == JTokenType.Integer || r[sum]?.Type == JTokenType.Float ? (double)r[sum] : 0);
                result.Add(o);
            }
            return result;
        }

        static (DateTime Start, DateTime End, string Label) Period(DateTime day, string granularity)
        {
            var inv = CultureInfo.InvariantCulture;
            switch (granularity)
            {
                case "day": return (day, day.AddDays(1), day.ToString("dd MMM yyyy", inv));
                case "week":
                    var monday = day.AddDays(-(((int)day.DayOfWeek + 6) % 7));
                    return (monday, monday.AddDays(7), $"W{ISOWeek.GetWeekOfYear(day)} {day.Year}");
                case "quarter":
                    var q = new DateTime(day.Year, (day.Month - 1) / 3 * 3 + 1, 1);
                    return (q, q.AddMonths(3), $"Q{(day.Month - 1) / 3 + 1} {day.Year}");
                case "year": return (new DateTime(day.Year, 1, 1), new DateTime(day.Year + 1, 1, 1), day.Year.ToString(inv));
                default:
                    var m = new DateTime(day.Year, day.Month, 1);
                    return (m, m.AddMonths(1), m.ToString("MMMM yyyy", inv));
            }
        }

        #endregion
    }
}
