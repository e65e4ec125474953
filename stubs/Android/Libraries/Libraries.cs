// Stand-in for the Android libraries and plugins the app uses: Square.Picasso (records the image
// URL on the view), Flexbox, MaterialChipView, Clans FloatingActionButton, MaterialRippleLayout,
// StickyListHeaders, AndroidSwipeLayout, UniversalVideoView, Plugin.CurrentActivity,
// Plugin.Connectivity (the device's network switch) and Plugin.FirebasePushNotification (nothing
// arrives).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidStandIn;

namespace Square.Picasso
{
    public partial interface ITransformation : IJavaObject
    {
        string Key { get; }
    }

    /// <summary>Image loading: the device does not fetch; the view records the URL.</summary>
    public partial class Picasso : Java.Lang.Object
    {
        static readonly Picasso instance = new Picasso();
        public static Picasso With(Context context) => instance;
        public RequestCreator Load(Android.Net.Uri uri) => new RequestCreator(uri?.ToString());
        public RequestCreator Load(string path) => new RequestCreator(path);
        public RequestCreator Load(int resourceId) => new RequestCreator("@drawable/" + Device.ResourceTable.NameOf(resourceId));
    }

    public partial class RequestCreator : Java.Lang.Object
    {
        readonly string url;
        int placeholderRes;
        Drawable placeholder;
        internal RequestCreator(string url) { this.url = url; }

        /// <summary>
        /// Fit, Transform and Error change nothing in this stub. The library resizes the image to
        /// the view, applies the transformation, and shows the error image when loading fails.
        /// </summary>
        public RequestCreator Fit() => this;
        public RequestCreator Transform(ITransformation transformation) => this;
        public RequestCreator Placeholder(int placeholderResId) { placeholderRes = placeholderResId; return this; }
        public RequestCreator Placeholder(Drawable placeholderDrawable) { placeholder = placeholderDrawable; return this; }
        public RequestCreator Error(int errorResId) => this;

        public void Into(ImageView target)
        {
            if (placeholder != null) target.SetImageDrawable(placeholder);
            else if (placeholderRes != 0) target.SetImageResource(placeholderRes);
            target.ImageUrl = url;
        }
    }
}

namespace Com.Google.Android.Flexbox
{
    public static partial class FlexWrap
    {
        public const int Wrap = 1;
    }

    public static partial class AlignItems
    {
        public const int FlexStart = 0;
    }

    public static partial class AlignContent
    {
        public const int SpaceAround = 4;
    }

    [Register("com/google/android/flexbox/FlexboxLayout")]
    public partial class FlexboxLayout : ViewGroup
    {
        public const int ShowDividerMiddle = 2;
        public const int FlexWrapWrap = 1;
        public const int AlignItemsFlexStart = 0;
        public const int AlignContentSpaceAround = 4;

        public FlexboxLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int FlexWrap { get; set; }
        public int AlignItems { get; set; }
        public int AlignContent { get; set; }
        /// <summary>
        /// This stub ignores the divider mode. The library draws dividers between items when the
        /// mode asks for them.
        /// </summary>
        public void SetShowDivider(int dividerMode) { }
    }
}

namespace MaterialChipView
{
    /// <summary>A chip: text, colours, selection; a tap selects it when selectable.</summary>
    [Register("com/robertlevonyan/views/chip/Chip")]
    public partial class Chip : ViewGroup
    {
        bool selected;

        public Chip(Context context) : base(context) { }

        public string ChipText { get; set; }
        public int TextColor { get; set; }
        public int BackgroundColor { get; set; }
        public int StrokeSize { get; set; }
        public int StrokeColor { get; set; }
        public int SelectedBackgroundColor { get; set; }
        public int SelectedTextColor { get; set; }
        public int SelectedStrokeColor { get; set; }
        public bool Selectable { get; set; }
        public bool IsSelected => selected;
        public event EventHandler ChipSelected;

        public void SetSelectedChip(bool isSelected) => selected = isSelected;

        internal override bool HandlesTap => Selectable || base.HandlesTap;

        public override bool PerformClick()
        {
            if (Selectable)
            {
                selected = !selected;
                ChipSelected?.Invoke(this, EventArgs.Empty);
            }
            base.PerformClick();
            return true;
        }

        internal override string Describe() => "\"" + ChipText + "\"" + (Selectable ? (selected ? " [x]" : " [ ]") : string.Empty);
    }
}

