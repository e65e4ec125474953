// Stand-in for the device's screen and touch input: the screen is written as text (the views that
// show something, by id), and the user's touches are delivered to the views by id ("-" for a view
// without an id that the screen shows).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;

namespace AndroidStandIn
{
    internal static class ScreenWriter
    {
        public static string Write()
        {
            var sb = new StringBuilder();
            var top = Device.TopActivity;
            if (top == null) sb.AppendLine("(no activity: the app is closed)");
            else
            {
                sb.AppendLine("== " + top.GetType().Name + " ==");
                Flush(top.Window.DecorView);
                WriteTree(sb, top.Window.DecorView, 1);
                if (top.OptionsMenu != null)
                {
                    var items = top.OptionsMenu.Items.Where(i => i.IsVisible).ToList();
                    if (items.Count > 0) sb.AppendLine("  menu: " + string.Join(", ", items.Select(i => Device.ResourceTable.NameOf(i.ItemId) + " \"" + i.Title + "\"")));
                }
                foreach (var d in top.Dialogs.ToList())
                {
                    sb.AppendLine("-- dialog" + (d is AlertDialog ? string.Empty : " " + d.GetType().Name) + " --");
                    if (d is AlertDialog a)
                    {
                        if (!string.IsNullOrEmpty(a.Title)) sb.AppendLine("  title: \"" + a.Title + "\"");
                        if (!string.IsNullOrEmpty(a.Message)) sb.AppendLine("  message: \"" + a.Message + "\"");
                    }
                    Flush(d.Window.DecorView);
                    WriteTree(sb, d.Window.DecorView, 1);
                    if (d is AlertDialog b)
                    {
                        string[] names = { "positive", "negative", "neutral" };
                        for (int i = 0; i < 3; i++)
                            if (b.Buttons[i].Visibility == ViewStates.Visible) sb.AppendLine($"  [{names[i]}] \"{b.Buttons[i].Text}\"");
                    }
                }
                if (Device.ShowingPopup != null)
                {
                    var items = ((Menu)Device.ShowingPopup.Menu).Items.Where(i => i.IsVisible);
                    sb.AppendLine("-- popup menu --");
                    foreach (var i in items) sb.AppendLine("  " + Device.ResourceTable.NameOf(i.ItemId) + " \"" + i.Title + "\"");
                }
            }
            lock (Device.pendingNotes)
            {
                foreach (var n in Device.pendingNotes) sb.AppendLine("  " + n);
                Device.pendingNotes.Clear();
            }
            return sb.ToString();
        }

        /// <summary>Runs pending list layout passes so the screen shows the items.</summary>
        static void Flush(View v)
        {
            if (v is AdapterView a) a.FlushLayout();
            if (v is Android.Support.V7.Widget.RecyclerView r) r.FlushLayout();
            foreach (var c in v.ChildViews.ToList()) Flush(c);
        }

