// Stand-in for Android.Widget (Mono.Android): the framework widgets keep their state and raise
// their events; lists ask their adapters for items; toasts and popup menus are recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using AndroidStandIn;

namespace Android.Widget
{
    [Register("android/widget/TextView")]
    public partial class TextView : View
    {
        Java.Lang.ICharSequence text = new Java.Lang.String(string.Empty);

        public TextView(Context context) : base(context) { }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is StandInAttributeSet a)
            {
                string t = a.Text("text");
                if (t != null) text = new Java.Lang.String(t);
                Hint = a.Text("hint");
                string input = a.Get("inputType") ?? string.Empty;
                if (input.Contains("Password") || a.Get("password") == "true") TransformationMethod = Android.Text.Method.PasswordTransformationMethod.Instance;
            }
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>Setting the text raises TextChanged, as typing does.</summary>
        public string Text
        {
            get => text.ToString();
            set => SetText(new Java.Lang.String(value ?? string.Empty));
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => text;
            set => SetText(value ?? new Java.Lang.String(string.Empty));
        }

        void SetText(Java.Lang.ICharSequence value)
        {
            text = value;
            TextChanged?.Invoke(this, new TextChangedEventArgs(value));
        }

        /// <summary>
        /// The buffer type is ignored in this stub, so the text is kept exactly as given. Android
        /// instead copies text set with BufferType.Spannable into a spannable buffer.
        /// </summary>
        public void SetText(Java.Lang.ICharSequence value, BufferType type) => SetText(value);

        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; }
        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
        public Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }

        /// <summary>
        /// This stub drops text colours, typefaces and the highlight colour, so nothing it shows
        /// reflects them. Android applies all three to the drawn text.
        /// </summary>
        public void SetTextColor(Color color) { }
        public void SetTextColor(ColorStateList colors) { }
        public void SetText(int resid) => Text = Context.GetString(resid);
        public void SetTypeface(Typeface tf, TypefaceStyle style) { }
        public void SetHighlightColor(Color color) { }

        internal override string Describe()
        {
            string shown = Text;
            if (TransformationMethod is Android.Text.Method.PasswordTransformationMethod) shown = new string('•', shown.Length);
            string d = "\"" + shown.Replace("\n", "\\n") + "\"";
            if ((this is EditText || shown.Length == 0) && !string.IsNullOrEmpty(Hint)) d += " hint=\"" + Hint + "\"";
            return d;
        }

        public enum BufferType
        {
            Spannable = 1,
        }

        public partial class EditorActionEventArgs : EventArgs
        {
            public Android.Views.InputMethods.ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    [Register("android/widget/EditText")]
    public partial class EditText : TextView
    {
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }
    }

    [Register("android/widget/Button")]
    public partial class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    [Register("android/widget/CompoundButton")]
    public abstract partial class CompoundButton : Button
    {
        bool isChecked;

        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is StandInAttributeSet a && a.Get("checked") == "true") isChecked = true;
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public ColorStateList ButtonTintList { get; set; }

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                if (value && this is RadioButton radio && ParentGroup is RadioGroup group) group.UncheckOthers(radio);
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        internal override bool HandlesTap => true;

        /// <summary>A tap toggles (radio buttons only turn on).</summary>
        public override bool PerformClick()
        {
            if (this is RadioButton) Checked = true; else Checked = !Checked;
            base.PerformClick();
            return true;
        }

        internal override string Describe() => base.Describe() + (Checked ? " [x]" : " [ ]");

        public partial class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    [Register("android/widget/RadioButton")]
    public partial class RadioButton : CompoundButton
    {
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A layout's radio group: checking one of its radio buttons unchecks the others.</summary>
    [Register("android/widget/RadioGroup")]
    public partial class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal void UncheckOthers(RadioButton checkedButton)
        {
            foreach (var other in ChildViews.OfType<RadioButton>().Where(b => b != checkedButton)) other.Checked = false;
        }
    }

    [Register("android/widget/ImageView")]
    public partial class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is StandInAttributeSet a && a.Get("src") != null) Drawable = Drawable.FromAttribute(context, a.Get("src"));
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }

        public Drawable Drawable { get; private set; }

        /// <summary>The image URL a loader (Picasso) put here, shown on the screen.</summary>
        internal string ImageUrl;

        public virtual void SetImageResource(int resId) { Drawable = resId == 0 ? null : Context.Resources.GetDrawable(resId); ImageUrl = null; }
        public virtual void SetImageDrawable(Drawable drawable) { Drawable = drawable; ImageUrl = null; }
        /// <summary>
        /// This stub ignores colour filters. Android tints the drawn image with them.
        /// </summary>
        public void SetColorFilter(Color color) { }
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
        public void ClearColorFilter() { }

        internal override string Describe() => ImageUrl != null ? "image=" + ImageUrl : Drawable != null ? "image=" + Drawable : null;
    }

    [Register("android/widget/ImageButton")]
    public partial class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    [Register("android/widget/ProgressBar")]
    public partial class ProgressBar : View
    {
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>A device's progress bar always has its spinner drawable.</summary>
        public Drawable IndeterminateDrawable { get; set; } = new GradientDrawable();
        public ColorStateList IndeterminateTintList { get; set; }

        internal override string Describe() => "(busy)";
    }

    [Register("android/widget/FrameLayout")]
    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(StandInAttributeSet attrs) => new LayoutParams(attrs);

        public new partial class LayoutParams : MarginLayoutParams
        {
            internal LayoutParams(StandInAttributeSet attrs) : base(attrs) { }
        }
    }

    [Register("android/widget/LinearLayout")]
    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(StandInAttributeSet attrs) => new LayoutParams(attrs);

        public new partial class LayoutParams : MarginLayoutParams
        {
            internal LayoutParams(StandInAttributeSet attrs) : base(attrs) { }
        }
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public enum LayoutRules
    {
        AlignParentLeft = 9,
    }

    [Register("android/widget/RelativeLayout")]
    public partial class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(StandInAttributeSet attrs) => new LayoutParams(attrs);

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            internal LayoutParams(StandInAttributeSet attrs) : base(attrs) { }
            /// <summary>
            /// AddRule records nothing in this stub, so the view's position never changes. Android
            /// stores the rule in the layout parameters and applies it at layout.
            /// </summary>
            public void AddRule(LayoutRules verb) { }
        }
    }

    [Register("android/widget/ScrollView")]
    public partial class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    [Register("android/widget/HorizontalScrollView")]
    public partial class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>Shown text messages are recorded by the device.</summary>
    public partial class Toast : Java.Lang.Object
    {
        string text;
        public Toast(Context context) { }
        public ToastLength Duration { get; set; }
        public View View { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { text = text, Duration = duration };

        public void Show()
        {
            string shown = text;
            if (shown == null && View != null) shown = string.Join(" ", ScreenWriter.Texts(View));
            Device.Note("toast: " + shown);
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    #region Adapters and lists
    public partial interface IAdapter : IJavaObject
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public partial interface IListAdapter : IAdapter
    {
    }

    public partial interface ISpinnerAdapter : IAdapter
    {
    }

    /// <summary>A list adapter; NotifyDataSetChanged makes the list ask it again.</summary>
    [Register("android/widget/BaseAdapter")]
    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal event Action Changed;

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract partial class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        /// <summary>An item for Java callers: the C# item boxed when it is not a Java object.</summary>
        public override Java.Lang.Object GetItem(int position)
        {
            object item = this[position];
            return item as Java.Lang.Object ?? (item is string s ? (Java.Lang.Object)s : null);
        }
    }

    /// <summary>A list of adapter items. The device asks the adapter for every item's view.</summary>
    public abstract partial class AdapterView : ViewGroup
    {
        readonly List<View> itemViews = new List<View>();
        IAdapter adapter;
        bool dirty;

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public IOnItemClickListener OnItemClickListener { get; set; }

        internal IAdapter RawAdapter
        {
            get => adapter;
            set
            {
                if (adapter is BaseAdapter old) old.Changed -= MarkDirty;
                adapter = value;
                if (adapter is BaseAdapter b) b.Changed += MarkDirty;
                itemViews.Clear();
                MarkDirty();
            }
        }

        void MarkDirty()
        {
            if (dirty) return;
            dirty = true;
            Device.Ui.Post(LayoutItems);
        }

        /// <summary>The layout pass: each item's view, with the old views handed back for reuse.</summary>
        internal void LayoutItems()
        {
            dirty = false;
            var old = itemViews.ToList();
            itemViews.Clear();
            if (adapter == null) return;
            int count = adapter.Count;
            // This stub builds a view for every item, not just the rows that fit on screen as
            // Android's ListView does. It also offers the old view at the same position for reuse,
            // whereas Android recycles scrapped views by their item view type.
            for (int i = 0; i < count; i++)
            {
                var v = adapter.GetView(i, i < old.Count ? old[i] : null, this);
                if (v != null) itemViews.Add(v);
            }
        }

        internal override IEnumerable<View> ChildViews => base.ChildViews.Concat(itemViews);
        internal IReadOnlyList<View> ItemViews => itemViews;
        internal void FlushLayout() { if (dirty) LayoutItems(); }

        /// <summary>
        /// This is always 0 in this stub. Android reports the index of the first row on screen,
        /// which changes as the list scrolls.
        /// </summary>
        public int FirstVisiblePosition => 0;
        internal bool HasItemClickHandlers => OnItemClickListener != null;

        public bool PerformItemClick(View view, int position, long id)
        {
            OnItemClickListener?.OnItemClick(this, view, position, id);
            return OnItemClickListener != null;
        }

        internal override string Describe() => $"({adapter?.Count ?? 0} items)";

        public partial interface IOnItemClickListener : IJavaObject
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }
    }

    public abstract partial class AbsListView : AdapterView
    {
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ScrollEventArgs> Scroll;
        /// <summary>
        /// The listener is dropped and Scroll is never raised in this stub. Android reports
        /// scrolling through both as the list moves.
        /// </summary>
        public void SetOnScrollListener(IOnScrollListener l) { }

        public partial interface IOnScrollListener : IJavaObject
        {
        }

        public partial class ScrollEventArgs : EventArgs
        {
        }
    }

    public enum ScrollState
    {
        Idle = 0,
    }

    [Register("android/widget/ListView")]
    public partial class ListView : AbsListView
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public IListAdapter Adapter
        {
            get => (IListAdapter)RawAdapter;
            set => RawAdapter = value;
        }

        public bool TextFilterEnabled { get; set; }
        public bool FastScrollEnabled { get; set; }
        public bool FastScrollAlwaysVisible { get; set; }
    }

    /// <summary>A popup menu from Resources/menu; the device shows it until an item is picked.</summary>
    public partial class PopupMenu : Java.Lang.Object
    {
        IOnMenuItemClickListener listener;

        public PopupMenu(Context context, View anchor) { Menu = new Android.Views.Menu(); }
        public PopupMenu(Context context, View anchor, GravityFlags gravity) : this(context, anchor) { }

        public IMenu Menu { get; }
        public MenuInflater MenuInflater => new MenuInflater();
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public void Inflate(int menuRes) => MenuInflater.Inflate(menuRes, Menu);
        public void SetOnMenuItemClickListener(IOnMenuItemClickListener l) => listener = l;
        public void Show() => Device.ShowingPopup = this;
        public void Dismiss() { if (Device.ShowingPopup == this) Device.ShowingPopup = null; }

        internal void Pick(IMenuItem item)
        {
            Dismiss();
            if (listener != null) listener.OnMenuItemClick(item);
            MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(item));
        }

        public partial interface IOnMenuItemClickListener : IJavaObject
        {
            bool OnMenuItemClick(IMenuItem item);
        }

        public partial class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(IMenuItem item) { Item = item; }
            public IMenuItem Item { get; }
        }
    }
    #endregion

    [Register("android/widget/DatePicker")]
    public partial class DatePicker : FrameLayout
    {
        /// <summary>
        /// A new picker in this stub starts at year 0, month 0 and day 0. Android's picker starts
        /// at the current date.
        /// </summary>
        public DatePicker(Context context) : base(context) { }
        public int Year { get; private set; }
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }
        public long MinDate { get; set; }

        /// <summary>
        /// The date is stored as given and is not held at or after MinDate, as Android's picker
        /// does.
        /// </summary>
        public void UpdateDate(int year, int month, int dayOfMonth) { Year = year; Month = month; DayOfMonth = dayOfMonth; }

        internal override string Describe() => $"date={Year:D4}-{Month + 1:D2}-{DayOfMonth:D2}";
    }

    [Register("android/widget/TimePicker")]
    public partial class TimePicker : FrameLayout
    {
        /// <summary>
        /// Hour and Minute start at 0 in this stub. Android's TimePicker starts at the current
        /// time.
        /// </summary>
        public TimePicker(Context context) : base(context) { }
        public int Hour { get; set; }
        public int Minute { get; set; }
        internal override string Describe() => $"time={Hour:D2}:{Minute:D2}";
    }
}

namespace Android.Widget
{
    public enum ShowDividers
    {
        Middle = 2,
    }
}

namespace Android.Views
{
    public enum Keycode
    {
        Enter = 66,
    }

    public partial class KeyEvent : Java.Lang.Object
    {
        public Keycode KeyCode { get; }
    }
}