namespace Clans.Fab
{
    [Register("com/github/clans/fab/FloatingActionButton")]
    public partial class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int ColorNormal { get; set; }
        public int ColorPressed { get; set; }
        public void Show(bool animate) => Visibility = ViewStates.Visible;
        public void Hide(bool animate) => Visibility = ViewStates.Gone;
    }

    /// <summary>A menu of floating buttons: its button opens it and shows the item buttons.</summary>
    [Register("com/github/clans/fab/FloatingActionMenu")]
    public partial class FloatingActionMenu : ViewGroup
    {
        View.IOnClickListener menuButtonListener;
        bool buttonHidden;
        readonly FloatingActionButton menuButton;

        public FloatingActionMenu(Context context, IAttributeSet attrs) : base(context, attrs) { menuButton = AddMenuButton(context); }

        /// <summary>The menu's own button is its first child; its clicks go to the menu button listener.</summary>
        FloatingActionButton AddMenuButton(Context context)
        {
            var button = new FloatingActionButton(context);
            AddView(button);
            return button;
        }

        public bool IsOpened { get; private set; }
        public int MenuButtonColorNormal { get; set; }
        public int MenuButtonColorPressed { get; set; }

        public void SetOnMenuButtonClickListener(View.IOnClickListener listener) => menuButtonListener = listener;
        /// <summary>
        /// This stub ignores the setting. With the library, an open menu closes on a touch outside
        /// it when this is set.
        /// </summary>
        public void SetClosedOnTouchOutside(bool close) { }
        public void ShowMenuButton(bool animate) => buttonHidden = false;
        public void HideMenuButton(bool animate) => buttonHidden = true;
        public void ShowMenu(bool animate) => IsOpened = true;
        public void Close(bool animate) => IsOpened = false;
        public void Toggle(bool animate) => IsOpened = !IsOpened;

        internal override bool HandlesTap => !buttonHidden;

        /// <summary>A tap on the menu's own button.</summary>
        public override bool PerformClick()
        {
            if (menuButtonListener != null) menuButtonListener.OnClick(menuButton);
            else Toggle(true);
            return true;
        }

        internal override IEnumerable<View> ScreenChildren => IsOpened ? base.ChildViews : new View[0];
        internal override string Describe() => buttonHidden ? null : IsOpened ? "(open)" : "(closed)";
    }
}

namespace Com.Balysv.Materialripple
{
    [Register("com/balysv/materialripple/MaterialRippleLayout")]
    public partial class MaterialRippleLayout : FrameLayout
    {
        public MaterialRippleLayout(Context context) : base(context) { }
        public MaterialRippleLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>Wraps a view in a ripple layout.</summary>
        public static RippleBuilder On(View view) => new RippleBuilder(view);

        public partial class RippleBuilder : Java.Lang.Object
        {
            readonly View child;
            internal RippleBuilder(View child) { this.child = child; }
            public RippleBuilder RippleOverlay(bool overlay) => this;
            public RippleBuilder RippleAlpha(float alpha) => this;
            public RippleBuilder RippleColor(int color) => this;
            public RippleBuilder RippleHover(bool hover) => this;

            public MaterialRippleLayout Create()
            {
                // The child is not removed from its current parent or replaced there by the new
                // layout, as the library's builder does. The returned layout stays unattached
                // until a caller adds it.
                var layout = new MaterialRippleLayout(child.Context) { LayoutParameters = child.LayoutParameters };
                layout.AddView(child, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
                return layout;
            }
        }
    }
}

namespace com.refractored.components.stickylistheaders
{
    public partial interface IStickyListHeadersAdapter : IListAdapter
    {
    }

    /// <summary>A list with section headers: the adapter is asked for each item.</summary>
    [Register("se/emilsjolander/stickylistheaders/StickyListHeadersListView")]
    public partial class StickyListHeadersListView : ListView
    {
        public StickyListHeadersListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public new IStickyListHeadersAdapter Adapter
        {
            get => (IStickyListHeadersAdapter)RawAdapter;
            set => RawAdapter = value;
        }
    }
}

namespace AndroidSwipeLayout
{
    [Register("com/daimajia/swipe/SwipeLayout")]
    public partial class SwipeLayout : FrameLayout
    {
        public SwipeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Drag edges and Close have no effect because nothing swipes in this stub. The library
        /// lets the user drag the child out from that edge, and Close slides it back.
        /// </summary>
        public void AddDrag(DragEdge dragEdge, View child) { }
        public void Close() { }
        public void RemoveAllSwipeDeniers() { }

        public sealed partial class DragEdge : Java.Lang.Object
        {
            public static readonly DragEdge Right = new DragEdge();
        }
    }
}

namespace AndroidSwipeLayout.Util
{
    public static partial class Attributes
    {
        public sealed partial class Mode : Java.Lang.Object
        {
            public static readonly Mode Single = new Mode();
        }
    }
}

namespace AndroidSwipeLayout.Adapters
{
    public abstract partial class BaseSwipeAdapter : BaseAdapter
    {
        public AndroidSwipeLayout.Util.Attributes.Mode Mode { get; set; } = AndroidSwipeLayout.Util.Attributes.Mode.Single;
        public abstract int GetSwipeLayoutResourceId(int position);
        public abstract View GenerateView(int position, ViewGroup parent);
        public abstract void FillValues(int position, View convertView);

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var v = convertView ?? GenerateView(position, parent);
            FillValues(position, v);
            return v;
        }
    }
}

