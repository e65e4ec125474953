// Stand-in for Android.Views (Mono.Android): View and ViewGroup keep their state and raise their
// events; LayoutInflater builds view trees from Resources/layout; Window, menus, animations.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using AndroidStandIn;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        CenterHorizontal = 1,
        Right = 5,
        Bottom = 80,
    }

    public partial interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
    }

    /// <summary>A view: it keeps what is set on it and raises Click/FocusChange when the user acts.</summary>
    [Register("android/view/View")]
    public partial class View : Java.Lang.Object
    {
        ViewStates visibility;
        bool enabled = true;
        bool clickable;
        IOnClickListener clickListener;
        IOnFocusChangeListener focusListener;
        EventHandler click;
        bool focused;

        public View(Context context) { Context = context; }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            if (attrs is StandInAttributeSet a) ApplyViewAttributes(a);
        }

        public Context Context { get; private set; }
        public virtual int Id { get; set; }
        public Java.Lang.Object Tag { get; set; }

        public virtual ViewStates Visibility
        {
            get => visibility;
            set => visibility = value;
        }

        public virtual bool Enabled
        {
            get => enabled;
            set => enabled = value;
        }

        public bool Clickable
        {
            get => clickable;
            set => clickable = value;
        }

        public bool Focusable { get; set; }
        public virtual bool Selected { get; set; }
        public float Alpha { get; set; } = 1;
        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent => ParentGroup;
        internal ViewGroup ParentGroup { get; set; }
        public View RootView { get { View v = this; while (v.ParentGroup != null) v = v.ParentGroup; return v; } }

        /// <summary>Nothing is laid out: sizes read as the layout asked, or 0.</summary>
        public int Width => LayoutParameters != null && LayoutParameters.Width > 0 ? LayoutParameters.Width : 0;
        /// <summary>
        /// Height reads the same way as Width: MatchParent (-1) and WrapContent (-2) both give 0,
        /// where Android gives the size measured in layout.
        /// </summary>
        public int Height => LayoutParameters != null && LayoutParameters.Height > 0 ? LayoutParameters.Height : 0;
        /// <summary>
        /// Always 0 here, where Android gives the view's position within its parent after layout.
        /// </summary>
        public int Top => 0;

        public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();

        #region Background
        public Drawable Background { get; set; }
        public Android.Content.Res.ColorStateList BackgroundTintList { get; set; }

        public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Context.Resources.GetDrawable(resid);
        #endregion

        #region Padding
        /// <summary>
        /// Padding is dropped here, unlike Android, which stores it and lays the content out inside
        /// it.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
        #endregion

        #region Clicks and focus
        public event EventHandler Click
        {
            add { click += value; Clickable = true; }
            remove { click -= value; }
        }

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public void SetOnClickListener(IOnClickListener l)
        {
            clickListener = l;
            if (l != null) Clickable = true;
        }

        public IOnFocusChangeListener OnFocusChangeListener { get => focusListener; set => focusListener = value; }
        public void SetOnScrollChangeListener(IOnScrollChangeListener l) { }

        /// <summary>Whether a tap here does something (a click handler or clickable flag).</summary>
        internal virtual bool HandlesTap => Clickable || click != null || clickListener != null;

        public virtual bool PerformClick()
        {
            bool handled = false;
            if (clickListener != null) { clickListener.OnClick(this); handled = true; }
            if (click != null) { click(this, EventArgs.Empty); handled = true; }
            return handled;
        }

        /// <summary>
        /// Focus is always taken and true is returned, even for a view that is not focusable or not
        /// visible. Android refuses such a view and returns false.
        /// </summary>
        public bool RequestFocus()
        {
            if (focused) return true;
            var current = RootView.FindFocus();
            if (current != null && current != this) current.SetFocused(false);
            SetFocused(true);
            return true;
        }


        internal void SetFocused(bool value)
        {
            focused = value;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(value));
            focusListener?.OnFocusChange(this, value);
        }

        public View FindFocus()
        {
            if (focused) return this;
            foreach (var c in ChildViews) { var f = c.FindFocus(); if (f != null) return f; }
            return null;
        }

        public partial interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public partial interface IOnFocusChangeListener : IJavaObject
        {
            void OnFocusChange(View v, bool hasFocus);
        }

        public partial interface IOnScrollChangeListener : IJavaObject
        {
        }

        public partial class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }
        #endregion

        #region Finding views
        /// <summary>Children for traversal (a ViewGroup's children, a list's item views).</summary>
        internal virtual IEnumerable<View> ChildViews => Enumerable.Empty<View>();

        /// <summary>Children the user sees (a closed menu or another pager page hides some).</summary>
        internal virtual IEnumerable<View> ScreenChildren => ChildViews;

        public View FindViewById(int id)
        {
            if (id == 0) return null;
            if (Id == id) return this;
            foreach (var c in ChildViews)
            {
                var found = c.FindViewById(id);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Like a device, a view of another type under the id fails the cast.</summary>
        public T FindViewById<T>(int id) where T : View
        {
            var v = FindViewById(id);
            if (v == null) return null;
            return v as T ?? throw new InvalidCastException($"{v.GetType().FullName} cannot be cast to {typeof(T).FullName} (id {Device.ResourceTable?.NameOf(id)})");
        }
        #endregion

        #region Messages and animation (nothing moves)
        public bool Post(Java.Lang.IRunnable action) { Device.Ui.Post(action.Run); return true; }
        /// <summary>
        /// Always null here, where Android gives the token of the window the view is attached to.
        /// </summary>
        public Android.OS.IBinder WindowToken => null;
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator();
        public void StartAnimation(Android.Views.Animations.Animation animation) { }
        public void Invalidate() { }
        /// <summary>
        /// Always false here; Android's View returns true for a clickable view.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        protected virtual void OnDraw(Canvas canvas) { }
        #endregion

        #region Attributes from a layout
        void ApplyViewAttributes(StandInAttributeSet a)
        {
            string id = a.Get("id");
            if (id != null) Id = Device.ResourceTable.IdFromAttribute(id);
            switch (a.Get("visibility"))
            {
                case "gone": visibility = ViewStates.Gone; break;
                case "invisible": visibility = ViewStates.Invisible; break;
            }
            if (a.Get("enabled") == "false") enabled = false;
            if (a.Get("clickable") == "true") clickable = true;
            string tag = a.Get("tag");
            if (tag != null) Tag = Device.ResourceTable.Resolve(tag);
            string background = a.Get("background");
            if (background != null) Background = Drawable.FromAttribute(Context, background);
            string alpha = a.Get("alpha");
            if (alpha != null && float.TryParse(alpha, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float al)) Alpha = al;
        }
        #endregion

        /// <summary>What the device shows for this view on the screen (text, state), or null.</summary>
        internal virtual string Describe() => null;

        internal string IdName => Id == 0 ? null : Device.ResourceTable?.NameOf(Id);
    }

    /// <summary>A view holding children.</summary>
    [Register("android/view/ViewGroup")]
    public abstract partial class ViewGroup : View, IViewParent
    {
        IViewParent IViewParent.Parent => Parent;

        readonly List<View> children = new List<View>();

        protected ViewGroup(Context context) : base(context) { }
        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override IEnumerable<View> ChildViews => children;

        /// <summary>As on Android, a group's selected state is passed on to its children.</summary>
        public override bool Selected
        {
            get => base.Selected;
            set { base.Selected = value; foreach (var child in children) child.Selected = value; }
        }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public virtual void AddView(View child) => AddView(child, -1, null);
        public virtual void AddView(View child, ViewGroup.LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            if (child.ParentGroup != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (@params != null) child.LayoutParameters = @params;
            else if (child.LayoutParameters == null) child.LayoutParameters = GenerateDefaultLayoutParams();
            child.ParentGroup = this;
            // An index past the end appends here, where Android throws IndexOutOfBoundsException;
            // -1 appends in both.
            if (index < 0 || index > children.Count) children.Add(child);
            else children.Insert(index, child);
        }

        public virtual void RemoveView(View view)
        {
            if (children.Remove(view)) view.ParentGroup = null;
        }


        public virtual void RemoveAllViews()
        {
            foreach (var c in children) c.ParentGroup = null;
            children.Clear();
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>Layout params for a child read from a layout file (the container's own kind).</summary>
        internal virtual LayoutParams GenerateLayoutParams(StandInAttributeSet attrs) => new MarginLayoutParams(attrs);

        [Register("android/view/ViewGroup$LayoutParams")]
        public partial class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            internal LayoutParams(StandInAttributeSet attrs)
            {
                Width = attrs.Size("layout_width");
                Height = attrs.Size("layout_height");
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        [Register("android/view/ViewGroup$MarginLayoutParams")]
        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            internal MarginLayoutParams(StandInAttributeSet attrs) : base(attrs) { }

            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
        }
    }

    /// <summary>Layout listeners hear of the layout pass that follows their registration.</summary>
    public partial class ViewTreeObserver : Java.Lang.Object
    {
        readonly List<IOnGlobalLayoutListener> listeners = new List<IOnGlobalLayoutListener>();

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener)
        {
            listeners.Add(listener);
            // The listener is called once, on the next UI turn, and only if it is still
            // registered. Android calls it again after every later layout pass until it is
            // removed.
            Device.Ui.Post(() => { if (listeners.Contains(listener)) listener.OnGlobalLayout(); });
        }

        public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener victim) => listeners.Remove(victim);

        public partial interface IOnGlobalLayoutListener : IJavaObject
        {
            void OnGlobalLayout();
        }
    }

    /// <summary>Animations end at once.</summary>
    public partial class ViewPropertyAnimator : Java.Lang.Object
    {
        public ViewPropertyAnimator Rotation(float value) => this;
        public void Start() { }
    }

    public partial class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        public ContextThemeWrapper(Context baseContext, int themeResId) : base(baseContext) { }
    }

    /// <summary>Builds views from Resources/layout XML.</summary>
    [Register("android/view/LayoutInflater")]
    public partial class LayoutInflater : Java.Lang.Object
    {
        public LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflater.Inflate(Context, resource, root, attachToRoot);
    }

    [Flags]
    public enum WindowManagerFlags
    {
        TranslucentStatus = 0x4000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000),
    }

    public enum WindowFeatures
    {
        NoTitle = 1,
    }

    [Flags]
    public enum SoftInput
    {
        AdjustResize = 0x10,
        AdjustPan = 0x20,
        AdjustNothing = 0x30,
    }

    public partial class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public GravityFlags Gravity { get; set; }
        public int X { get; set; }
        public int Y { get; set; }

        public void CopyFrom(WindowManagerLayoutParams o)
        {
            // Copies only size, gravity and position and returns nothing, where Android copies
            // every field and returns flags of what changed.
            Width = o.Width; Height = o.Height; Gravity = o.Gravity; X = o.X; Y = o.Y;
        }
    }

    /// <summary>An activity's or dialog's window: the decor view holding the content.</summary>
    [Register("android/view/Window")]
    public partial class Window : Java.Lang.Object
    {
        readonly Android.Widget.FrameLayout content;

        internal Window(Context context)
        {
            DecorView = new Android.Widget.FrameLayout(context);
            content = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            ((ViewGroup)DecorView).AddView(content);
        }

        public View DecorView { get; }
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

        internal void SetContentView(View view)
        {
            content.RemoveAllViews();
            if (view.ParentGroup != null) view.ParentGroup.RemoveView(view);
            content.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
        public void SetBackgroundDrawable(Drawable drawable) { }
        public void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;
        /// <summary>
        /// Always true here; Android reports whether the feature is supported and throws once
        /// content has been set.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => true;
        /// <summary>
        /// This call and the flag calls below are ignored, so the window keeps no status bar colour
        /// and no flags.
        /// </summary>
        public void SetStatusBarColor(Color color) { }
        public void AddFlags(WindowManagerFlags flags) { }
        public void ClearFlags(WindowManagerFlags flags) { }
    }

    #region Menus
    public partial interface IMenu : IJavaObject
    {
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
    }

    public partial interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        IMenuItem SetTitle(int title);
        IMenuItem SetTitle(Java.Lang.ICharSequence title);
        IMenuItem SetVisible(bool visible);
    }

    /// <summary>A menu built from Resources/menu; the device shows its visible items.</summary>
    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public IMenuItem GetItem(int index) => Items[index];
        public int Size() => Items.Count;
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int id, string title) { ItemId = id; Title = title; }
        public int ItemId { get; }
        public string Title { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public IMenuItem SetTitle(int title) { Title = Device.Resources.GetString(title); return this; }
        public IMenuItem SetTitle(Java.Lang.ICharSequence title) { Title = title?.ToString(); return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
    }

    /// <summary>Reads Resources/menu XML into a menu.</summary>
    public partial class MenuInflater : Java.Lang.Object
    {
        public void Inflate(int menuRes, IMenu menu)
        {
            var doc = Device.ResourceTable.Xml(menuRes, "menu");
            var target = (Menu)menu;
            // Descendants flattens the items of nested sub-menus into the one list, where Android
            // builds a sub-menu for each.
            foreach (var e in doc.Descendants().Where(x => x.Name.LocalName == "item"))
            {
                var a = new StandInAttributeSet(e);
                int id = Device.ResourceTable.IdFromAttribute(a.Get("id") ?? string.Empty);
                var item = new MenuItem(id, a.Text("title"));
                if (a.Get("visible") == "false") item.SetVisible(false);
                target.Items.Add(item);
            }
        }
    }
    #endregion

    public partial class MotionEvent : Java.Lang.Object
    {
    }
}

namespace Android.Views.Animations
{
    /// <summary>An animation loaded from Resources/anim; it ends at once.</summary>
    public partial class Animation : Java.Lang.Object
    {
    }

    public static partial class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id)
        {
            // The XML is read and then dropped, so the animation returned does nothing; Android
            // builds the animation the XML describes.
            Device.ResourceTable.Xml(id, "anim");
            return new Animation();
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Done = 6,
        Next = 5,
    }

    [Flags]
    public enum HideSoftInputFlags
    {
    }

    [Flags]
    public enum ShowFlags
    {
    }

    /// <summary>There is no on-screen keyboard; the calls are accepted.</summary>
    public partial class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Both calls do nothing and return true, where Android returns whether the keyboard was
        /// hidden or shown.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
        public bool ShowSoftInput(View view, ShowFlags flags) => true;
    }
}

namespace Android.OS
{
    public partial interface IBinder : IJavaObject
    {
    }
}
