// Stand-in for the Android Support v7 libraries (AppCompat, RecyclerView, CardView): an
// AppCompat activity with its action bar, and a RecyclerView that asks its adapter for every item.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidStandIn;

namespace Android.Support.V7.App
{
    [Register("android/support/v7/app/AppCompatActivity")]
    public partial class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) => SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
        public void SupportInvalidateOptionsMenu() => InvalidateOptionsMenu();
    }

    /// <summary>The action bar over a toolbar: title and the home (up) button.</summary>
    public partial class ActionBar : Java.Lang.Object
    {
        readonly Android.Support.V7.Widget.Toolbar toolbar;
        internal ActionBar(Android.Support.V7.Widget.Toolbar toolbar) { this.toolbar = toolbar; }

        public string Title { get => toolbar.Title; set => toolbar.Title = value; }
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => toolbar.ShowsHome = showHomeAsUp;
        public void SetHomeAsUpIndicator(int resId) { }
        public void Show() => toolbar.Visibility = ViewStates.Visible;
        public void Hide() => toolbar.Visibility = ViewStates.Gone;
    }
}

namespace Android.Support.V7.Widget
{
    [Register("android/support/v7/widget/Toolbar")]
    public partial class Toolbar : ViewGroup
    {
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Title { get; set; }
        internal bool ShowsHome;
        public void SetTitleTextColor(int color) { }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(StandInAttributeSet attrs) => new LayoutParams(attrs);

        internal override string Describe()
        {
            var parts = new List<string>();
            if (!string.IsNullOrEmpty(Title)) parts.Add("\"" + Title + "\"");
            if (ShowsHome) parts.Add("[home]");
            return parts.Count == 0 ? null : string.Join(" ", parts);
        }

        public new partial class LayoutParams : MarginLayoutParams
        {
            internal LayoutParams(StandInAttributeSet attrs) : base(attrs) { }
        }
    }

    [Register("android/support/v7/widget/CardView")]
    public partial class CardView : FrameLayout
    {
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    [Register("android/support/v7/widget/SwitchCompat")]
    public partial class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Drawable ThumbDrawable { get; set; } = new GradientDrawable();
        public Drawable TrackDrawable { get; set; } = new GradientDrawable();
    }

    [Register("android/support/v7/widget/AppCompatButton")]
    public partial class AppCompatButton : Button
    {
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A list whose adapter is asked for every item (view holders are reused across passes).</summary>
    [Register("android/support/v7/widget/RecyclerView")]
    public partial class RecyclerView : ViewGroup
    {
        Adapter adapter;
        LayoutManager layout;
        readonly List<ViewHolder> holders = new List<ViewHolder>();
        bool dirty;
        readonly HashSet<int> changedItems = new HashSet<int>();

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool NestedScrollingEnabled { get; set; } = true;

        public void SetAdapter(Adapter adapter)
        {
            if (this.adapter != null) { this.adapter.Changed -= MarkDirty; this.adapter.ItemChanged -= MarkItemDirty; }
            this.adapter = adapter;
            foreach (var h in holders) RemoveView(h.ItemView);
            holders.Clear();
            if (adapter != null) { adapter.Changed += MarkDirty; adapter.ItemChanged += MarkItemDirty; }
            MarkDirty();
        }

        public Adapter GetAdapter() => adapter;

        public void SetLayoutManager(LayoutManager layout)
        {
            this.layout = layout;
            if (layout != null) layout.RecyclerView = this;
        }

        public LayoutManager GetLayoutManager() => layout;
        public void SetItemAnimator(ItemAnimator animator) { }
        /// <summary>
        /// Listeners are dropped, so OnScrolled is never called in this stub, whereas RecyclerView
        /// calls it on scrolling and after a layout.
        /// </summary>
        public void AddOnScrollListener(OnScrollListener listener) { }
        public void ScrollToPosition(int position) { }
        public void SmoothScrollToPosition(int position) => layout?.SmoothScrollToPosition(this, new State(), position);
        public void SmoothScrollBy(int dx, int dy) { }

        public int GetChildAdapterPosition(View child)
        {
            var h = holders.FirstOrDefault(x => x.ItemView == child);
            return h?.AdapterPosition ?? -1;
        }

        void MarkDirty()
        {
            if (dirty) return;
            dirty = true;
            Device.Ui.Post(LayoutItems);
        }

        /// <summary>One item changed: only its holder is bound again, as Android does.</summary>
        void MarkItemDirty(int position)
        {
            if (dirty) return;
            if (position < 0 || position >= holders.Count) { MarkDirty(); return; }
            if (changedItems.Add(position) && changedItems.Count == 1) Device.Ui.Post(BindChangedItems);
        }

        void BindChangedItems()
        {
            var items = changedItems.ToList();
            changedItems.Clear();
            if (dirty || adapter == null) return;
            foreach (var i in items)
            {
                if (i >= holders.Count || i >= adapter.ItemCount || holders[i].ItemViewType != adapter.GetItemViewType(i)) { MarkDirty(); return; }
                adapter.OnBindViewHolder(holders[i], i);
            }
        }