namespace Com.UniversalVideoViewLib
{
    /// <summary>A video view: the device cannot play video; it keeps the path and position.</summary>
    [Register("com/universalvideoview/UniversalVideoView")]
    public partial class UniversalVideoView : FrameLayout
    {
        public UniversalVideoView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        string path;
        public bool IsPlaying { get; private set; }
        public int CurrentPosition { get; private set; }
        public void SetMediaController(UniversalMediaController controller) { }
        public void SetVideoPath(string path) => this.path = path;
        public void SetVideoViewCallback(IVideoViewCallback callback) { }
        public void SeekTo(int msec) => CurrentPosition = msec;
        public void Start() => IsPlaying = true;
        public void Pause() => IsPlaying = false;
        public void SetFullscreen(bool fullscreen) { }
        internal override string Describe() => "video=" + path + (IsPlaying ? " (playing)" : string.Empty);

        public partial interface IVideoViewCallback : IJavaObject
        {
        }
    }

    [Register("com/universalvideoview/UniversalMediaController")]
    public partial class UniversalMediaController : FrameLayout
    {
        public UniversalMediaController(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void SetMediaPlayer(UniversalVideoView player) { }
    }
}

namespace Android.Media
{
    public partial class MediaPlayer : Java.Lang.Object
    {
    }
}

namespace Plugin.CurrentActivity
{
    public partial interface ICurrentActivity
    {
        Android.App.Activity Activity { get; set; }
    }

    /// <summary>The activity the app last saw created, started or resumed.</summary>
    public static partial class CrossCurrentActivity
    {
        static readonly CurrentActivityImplementation current = new CurrentActivityImplementation();
        public static ICurrentActivity Current => current;

        sealed class CurrentActivityImplementation : ICurrentActivity
        {
            public Android.App.Activity Activity { get; set; }
        }
    }
}

namespace Plugin.Connectivity.Abstractions
{
    public partial interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    /// <summary>The device's network switch ("network on|off"); on unless the user turns it off.</summary>
    public static partial class CrossConnectivity
    {
        static readonly ConnectivityImplementation current = new ConnectivityImplementation();
        public static Plugin.Connectivity.Abstractions.IConnectivity Current => current;

        sealed class ConnectivityImplementation : Plugin.Connectivity.Abstractions.IConnectivity
        {
            public bool IsConnected => Device.NetworkOn;
        }
    }
}

namespace Plugin.FirebasePushNotification.Abstractions
{
    public partial interface IFirebasePushNotification
    {
        void Subscribe(string topic);
        void Unsubscribe(string topic);
        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        event FirebasePushNotificationDataEventHandler OnNotificationReceived;
        event FirebasePushNotificationResponseEventHandler OnNotificationOpened;
        event FirebasePushNotificationDataEventHandler OnNotificationDeleted;
        event FirebasePushNotificationErrorEventHandler OnNotificationError;
    }

    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);
    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);
    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);
    public delegate void FirebasePushNotificationErrorEventHandler(object source, FirebasePushNotificationErrorEventArgs e);

    public partial class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public string Token { get; }
    }

    public partial class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public IDictionary<string, object> Data { get; }
    }

    public partial class FirebasePushNotificationResponseEventArgs : EventArgs
    {
    }

    public partial class FirebasePushNotificationErrorEventArgs : EventArgs
    {
    }
}

namespace Plugin.FirebasePushNotification
{
    using Plugin.FirebasePushNotification.Abstractions;

    /// <summary>Push notifications: topics are subscribed to; no message arrives.</summary>
    public static partial class CrossFirebasePushNotification
    {
        static readonly PushImplementation current = new PushImplementation();
        public static IFirebasePushNotification Current => current;

        sealed class PushImplementation : IFirebasePushNotification
        {
            public void Subscribe(string topic) { }
            public void Unsubscribe(string topic) { }
            public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
            public event FirebasePushNotificationDataEventHandler OnNotificationReceived;
            public event FirebasePushNotificationResponseEventHandler OnNotificationOpened;
            public event FirebasePushNotificationDataEventHandler OnNotificationDeleted;
            public event FirebasePushNotificationErrorEventHandler OnNotificationError;
        }
    }

    public static partial class FirebasePushNotificationManager
    {
        public static string DefaultNotificationChannelId { get; set; }
        public static string DefaultNotificationChannelName { get; set; }
        /// <summary>
        /// Initialize does nothing in this stub. The library sets up Firebase messaging and token
        /// handling and, when asked, creates the default notification channel.
        /// </summary>
        public static void Initialize(Context context, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true) { }
    }
}

namespace Android.Webkit
{
    /// <summary>A web view: it keeps the HTML it was given (nothing is rendered).</summary>
    [Register("android/webkit/WebView")]
    public partial class WebView : Android.Widget.AbsoluteLayout
    {
        string data;
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebSettings Settings { get; } = new WebSettings();
        public void LoadData(string data, string mimeType, string encoding) => this.data = data;
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => this.data = data;
        internal override string Describe() => data == null ? null : "html=\"" + System.Text.RegularExpressions.Regex.Replace(data, "<[^>]+>", " ").Trim() + "\"";
    }

    public partial class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
    }
}

namespace Android.Widget
{
    [Register("android/widget/AbsoluteLayout")]
    public partial class AbsoluteLayout : ViewGroup
    {
        public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