        static void WriteTree(StringBuilder sb, View v, int depth)
        {
            if (v.Visibility != ViewStates.Visible) return;
            string id = v.IdName;
            string what = v.Describe();
            bool list = v is AdapterView || v is Android.Support.V7.Widget.RecyclerView;
            bool show = what != null || (id != null && (list || !(v is ViewGroup) || v.HandlesTap));
            if (show)
            {
                sb.Append(' ', depth * 2);
                sb.Append(id ?? "-");
                sb.Append(": ").Append(v.GetType().Name);
                if (what != null) sb.Append(' ').Append(what);
                if (!v.Enabled) sb.Append(" (disabled)");
                sb.AppendLine();
            }
            int childDepth = show ? depth + 1 : depth;
            var items = ItemViews(v);
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    sb.Append(' ', childDepth * 2).AppendLine("[" + i + "]");
                    WriteTree(sb, items[i], childDepth + 1);
                }
                return;
            }
            foreach (var c in v.ScreenChildren.ToList()) WriteTree(sb, c, childDepth);
        }

        internal static IReadOnlyList<View> ItemViews(View v)
        {
            if (v is AdapterView a) return a.ItemViews;
            if (v is Android.Support.V7.Widget.RecyclerView r) return r.Holders.Select(h => h.ItemView).ToList();
            return null;
        }

        /// <summary>The texts under a view (for toasts built from a layout).</summary>
        internal static IEnumerable<string> Texts(View v)
        {
            if (v is TextView t && !string.IsNullOrEmpty(t.Text)) yield return t.Text;
            foreach (var c in v.ChildViews)
                foreach (var s in Texts(c)) yield return s;
        }
    }

    internal static class Touch
    {
        /// <summary>The window the user touches: the top dialog, else the top activity.</summary>
        static View TopWindow()
        {
            var top = Device.TopActivity ?? throw new InvalidOperationException("No activity is showing.");
            var dialog = top.Dialogs.LastOrDefault();
            return dialog != null ? dialog.Window.DecorView : top.Window.DecorView;
        }

        static IEnumerable<View> Visible(View v)
        {
            if (v.Visibility != ViewStates.Visible) yield break;
            yield return v;
            foreach (var c in v.ScreenChildren.ToList())
                foreach (var d in Visible(c)) yield return d;
        }

        /// <summary>A view by its id; "-" names the views without an id that the screen shows (as it writes them).</summary>
        static bool Named(View v, string id) => id == "-" ? v.IdName == null && v.Describe() != null : v.IdName == id;

        static View Find(string id, int index)
        {
            var root = TopWindow();
            var matches = Visible(root).Where(v => Named(v, id)).ToList();
            if (matches.Count == 0) throw new ArgumentException($"No visible view '{id}' on the screen.");
            if (index >= matches.Count) throw new ArgumentException($"Only {matches.Count} visible view(s) '{id}' on the screen.");
            return matches[index];
        }

        public static void Tap(string id, int? index)
        {
            var root = TopWindow();
            var first = Visible(root).FirstOrDefault(v => Named(v, id)) ?? throw new ArgumentException($"No visible view '{id}' on the screen.");
            if (index.HasValue && (first is AdapterView || first is Android.Support.V7.Widget.RecyclerView))
            {
                var items = ScreenWriter.ItemViews(first);
                if (index.Value >= items.Count) throw new ArgumentException($"'{id}' has {items.Count} item(s).");
                var item = items[index.Value];
                if (first is AdapterView list && list.HasItemClickHandlers)
                {
                    list.PerformItemClick(item, index.Value, index.Value);
                    return;
                }
                var target = Visible(item).FirstOrDefault(v => v.HandlesTap && v.Enabled);
                if (target == null) throw new ArgumentException($"Nothing to tap in item {index} of '{id}'.");
                Click(target);
                return;
            }
            if (first is Android.Support.Design.Widget.TabLayout tabs && index.HasValue) { tabs.GetTabAt(index.Value)?.Select(); return; }
            Click(Find(id, index ?? 0));
        }

        /// <summary>A tap lands on the view, or the nearest clickable view around it.</summary>
        static void Click(View view)
        {
            if (view is TextView text && text.MovementMethod is Android.Text.Method.LinkMovementMethod && text.TextFormatted is Android.Text.ISpanned spanned)
            {
                var span = spanned.GetSpans(0, spanned.Length(), Java.Lang.Class.FromType(typeof(Android.Text.Style.ClickableSpan))).FirstOrDefault();
                if (span != null) { ((Android.Text.Style.ClickableSpan)span).OnClick(text); return; }
            }
            for (var v = view; v != null; v = v.ParentGroup)
            {
                if (!v.Enabled) return;
                if (v.HandlesTap)
                {
                    if (v.Focusable) v.RequestFocus();
                    v.PerformClick();
                    return;
                }
            }
            if (view.Focusable) view.RequestFocus();
        }

        public static void Type(string id, string text)
        {
            var found = Find(id, 0);
            if (found is DatePicker date && DateTime.TryParseExact(text, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out var d)) { date.UpdateDate(d.Year, d.Month - 1, d.Day); return; }
            if (found is TimePicker time && TimeSpan.TryParseExact(text, "hh\\:mm", null, out var t)) { time.Hour = t.Hours; time.Minute = t.Minutes; return; }
            var view = found as TextView ?? throw new ArgumentException($"'{id}' is not a text field (a dialog's date picker '-' takes yyyy-MM-dd, its time picker HH:mm).");
            if (!view.Enabled || !(view is EditText)) throw new ArgumentException($"'{id}' does not take typing.");
            view.RequestFocus();
            view.Text = text;
        }

        public static void DialogButton(string which)
        {
            var top = Device.TopActivity ?? throw new InvalidOperationException("No activity is showing.");
            var dialog = top.Dialogs.LastOrDefault() as AlertDialog ?? throw new ArgumentException("No alert dialog is showing.");
            int i = which == "positive" ? 0 : which == "negative" ? 1 : which == "neutral" ? 2 : throw new ArgumentException("positive, negative or neutral");
            var button = dialog.Buttons[i];
            if (button.Visibility != ViewStates.Visible) throw new ArgumentException($"The dialog has no {which} button.");
            Device.Ui.ParkOperations();
            button.PerformClick();
        }

        public static void Menu(string itemId)
        {
            var top = Device.TopActivity ?? throw new InvalidOperationException("No activity is showing.");
            if (Device.ShowingPopup != null)
            {
                var popupItem = ((Android.Views.Menu)Device.ShowingPopup.Menu).Items.FirstOrDefault(i => i.IsVisible && Device.ResourceTable.NameOf(i.ItemId) == itemId)
                    ?? throw new ArgumentException($"The popup menu has no item '{itemId}'.");
                Device.ShowingPopup.Pick(popupItem);
                return;
            }
            IMenuItem item;
            if (itemId == "home") item = new Android.Views.MenuItem(Android.Resource.Id.Home, "home");
            else item = top.OptionsMenu?.Items.FirstOrDefault(i => i.IsVisible && Device.ResourceTable.NameOf(i.ItemId) == itemId)
                ?? throw new ArgumentException($"The options menu has no item '{itemId}'.");
            top.OnOptionsItemSelected(item);
        }

        public static void Back()
        {
            var top = Device.TopActivity ?? throw new InvalidOperationException("No activity is showing.");
            if (Device.ShowingPopup != null) { Device.ShowingPopup.Dismiss(); return; }
            var dialog = top.Dialogs.LastOrDefault();
            if (dialog != null)
            {
                if (dialog.Cancelable) dialog.Cancel();
                return;
            }
            top.OnBackPressed();
        }
    }
}
