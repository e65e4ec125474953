// Stand-in for the Android Support v4 library (Xamarin.Android.Support.*): fragments with their
// lifecycle and transactions, dialog fragments, ContextCompat, SwipeRefreshLayout, ViewPager.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidStandIn;

namespace Android.Support.V4.App
{
    /// <summary>An activity that hosts support fragments.</summary>
    [Register("android/support/v4/app/FragmentActivity")]
    public partial class FragmentActivity : Android.App.Activity
    {
        FragmentManager fragments;
        internal readonly Dictionary<int, Fragment> waitingResults = new Dictionary<int, Fragment>();

        public FragmentManager SupportFragmentManager => fragments ?? (fragments = new FragmentManager(this));

        internal override void OnStarted() => fragments?.MoveTo(FragmentState.Started);
        internal override void OnResumed() => fragments?.MoveTo(FragmentState.Resumed);
        internal override void OnPausing() => fragments?.MoveTo(FragmentState.Started);
        internal override void OnStopping() => fragments?.MoveTo(FragmentState.Created);

        /// <summary>Back pops the fragment back stack first.</summary>
        public override void OnBackPressed()
        {
            if (fragments != null && fragments.BackStackEntryCount > 0) fragments.PopBackStack();
            else base.OnBackPressed();
        }