        internal void FlushLayout() { if (dirty) LayoutItems(); else if (changedItems.Count > 0) BindChangedItems(); }

        /// <summary>The layout pass: a holder per item, created by type and bound to its position.</summary>
        internal void LayoutItems()
        {
            dirty = false;
            changedItems.Clear();
            if (adapter == null) return;
            int count = adapter.ItemCount;
            var old = holders.ToList();
            foreach (var h in old) RemoveView(h.ItemView);
            holders.Clear();
            // Every position gets a bound holder and an attached view, unlike RecyclerView, which
            // binds only the items that fit on screen plus a small cache.
            for (int i = 0; i < count; i++)
            {
                int type = adapter.GetItemViewType(i);
                var holder = old.FirstOrDefault(h => h.ItemViewType == type && h.AdapterPosition == i) ?? old.FirstOrDefault(h => h.ItemViewType == type);
                if (holder != null) old.Remove(holder);
                else
                {
                    holder = adapter.OnCreateViewHolder(this, type) ?? throw new Java.Lang.NullPointerException("Attempt to read from field 'android.view.View itemView' on a null object reference");
                    holder.ItemViewType = type;
                }
                holder.AdapterPosition = i;
                holders.Add(holder);
                if (holder.ItemView.ParentGroup != null) holder.ItemView.ParentGroup.RemoveView(holder.ItemView);
                AddView(holder.ItemView);
                adapter.OnBindViewHolder(holder, i);
            }
        }

        internal IReadOnlyList<ViewHolder> Holders => holders;

        internal override string Describe() => adapter == null ? null : $"({adapter.ItemCount} items)";

        public abstract partial class Adapter : Java.Lang.Object
        {
            internal event Action Changed;
            internal event Action<int> ItemChanged;

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => -1;

            public void NotifyDataSetChanged() => Changed?.Invoke();
            public void NotifyItemChanged(int position) => ItemChanged?.Invoke(position);
        }

        public abstract partial class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView ?? throw new ArgumentException("itemView may not be null"); }
            public View ItemView { get; }
            public int AdapterPosition { get; internal set; } = -1;
            public int ItemViewType { get; internal set; }
        }

        public abstract partial class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView;
            public int ItemCount => RecyclerView?.adapter?.ItemCount ?? 0;
            public int ChildCount => RecyclerView?.ChildCount ?? 0;
            public View GetChildAt(int index) => RecyclerView?.GetChildAt(index);
            public virtual void SmoothScrollToPosition(RecyclerView recyclerView, State state, int position) { }
            /// <summary>
            /// Nothing scrolls here; the scroller and its TargetPosition are ignored, as are
            /// ScrollToPosition and SmoothScrollBy on the view.
            /// </summary>
            public void StartSmoothScroll(SmoothScroller smoothScroller) { }
            public virtual bool CanScrollVertically() => false;
            public virtual void ScrollToPosition(int position) { }
        }

        public partial class State : Java.Lang.Object
        {
        }

        public abstract partial class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
        }

        public abstract partial class ItemAnimator : Java.Lang.Object
        {
        }

        public abstract partial class SmoothScroller : Java.Lang.Object
        {
            public int TargetPosition { get; set; }
        }
    }

    public partial class DefaultItemAnimator : RecyclerView.ItemAnimator
    {
    }

    public partial class LinearSmoothScroller : RecyclerView.SmoothScroller
    {
        public const int SnapToStart = -1;
        public LinearSmoothScroller(Context context) { }
        protected virtual int VerticalSnapPreference => 0;
    }

    /// <summary>Nothing is drawn, so every item counts as visible.</summary>
    public partial class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        /// <summary>
        /// reverseLayout is dropped, so items always keep adapter order, unlike
        /// LinearLayoutManager, which lays them out from the end when it is true.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; }

        public int Orientation { get; set; }
        public override bool CanScrollVertically() => Orientation == Vertical;
        public int FindFirstVisibleItemPosition() => ItemCount > 0 ? 0 : -1;
        public int FindLastCompletelyVisibleItemPosition() => ItemCount - 1;
    }

    /// <summary>Edges along the scrolling axis; nothing is laid out, so all are 0.</summary>
    public abstract partial class OrientationHelper : Java.Lang.Object
    {
        public static OrientationHelper CreateVerticalHelper(RecyclerView.LayoutManager layoutManager) => new Helper();
        public static OrientationHelper CreateHorizontalHelper(RecyclerView.LayoutManager layoutManager) => new Helper();
        public int StartAfterPadding => 0;
        public int EndAfterPadding => 0;
        public int GetDecoratedStart(View view) => 0;
        public int GetDecoratedEnd(View view) => 0;
        sealed class Helper : OrientationHelper { }
    }

    public partial class GridLayoutManager : LinearLayoutManager
    {
        /// <summary>
        /// spanCount is ignored, values below 1 included, which GridLayoutManager rejects with
        /// IllegalArgumentException; the grid behaves as a single vertical list.
        /// </summary>
        public GridLayoutManager(Context context, int spanCount) : base(context) { }
    }

    public partial class StaggeredGridLayoutManager : RecyclerView.LayoutManager
    {
        public int[] FindFirstVisibleItemPositions(int[] into)
        {
            // A null array gives an empty result here, whereas StaggeredGridLayoutManager
            // allocates one entry per span and throws for an array shorter than the span count.
            var result = into ?? new int[0];
            for (int i = 0; i < result.Length; i++) result[i] = i < ItemCount ? i : -1;
            return result;
        }

        public int[] FindLastCompletelyVisibleItemPositions(int[] into)
        {
            var result = into ?? new int[0];
            for (int i = 0; i < result.Length; i++) result[i] = i < ItemCount ? ItemCount - 1 - (ItemCount - 1 - i) % result.Length : -1;
            return result;
        }
    }
}

