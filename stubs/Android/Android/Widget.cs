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

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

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
            var before = text;
            text = value;
            TextChanged?.Invoke(this, new TextChangedEventArgs(value, 0, before.Length(), value.Length()));
        }

        public void SetText(Java.Lang.ICharSequence value, BufferType type) => SetText(value);

        public string Hint { get; set; }
        public Color CurrentTextColor { get; private set; }
        public Typeface Typeface { get; private set; }
        public GravityFlags Gravity { get; set; }
        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
        public Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }

        public void SetTextColor(Color color) => CurrentTextColor = color;
        public void SetTextColor(ColorStateList colors) => CurrentTextColor = new Color(colors.DefaultColor);
        public void SetText(int resid) => Text = Context.GetString(resid);
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
        public void SetHighlightColor(Color color) { }

        /// <summary>The user pressed the keyboard's action key (Done, Search...).</summary>
        internal void PressEditorAction(Android.Views.InputMethods.ImeAction action) => EditorAction?.Invoke(this, new EditorActionEventArgs(false, action, null));

        internal override string Describe()
        {
            string shown = Text;
            if (TransformationMethod is Android.Text.Method.PasswordTransformationMethod) shown = new string('•', shown.Length);
            string d = "\"" + shown.Replace("\n", "\\n") + "\"";
            if (this is EditText && !string.IsNullOrEmpty(Hint)) d += " hint=\"" + Hint + "\"";
            return d;
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }

        public partial class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public Android.Views.InputMethods.ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    [Register("android/widget/EditText")]
    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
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

        protected CompoundButton(Context context) : base(context) { }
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
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(this, value));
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
            public CheckedChangeEventArgs(CompoundButton buttonView, bool isChecked) { ButtonView = buttonView; IsChecked = isChecked; }
            public CompoundButton ButtonView { get; }
            public bool IsChecked { get; }
        }
    }

    [Register("android/widget/CheckBox")]
    public partial class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    [Register("android/widget/RadioButton")]
    public partial class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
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

        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Drawable Drawable { get; private set; }
        public ColorFilter ColorFilter { get; private set; }

        /// <summary>The image URL a loader (Picasso) put here, shown on the screen.</summary>
        internal string ImageUrl;

        public virtual void SetImageResource(int resId) { Drawable = resId == 0 ? null : Context.Resources.GetDrawable(resId); ImageUrl = null; }
        public virtual void SetImageDrawable(Drawable drawable) { Drawable = drawable; ImageUrl = null; }
        public void SetColorFilter(Color color) => ColorFilter = new PorterDuffColorFilter(color, PorterDuff.Mode.SrcAtop);
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
        public void ClearColorFilter() => ColorFilter = null;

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
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>A device's progress bar always has its spinner drawable.</summary>
        public Drawable IndeterminateDrawable { get; set; } = new GradientDrawable();
        public ColorStateList IndeterminateTintList { get; set; }
        public int Progress { get; set; }
        public int Max { get; set; } = 100;

        internal override string Describe() => "(busy)";
    }

    [Register("android/widget/FrameLayout")]
    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(StandInAttributeSet attrs) => new LayoutParams(attrs);

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            internal LayoutParams(StandInAttributeSet attrs) : base(attrs) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    [Register("android/widget/LinearLayout")]
    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is StandInAttributeSet a && a.Get("orientation") == "vertical") Orientation = Orientation.Vertical;
        }
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Orientation Orientation { get; set; }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(StandInAttributeSet attrs) => new LayoutParams(attrs);

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams p) : base(p) { }
            internal LayoutParams(StandInAttributeSet attrs) : base(attrs) { }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public enum LayoutRules
    {
        LeftOf = 0,
        RightOf = 1,
        Above = 2,
        Below = 3,
        AlignParentLeft = 9,
        AlignParentTop = 10,
        AlignParentRight = 11,
        AlignParentBottom = 12,
        CenterInParent = 13,
        CenterHorizontal = 14,
        CenterVertical = 15,
    }

    [Register("android/widget/RelativeLayout")]
    public partial class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(StandInAttributeSet attrs) => new LayoutParams(attrs);

        public new partial class LayoutParams : MarginLayoutParams
        {
            readonly Dictionary<LayoutRules, int> rules = new Dictionary<LayoutRules, int>();
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams p) : base(p) { }
            internal LayoutParams(StandInAttributeSet attrs) : base(attrs) { }
            public void AddRule(LayoutRules verb) => rules[verb] = -1;
            public void AddRule(LayoutRules verb, int subject) => rules[verb] = subject;
        }
    }

    [Register("android/widget/ScrollView")]
    public partial class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    [Register("android/widget/HorizontalScrollView")]
    public partial class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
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
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context) { text = context.GetString(resId), Duration = duration };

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
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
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

        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) { }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual int GetItemViewType(int position) => 0;

        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract partial class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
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

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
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
            for (int i = 0; i < count; i++)
            {
                var v = adapter.GetView(i, i < old.Count ? old[i] : null, this);
                if (v != null) itemViews.Add(v);
            }
        }

        internal override IEnumerable<View> ChildViews => base.ChildViews.Concat(itemViews);
        internal IReadOnlyList<View> ItemViews => itemViews;
        internal void FlushLayout() { if (dirty) LayoutItems(); }

        public int FirstVisiblePosition => 0;
        internal bool HasItemClickHandlers => ItemClick != null || OnItemClickListener != null;

        public bool PerformItemClick(View view, int position, long id)
        {
            var args = new ItemClickEventArgs(this, view, position, id);
            OnItemClickListener?.OnItemClick(this, view, position, id);
            ItemClick?.Invoke(this, args);
            return ItemClick != null || OnItemClickListener != null;
        }

        internal override string Describe() => $"({adapter?.Count ?? 0} items)";

        public partial interface IOnItemClickListener : IJavaObject
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public partial class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract partial class AbsListView : AdapterView
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ScrollEventArgs> Scroll;
        public void SetOnScrollListener(IOnScrollListener l) { }

        public partial interface IOnScrollListener : IJavaObject
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState);
        }

        public partial class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
            {
                View = view; FirstVisibleItem = firstVisibleItem; VisibleItemCount = visibleItemCount; TotalItemCount = totalItemCount;
            }
            public AbsListView View { get; }
            public int FirstVisibleItem { get; }
            public int VisibleItemCount { get; }
            public int TotalItemCount { get; }
        }
    }

    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1,
        Fling = 2,
    }

    [Register("android/widget/ListView")]
    public partial class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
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
        readonly Context context;
        IOnMenuItemClickListener listener;

        public PopupMenu(Context context, View anchor) { this.context = context; Menu = new Android.Views.Menu(context); }
        public PopupMenu(Context context, View anchor, GravityFlags gravity) : this(context, anchor) { }

        public IMenu Menu { get; }
        public MenuInflater MenuInflater => new MenuInflater(context);
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public void Inflate(int menuRes) => MenuInflater.Inflate(menuRes, Menu);
        public void SetOnMenuItemClickListener(IOnMenuItemClickListener l) => listener = l;
        public void Show() => Device.ShowingPopup = this;
        public void Dismiss() { if (Device.ShowingPopup == this) Device.ShowingPopup = null; }

        internal void Pick(IMenuItem item)
        {
            Dismiss();
            if (listener != null) listener.OnMenuItemClick(item);
            MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(true, item));
        }

        public partial interface IOnMenuItemClickListener : IJavaObject
        {
            bool OnMenuItemClick(IMenuItem item);
        }

        public partial class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
    }
    #endregion

    [Register("android/widget/DatePicker")]
    public partial class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }
        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int Year { get; private set; }
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }
        public DateTime DateTime => new DateTime(Year, Month + 1, DayOfMonth);
        public long MinDate { get; set; }

        public void UpdateDate(int year, int month, int dayOfMonth) { Year = year; Month = month; DayOfMonth = dayOfMonth; }

        internal override string Describe() => $"date={Year:D4}-{Month + 1:D2}-{DayOfMonth:D2}";
    }

    [Register("android/widget/TimePicker")]
    public partial class TimePicker : FrameLayout
    {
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
        None = 0,
        Beginning = 1,
        Middle = 2,
        End = 4,
    }
}

namespace Android.Views
{
    public enum Keycode
    {
        Back = 4,
        Enter = 66,
    }

    public enum FocusSearchDirection
    {
        Up = 33,
        Down = 130,
    }

    public partial class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { KeyCode = code; }
        public Keycode KeyCode { get; }
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }
}