        /// <summary>Results for a fragment's request reach that fragment.</summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            if (waitingResults.TryGetValue(requestCode, out var f))
            {
                waitingResults.Remove(requestCode);
                f.OnActivityResult(requestCode & 0xffff, (int)resultCode, data);
            }
        }
    }

    internal enum FragmentState
    {
        Initial = 0,
        Created = 1,
        Started = 2,
        Resumed = 3,
    }

    /// <summary>A support fragment: its view sits in a container of the host's layout.</summary>
    [Register("android/support/v4/app/Fragment")]
    public partial class Fragment : Java.Lang.Object
    {
        internal FragmentState State;
        internal int ContainerId;

        public FragmentActivity Activity => FragmentManager?.HostActivity;
        public Context Context => Activity;
        public Bundle Arguments { get; set; }
        public Android.Views.View View { get; private set; }
        public string Tag { get; internal set; }
        public FragmentManager FragmentManager { get; internal set; }
        public Android.Content.Res.Resources Resources => Device.Resources;

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            // A request code wider than 16 bits is silently masked here, while the support library
            // throws IllegalArgumentException for it; the upper bits are always 1 here rather than
            // an index for the fragment.
            int code = (1 << 16) | (requestCode & 0xffff);
            Activity.waitingResults[code] = this;
            Activity.StartActivityForResult(intent, code);
        }

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(Android.Views.View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }

        #region Lifecycle (called by the fragment manager)
        internal virtual void PerformCreate()
        {
            OnAttach(Activity);
            OnCreate(null);
            State = FragmentState.Created;
            var container = ContainerId != 0 ? FindContainer() : null;
            View = OnCreateView(new LayoutInflater(Activity), container, null);
            if (View != null)
            {
                container?.AddView(View);
                OnViewCreated(View, null);
            }
            OnActivityCreated(null);
        }

        ViewGroup FindContainer()
        {
            return Activity.Window.DecorView.FindViewById(ContainerId) as ViewGroup
                ?? throw new ArgumentException($"No view found for id 0x{ContainerId:x} ({Device.ResourceTable.NameOf(ContainerId)}) for fragment {GetType().Name}");
        }

        internal virtual void PerformStart() { OnStart(); State = FragmentState.Started; }
        internal virtual void PerformResume() { OnResume(); State = FragmentState.Resumed; }
        internal virtual void PerformPause() { OnPause(); State = FragmentState.Started; }
        internal virtual void PerformStop() { OnStop(); State = FragmentState.Created; }

        internal virtual void PerformDestroy()
        {
            if (View != null)
            {
                OnDestroyView();
                View.ParentGroup?.RemoveView(View);
                View = null;
            }
            OnDestroy();
            OnDetach();
            State = FragmentState.Initial;
        }
        #endregion

        public override string ToString() => GetType().Name + (Tag != null ? "{" + Tag + "}" : string.Empty);
    }

    /// <summary>The fragments of an activity and their back stack.</summary>
    public partial class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentActivity HostActivity;
        internal readonly List<Fragment> Added = new List<Fragment>();
        internal readonly List<FragmentTransaction> BackStack = new List<FragmentTransaction>();
        FragmentState state;

        internal FragmentManager(FragmentActivity activity)
        {
            HostActivity = activity;
            state = activity.IsResumed ? FragmentState.Resumed : activity.IsStarted ? FragmentState.Started : FragmentState.Created;
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentByTag(string tag) => Added.LastOrDefault(f => f.Tag == tag);
        public int BackStackEntryCount => BackStack.Count;

        public void PopBackStack() => Device.Ui.Post(() => PopBackStackImmediateInternal());


        bool PopBackStackImmediateInternal()
        {
            if (BackStack.Count == 0) return false;
            var record = BackStack[BackStack.Count - 1];
            BackStack.RemoveAt(BackStack.Count - 1);
            record.Reverse();
            return true;
        }

        internal void AddFragment(Fragment f, int containerId, string tag)
        {
            if (Added.Contains(f)) throw new Java.Lang.IllegalStateException("Fragment already added: " + f);
            f.FragmentManager = this;
            f.ContainerId = containerId;
            if (tag != null) f.Tag = tag;
            Added.Add(f);
            Bring(f, state);
        }

        internal void RemoveFragment(Fragment f)
        {
            if (!Added.Remove(f)) return;
            Bring(f, FragmentState.Initial);
            f.FragmentManager = null;
        }

        void Bring(Fragment f, FragmentState target)
        {
            if (f.State < FragmentState.Created && target >= FragmentState.Created) f.PerformCreate();
            if (f.State < FragmentState.Started && target >= FragmentState.Started) f.PerformStart();
            if (f.State < FragmentState.Resumed && target >= FragmentState.Resumed) f.PerformResume();
            if (f.State > target && f.State == FragmentState.Resumed) f.PerformPause();
            if (f.State > target && f.State == FragmentState.Started) f.PerformStop();
            if (target == FragmentState.Initial && f.State != FragmentState.Initial) f.PerformDestroy();
        }

        internal void MoveTo(FragmentState target)
        {
            state = target;
            foreach (var f in Added.ToList()) Bring(f, target);
        }
    }

    /// <summary>A batch of fragment operations, run on the UI thread after Commit.</summary>
    public partial class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<(string Op, Fragment Fragment, int Container, string Tag)> ops = new List<(string, Fragment, int, string)>();
        readonly List<Fragment> removedByReplace = new List<Fragment>();
        bool addToBackStack;
        bool committed;
        static int nextId;

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Add(Fragment fragment, string tag) { ops.Add(("add", fragment, 0, tag)); return this; }
        public FragmentTransaction Add(int containerViewId, Fragment fragment) { ops.Add(("add", fragment, containerViewId, null)); return this; }
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) { ops.Add(("replace", fragment, containerViewId, null)); return this; }
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { ops.Add(("replace", fragment, containerViewId, tag)); return this; }
        public FragmentTransaction Remove(Fragment fragment) { ops.Add(("remove", fragment, 0, null)); return this; }
        /// <summary>
        /// The name is dropped here and only the back-stack flag is kept, whereas the library
        /// records it on the back stack entry.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) { addToBackStack = true; return this; }

        public int Commit()
        {
            if (committed) throw new Java.Lang.IllegalStateException("commit already called");
            committed = true;
            Device.Ui.Post(Run);
            return addToBackStack ? nextId++ : -1;
        }


        /// <summary>
        /// This accepts a transaction marked with AddToBackStack, which the support library rejects
        /// in CommitNow with IllegalStateException; it also skips the check in Commit for a second
        /// call.
        /// </summary>
        public void CommitNow()
        {
            committed = true;
            Run();
        }

        void Run()
        {
            foreach (var op in ops)
            {
                switch (op.Op)
                {
                    case "add": manager.AddFragment(op.Fragment, op.Container, op.Tag); break;
                    case "replace":
                        foreach (var old in manager.Added.Where(f => f.ContainerId == op.Container).ToList())
                        {
                            removedByReplace.Add(old);
                            manager.RemoveFragment(old);
                        }
                        manager.AddFragment(op.Fragment, op.Container, op.Tag);
                        break;
                    case "remove": manager.RemoveFragment(op.Fragment); break;
                }
            }
            if (addToBackStack) manager.BackStack.Add(this);
        }

        /// <summary>Undoes this transaction (popping it off the back stack).</summary>
        internal void Reverse()
        {
            for (int i = ops.Count - 1; i >= 0; i--)
            {
                var op = ops[i];
                switch (op.Op)
                {
                    case "add": manager.RemoveFragment(op.Fragment); break;
                    case "replace":
                        manager.RemoveFragment(op.Fragment);
                        foreach (var old in removedByReplace) manager.AddFragment(old, old.ContainerId, old.Tag);
                        break;
                    case "remove": manager.AddFragment(op.Fragment, op.Fragment.ContainerId, op.Fragment.Tag); break;
                }
            }
        }
    }

    /// <summary>A fragment shown in its own dialog window.</summary>
    [Register("android/support/v4/app/DialogFragment")]
    public partial class DialogFragment : Fragment
    {

        int backStackId = -1;
        bool dismissed;

        public Android.App.Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;

        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog(Activity);

        public int Show(FragmentTransaction transaction, string tag)
        {
            dismissed = false;
            transaction.Add(this, tag);
            backStackId = transaction.Commit();
            return backStackId;
        }

        public virtual void Dismiss() => DismissInternal();

        void DismissInternal()
        {
            if (dismissed) return;
            dismissed = true;
            Dialog?.Dismiss();
            var manager = FragmentManager;
            if (manager == null)
            {
                // Not added yet: the queued add is undone by a remove queued after it.
                Device.Ui.Post(() => FragmentManager?.RemoveFragment(this));
                return;
            }
            if (backStackId >= 0)
            {
                backStackId = -1;
                manager.PopBackStack();
            }
            else manager.BeginTransaction().Remove(this).Commit();
        }

        public virtual void OnCancel(Android.Content.IDialogInterface dialog) { }
        public virtual void OnDismiss(Android.Content.IDialogInterface dialog)
        {
            if (!dismissed) DismissInternal();
        }

        internal override void PerformCreate()
        {
            OnAttach(Activity);
            OnCreate(null);
            State = FragmentState.Created;
            Dialog = OnCreateDialog(null);
            Dialog.SetCancelable(Cancelable);
            var view = OnCreateView(new LayoutInflater(Activity), null, null);
            SetView(view);
            if (view != null)
            {
                Dialog.SetContentView(view);
                OnViewCreated(view, null);
            }
            Dialog.OnCanceled = () => OnCancel(Dialog);
            Dialog.OnDismissed = () => OnDismiss(Dialog);
            OnActivityCreated(null);
        }

        internal override void PerformStart()
        {
            OnStart();
            State = FragmentState.Started;
        }

        public override void OnStart()
        {
            if (Dialog != null && !dismissed) Dialog.Show();
        }

        internal override void PerformDestroy()
        {
            if (Dialog != null && Dialog.IsShowing) { dismissed = true; Dialog.Dismiss(); }
            base.PerformDestroy();
        }
    }

    public partial class Fragment
    {
        internal void SetView(Android.Views.View view) => View = view;
    }
}