namespace Android.Support.Design.Widget
{
    [Register("android/support/design/widget/TextInputEditText")]
    public partial class TextInputEditText : EditText
    {
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    [Register("android/support/design/widget/TextInputLayout")]
    public partial class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    [Register("android/support/design/widget/FloatingActionButton")]
    public partial class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void SetRippleColor(Android.Content.Res.ColorStateList color) { }
    }

    [Register("android/support/design/widget/AppBarLayout")]
    public partial class AppBarLayout : LinearLayout
    {
        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<OffsetChangedEventArgs> OffsetChanged;

        public partial class OffsetChangedEventArgs : EventArgs
        {
            public int VerticalOffset { get; }
        }
    }

    [Register("android/support/design/widget/CoordinatorLayout")]
    public partial class CoordinatorLayout : FrameLayout
    {
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>Tabs; "tap tabs n" selects tab n (and the pager's page when set up with one).</summary>
    [Register("android/support/design/widget/TabLayout")]
    public partial class TabLayout : HorizontalScrollView
    {
        public const int ModeScrollable = 0;

        readonly List<Tab> tabs = new List<Tab>();
        Android.Support.V4.View.ViewPager pager;

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int TabMode { get; set; }
        public int SelectedTabPosition { get; private set; }
        public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;
        public void SetTabTextColors(int normalColor, int selectedColor) { }
        public void SetSelectedTabIndicatorColor(int color) { }

        public void SetupWithViewPager(Android.Support.V4.View.ViewPager viewPager)
        {
            pager = viewPager;
            tabs.Clear();
            var adapter = viewPager?.Adapter;
            if (adapter != null)
                for (int i = 0; i < adapter.Count; i++) tabs.Add(new Tab(this, i) { Text = adapter.GetPageTitleFormatted(i)?.ToString() });
            if (viewPager != null) viewPager.PageSelected += (s, e) => SelectedTabPosition = e.Position;
            SelectedTabPosition = viewPager?.CurrentItem ?? 0;
        }

        internal void SelectTab(int index)
        {
            SelectedTabPosition = index;
            if (pager != null) pager.CurrentItem = index;
        }

        internal override string Describe() => tabs.Count == 0 ? null : string.Join(" | ", tabs.Select((t, i) => (i == SelectedTabPosition ? "*" : string.Empty) + t.Text));

        public sealed partial class Tab : Java.Lang.Object
        {
            readonly TabLayout parent;
            readonly int position;
            internal Tab(TabLayout parent, int position) { this.parent = parent; this.position = position; }
            public string Text { get; set; }
            public Tab SetText(string text) { Text = text; return this; }
            public void Select() => parent.SelectTab(position);
        }
    }

    /// <summary>A bottom sheet's state (expanded/collapsed).</summary>
    public partial class BottomSheetBehavior : Java.Lang.Object
    {
        public const int StateExpanded = 3;
        public const int StateCollapsed = 4;

        static readonly Dictionary<View, BottomSheetBehavior> behaviors = new Dictionary<View, BottomSheetBehavior>();
        BottomSheetCallback callback;
        int state = StateCollapsed;
        View sheet;

        public static BottomSheetBehavior From(View view)
        {
            // Any view gets a behavior here, while the library throws IllegalArgumentException
            // unless the view is a child of a CoordinatorLayout with a BottomSheetBehavior in its
            // layout params.
            if (!behaviors.TryGetValue(view, out var b)) behaviors[view] = b = new BottomSheetBehavior { sheet = view };
            return b;
        }

        public int State
        {
            get => state;
            set
            {
                if (state == value) return;
                state = value;
                callback?.OnStateChanged(sheet, value);
            }
        }

        public int PeekHeight { get; set; }
        public void SetBottomSheetCallback(BottomSheetCallback callback) => this.callback = callback;

        public abstract partial class BottomSheetCallback : Java.Lang.Object
        {
            public abstract void OnSlide(View bottomSheet, float slideOffset);
            public abstract void OnStateChanged(View bottomSheet, int newState);
        }
    }

    /// <summary>A dialog sliding up from the bottom; the device lists it like any dialog.</summary>
    public partial class BottomSheetDialog : Android.App.Dialog
    {
        public BottomSheetDialog(Context context, int theme) : base(context) { }
    }
}