namespace Android.Support.V4.App
{
    public static partial class NotificationCompat
    {
        /// <summary>Builds a notification; the device records its title when it is posted.</summary>
        public partial class Builder : Java.Lang.Object
        {
            string title;
            public Builder(Context context, string channelId) { }
            public Builder SetContentTitle(string title) { this.title = title; return this; }
            /// <summary>
            /// Only the title reaches the built notification in this stub; the text, small icon and
            /// content intent are discarded, whereas the library's builder carries them all into
            /// the notification.
            /// </summary>
            public Builder SetContentText(string text) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetContentIntent(Android.App.PendingIntent intent) => this;
            public Android.App.Notification Build() => new Android.App.Notification { Title = title };
        }
    }
}

namespace Android.Support.V4.Content
{
    /// <summary>A content URI for a file of the app's.</summary>
    public partial class FileProvider : Java.Lang.Object
    {
        /// <summary>
        /// The URI is built from the authority and the bare file name, with no lookup of configured
        /// paths; the library's FileProvider throws IllegalArgumentException for a file outside its
        /// configured roots.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) => Android.Net.Uri.Parse("content://" + authority + "/files/" + file.Name);
    }

    /// <summary>Local broadcasts go to receivers registered with the same manager.</summary>
    public partial class LocalBroadcastManager : Java.Lang.Object
    {
        static readonly LocalBroadcastManager instance = new LocalBroadcastManager();
        public static LocalBroadcastManager GetInstance(Context context) => instance;
    }

    public static partial class ContextCompat
    {
        public static int GetColor(Context context, int id) => Device.ResourceTable.GetColor(id);
        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
        public static Android.Content.Res.ColorStateList GetColorStateList(Context context, int id) => new Android.Content.Res.ColorStateList(new[] { new int[0] }, new[] { Device.ResourceTable.GetColor(id) });
    }
}

namespace Android.Support.V4.Graphics.Drawable
{
    public static partial class DrawableCompat
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;
        public static void SetTintList(Android.Graphics.Drawables.Drawable drawable, Android.Content.Res.ColorStateList tint) => drawable.SetTintList(tint);
    }
}

namespace Android.Support.V4.Widget
{
    /// <summary>Pull-to-refresh: the device's "tap" on it pulls.</summary>
    [Register("android/support/v4/widget/SwipeRefreshLayout")]
    public partial class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler Refresh;
        public bool Refreshing { get; set; }
        public void SetColorSchemeColors(params int[] colors) { }

        internal override bool HandlesTap => Refresh != null;

        public override bool PerformClick()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
            return true;
        }

        internal override string Describe() => Refreshing ? "(refreshing)" : null;
    }
}

namespace Android.Support.V4.View
{
    /// <summary>Pages of a pager.</summary>
    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new NotSupportedException("Required method instantiateItem was not overridden");
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue) { }
        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object objectValue);
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public virtual void FinishUpdate(ViewGroup container) { }
    }

    /// <summary>Shows one page of its adapter at a time (tabs set up with it select the page).</summary>
    [Register("android/support/v4/view/ViewPager")]
    public partial class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        int current;
        readonly Dictionary<int, Java.Lang.Object> pages = new Dictionary<int, Java.Lang.Object>();

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public int OffscreenPageLimit { get; set; } = 1;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null) DestroyPages();
                adapter = value;
                current = 0;
                if (adapter != null) Device.Ui.Post(Populate);
            }
        }

        public int CurrentItem
        {
            get => current;
            set => SetCurrentItem(value, true);
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // An item outside 0 to Count - 1 is ignored here, while ViewPager clamps it to the
            // first or last page and selects that.
            if (adapter == null || item < 0 || item >= adapter.Count || item == current) return;
            current = item;
            Populate();
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        void DestroyPages()
        {
            foreach (var p in pages) adapter.DestroyItem(this, p.Key, p.Value);
            pages.Clear();
            adapter.FinishUpdate(this);
        }

        internal void Populate()
        {
            if (adapter == null) return;
            int count = adapter.Count;
            foreach (var p in pages.ToList())
                if (p.Key >= count || Math.Abs(p.Key - current) > OffscreenPageLimit) { adapter.DestroyItem(this, p.Key, p.Value); pages.Remove(p.Key); }
            for (int i = Math.Max(0, current - OffscreenPageLimit); i <= Math.Min(count - 1, current + OffscreenPageLimit); i++)
                if (!pages.ContainsKey(i)) pages[i] = adapter.InstantiateItem(this, i);
            adapter.FinishUpdate(this);
        }

        /// <summary>On the screen only the current page shows.</summary>
        internal override IEnumerable<Android.Views.View> ScreenChildren =>
            pages.TryGetValue(current, out var page) ? base.ChildViews.Where(v => adapter.IsViewFromObject(v, page)) : Enumerable.Empty<Android.Views.View>();

        internal override string Describe() => adapter == null ? null : $"(page {current + 1} of {adapter.Count})";

        public partial class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public partial class PageScrolledEventArgs : EventArgs
        {
        }
    }
}

namespace Android.Support.V4.App
{
    /// <summary>Pages that are fragments, added to the pager through the fragment manager.</summary>
    public abstract partial class FragmentStatePagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        readonly FragmentManager manager;
        readonly Dictionary<int, Fragment> fragments = new Dictionary<int, Fragment>();
        FragmentTransaction pending;

        protected FragmentStatePagerAdapter(FragmentManager fm) { manager = fm; }

        public abstract Fragment GetItem(int position);

        /// <summary>The page's fragment: the one already held, else a new one from GetItem.</summary>
        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (fragments.TryGetValue(position, out var held)) return held;
            var f = GetItem(position);
            fragments[position] = f;
            (pending ?? (pending = manager.BeginTransaction())).Add(container.Id, f);
            return f;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            // No saved state is kept for a destroyed page, so reaching it again gives a fresh
            // fragment from GetItem, unlike the library, which saves the fragment's state here and
            // restores it on the new instance.
            fragments.Remove(position);
            (pending ?? (pending = manager.BeginTransaction())).Remove((Fragment)objectValue);
        }

        public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object objectValue) => ((Fragment)objectValue).View == view;

        public override void FinishUpdate(ViewGroup container)
        {
            var t = pending;
            pending = null;
            t?.CommitNow();
        }
    }
}
