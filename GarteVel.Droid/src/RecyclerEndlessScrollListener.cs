using System;
using System.Linq;
using Android.App;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using GarteVel.Droid;
using Fragment = Android.Support.V4.App.Fragment;

namespace GarteVel.Droid
{
    /// <summary>
    /// Raises LoadMore when the last item becomes fully visible. Switches the SwipeRefreshLayout so
    /// that pull-to-refresh only starts at the top of the list.
    /// </summary>
    public class RecyclerEndlessScrollListener : RecyclerView.OnScrollListener
    {
        private Fragment _fragment;
        private Android.App.Activity _activity;
        private AppBarLayout _appBar;
        private int verticalOffset;
        int pos1;
        private RecyclerView _recyclerview;
        public int previousTotal = 0; // The total number of items in the dataset after the last load
        private SwipeRefreshLayout refresher;
        private GridLayoutManager _gridLayoutManager;
        private LinearLayoutManager _linearLayoutManager;
        private StaggeredGridLayoutManager _staggerGridLayoutManager;
        public bool loading = false; // True if we are still waiting for the last set of data to load.
        int firstVisibleItem;
        int visibleItemCount;
        int totalItemCount;
        private int visibleThreshold = 20;
        private int currentPage = 1;
        private RecyclerViewPositionHelper mRecyclerViewHelper;
        public bool allowPullToRefresh = true;

        public event System.Action<int> LoadMore;
        public event System.Action<int> Scroll;


        public RecyclerEndlessScrollListener() { }

        public RecyclerEndlessScrollListener(int visibleThreshold)
        {
            this.visibleThreshold = visibleThreshold;
        }

        /// <summary>
        /// The app bar and list are found by the ids appbar1 and recycler in the hosting activity.
        /// If both fragment and activity are given, the activity's views win because they are
        /// looked up last. A fragment must already be attached, so that its Activity is not null.
        /// </summary>
        public RecyclerEndlessScrollListener(Fragment fragment = null, LinearLayoutManager linearLayoutManager = null, SwipeRefreshLayout refresher = null, Android.App.Activity activity = null)
        {
            _linearLayoutManager = linearLayoutManager;
            this.refresher = refresher;
            _fragment = fragment;
            _activity = activity;

            if (_fragment != null)
            {
                _appBar = _fragment.Activity.FindViewById<AppBarLayout>(Resource.Id.appbar1);
                _recyclerview = _fragment.Activity.FindViewById<RecyclerView>(Resource.Id.recycler);
            }

            if (_activity != null)
            {
                _appBar = _activity.FindViewById<AppBarLayout>(Resource.Id.appbar1);
                _recyclerview = _activity.FindViewById<RecyclerView>(Resource.Id.recycler);
            }

            // Once an app bar is found, the app bar offset handler switches the refresher instead
            // of OnScrolled.
            if (_appBar != null)
                AppBarOffSet();
        }

        public RecyclerEndlessScrollListener(LinearLayoutManager linearLayoutManager, SwipeRefreshLayout refresher = null, Android.App.Activity activity = null)
        {
            _linearLayoutManager = linearLayoutManager;
            this.refresher = refresher;
            _activity = activity;

            if (_activity != null)
            {
                _appBar = _activity.FindViewById<AppBarLayout>(Resource.Id.appbar1);
                _recyclerview = _activity.FindViewById<RecyclerView>(Resource.Id.recycler);
            }

            if (_appBar != null)
                AppBarOffSet();
        }

        public RecyclerEndlessScrollListener(Fragment fragment, GridLayoutManager gridLayoutManager, SwipeRefreshLayout refresher = null, Android.App.Activity activity = null)
        {
            _gridLayoutManager = gridLayoutManager;
            this.refresher = refresher;
            _fragment = fragment;
            _activity = activity;

            if (_fragment != null)
            {
                _appBar = _fragment.Activity.FindViewById<AppBarLayout>(Resource.Id.appbar1);
                _recyclerview = _fragment.Activity.FindViewById<RecyclerView>(Resource.Id.recycler);
            }

            if (_activity != null)
            {
                _appBar = _activity.FindViewById<AppBarLayout>(Resource.Id.appbar1);
                _recyclerview = _activity.FindViewById<RecyclerView>(Resource.Id.recycler);
            }

            if (_appBar != null)
                AppBarOffSet();
        }

        public RecyclerEndlessScrollListener(GridLayoutManager gridLayoutManager, SwipeRefreshLayout refresher = null, Android.App.Activity activity = null)
        {
            _gridLayoutManager = gridLayoutManager;
            this.refresher = refresher;
            _activity = activity;

            if (_activity != null)
            {
                _appBar = _activity.FindViewById<AppBarLayout>(Resource.Id.appbar1);
                _recyclerview = _activity.FindViewById<RecyclerView>(Resource.Id.recycler);
            }

            if (_appBar != null)
                AppBarOffSet();
        }

        public RecyclerEndlessScrollListener(StaggeredGridLayoutManager staggerGridLayoutManager, SwipeRefreshLayout refresher = null, Android.App.Activity activity = null)
        {
            _staggerGridLayoutManager = staggerGridLayoutManager;
            this.refresher = refresher;
            _activity = activity;

            if (_activity != null)
            {
                _appBar = _activity.FindViewById<AppBarLayout>(Resource.Id.appbar1);
                _recyclerview = _activity.FindViewById<RecyclerView>(Resource.Id.recycler);
            }

            if (_appBar != null)
                AppBarOffSet();
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            try
            {
                base.OnScrolled(recyclerView, dx, dy);


                // Top edge of the first laid-out child, or 0 when there are none. A value of -12
                // means the first row is scrolled 12px past the top.
                var topRowVerticalPosition = (recyclerView == null || recyclerView.ChildCount == 0) ? 0 : recyclerView.GetChildAt(0).Top;

                if (refresher != null && _appBar == null)
                {
                    // Disabled first and re-enabled only at the top, so a downward swipe mid-list
                    // scrolls instead of refreshing.
                    refresher.Enabled = false;

                    if (allowPullToRefresh && topRowVerticalPosition >= 0 && verticalOffset == 0)
                        refresher.Enabled = true;
                }

                mRecyclerViewHelper = RecyclerViewPositionHelper.createHelper(recyclerView);
                visibleItemCount = recyclerView.ChildCount;

                if (_linearLayoutManager != null)
                {
                    totalItemCount = _linearLayoutManager.ItemCount;
                    firstVisibleItem = _linearLayoutManager.FindFirstVisibleItemPosition();
                }
                else if (_gridLayoutManager != null)
                {
                    totalItemCount = _gridLayoutManager.ItemCount;
                    firstVisibleItem = _gridLayoutManager.FindFirstVisibleItemPosition();
                }
                else if (_staggerGridLayoutManager != null)
                {
                    totalItemCount = _staggerGridLayoutManager.ItemCount;
                    // For staggered grids the first span's first visible position is used.
                    firstVisibleItem = _staggerGridLayoutManager.FindFirstVisibleItemPositions(null)[0];
                }
                pos1 = firstVisibleItem;
                // The adapter's count replaces the layout manager's count read above. The adapter
                // must be set, or the resulting exception is caught and logged.
                totalItemCount = recyclerView.GetAdapter().ItemCount;

                if (Scroll != null)
                {
                    // Scroll receives the first partially visible adapter position, or 0 when
                    // there are no children.
                    Scroll(mRecyclerViewHelper.findFirstVisibleItemPosition());
                }

                // If it’s still loading, we check to see if the dataset count has
                // changed, if so we conclude it has finished loading and update the total item count.
                if (loading && totalItemCount > previousTotal)
                {
                    loading = false;
                    previousTotal = totalItemCount;
                }


                // If it isn’t currently loading and the last item is fully visible,
                // we execute LoadMore to fetch more data.
                LinearLayoutManager linearlayout = recyclerView.GetLayoutManager() as LinearLayoutManager;
                StaggeredGridLayoutManager staggered = recyclerView.GetLayoutManager() as StaggeredGridLayoutManager;
                int lastCompletelyVisible = linearlayout != null ? linearlayout.FindLastCompletelyVisibleItemPosition()
                    : staggered != null ? staggered.FindLastCompletelyVisibleItemPositions(null).Max() : -1;
                // With 40 items, LoadMore fires once position 39 is fully visible. An empty list
                // also matches, since both sides are -1 (NO_POSITION).
                if (!loading && (linearlayout != null || staggered != null) && lastCompletelyVisible == totalItemCount - 1)
                {
                    if (LoadMore != null)
                        LoadMore(currentPage);

                    // Set even with no subscriber, and after the handler runs, so a handler cannot
                    // clear it here.
                    loading = true;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void AppBarOffSet()
        {
            try
            {
                // Removing before adding keeps exactly one handler when this is called more than
                // once.
                _appBar.OffsetChanged -= _appBar_OffsetChanged;
                _appBar.OffsetChanged += _appBar_OffsetChanged;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Needs a non-null refresher. Otherwise the exception is caught and logged.
        /// </summary>
        public void _appBar_OffsetChanged(object sender, AppBarLayout.OffsetChangedEventArgs e)
        {
            try
            {
                verticalOffset = e.VerticalOffset;
                if (verticalOffset == 0 && pos1 < 5)
                {
                    refresher.Enabled = true;
                }
                else
                {
                    refresher.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Finds visible children by comparing their decorated edges with the padded viewport, whatever
    /// the layout manager type. The layout manager is captured when the helper is created, so
    /// OnScrolled builds a fresh helper on every call.
    /// </summary>
    public class RecyclerViewPositionHelper
    {

        private RecyclerView recyclerView;
        private RecyclerView.LayoutManager layoutManager;

        private RecyclerViewPositionHelper(RecyclerView recyclerView)
        {
            this.recyclerView = recyclerView;
            this.layoutManager = recyclerView.GetLayoutManager();
        }


        public static RecyclerViewPositionHelper createHelper(RecyclerView recyclerView)
        {
            if (recyclerView == null)
            {
                // Fails fast here rather than on the first position lookup.
                throw new Java.Lang.NullPointerException("Recycler View is null");
            }
            return new RecyclerViewPositionHelper(recyclerView);
        }

        public int getItemCount()
        {
            if (layoutManager != null)
            {
                return layoutManager.ItemCount;
            }
            return 0;
        }

        /**
         * Returns the adapter position of the first visible view. This position does not include
         * adapter changes that were dispatched after the last layout pass.
         * <p>
         * Note that, this value is not affected by layout orientation or reverse layout settings.
         *
         * @return The adapter position of the first visible view or 0
         * if there aren't any visible items.
         */
        public int findFirstVisibleItemPosition()
        {

            View child = findOneVisibleChild(0, layoutManager.ChildCount,
                    false, true);
            return child == null ? 0 : recyclerView.GetChildAdapterPosition(child);
        }

        /**
         * Returns the adapter position of the first fully visible view. This position does not include
         * adapter changes that were dispatched after the last layout pass.
         * <p>
         * Note that bounds check are only performed in the current orientation. That means, if
         * layout orientation is vertical, this method only considers fully visible if top and bottom
         * edges of a view in the visible bounds. This function does not consider layout RTL or
         * reverse settings.
         *
         * @return The adapter position of the first fully visible view or
         * 0 if there aren't any visible items.
         */
        public int findFirstCompletelyVisibleItemPosition()
        {

            View child = findOneVisibleChild(0, layoutManager.ChildCount,
                    true, false);
            return child == null ? 0 : recyclerView.GetChildAdapterPosition(child);
        }

        /**
         * Returns the adapter position of the last visible view. This position does not include
         * adapter changes that were dispatched after the last layout pass.
         * <p>
         * Note that, this value is not affected by layout orientation or reverse layout settings.
         *
         * @return The adapter position of the last visible view or
         * 0 if there aren't any visible items.
         */
        public int findLastVisibleItemPosition()
        {

            View child = findOneVisibleChild(layoutManager.ChildCount - 1, -1,
                    false, true);
            return child == null ? 0 : recyclerView.GetChildAdapterPosition(child);
        }


        /**
         * Returns the adapter position of the last fully visible view. This position does not include
         * adapter changes that were dispatched after the last layout pass.
         * <p>
         * Note that bounds check are only performed in the current orientation. That means, if
         * layout orientation is vertical, this method only considers fully visible if top and bottom
         * edges of a view in the visible bounds. This function does not consider layout RTL or
         * reverse settings.
         *
         * @return The adapter position of the last fully visible view or
         * 0 if there aren't any visible items.
         */
        public int findLastCompletelyVisibleItemPosition()
        {

            View child = findOneVisibleChild(layoutManager.ChildCount - 1,
                    -1, true, false);
            return child == null ? 0 : recyclerView.GetChildAdapterPosition(child);
        }

        /// <summary>
        /// Walks children from fromIndex toward toIndex, which is exclusive, in either direction.
        /// With completelyVisible it returns the first child fully inside the viewport. Otherwise,
        /// if acceptPartiallyVisible is set, it returns the first overlapping child seen, or null.
        /// Without completelyVisible it returns the first overlapping child.
        /// </summary>
        View findOneVisibleChild(int fromIndex, int toIndex,
                                 bool completelyVisible, bool acceptPartiallyVisible)
        {


            OrientationHelper helper;
            // Orientation comes from the scroll direction, so edges are measured along the axis
            // that scrolls.
            if (layoutManager.CanScrollVertically())
            {
                helper = OrientationHelper.CreateVerticalHelper(layoutManager);
            }
            else
            {
                helper = OrientationHelper.CreateHorizontalHelper(layoutManager);
            }

            int start = helper.StartAfterPadding;
            int end = helper.EndAfterPadding;
            // A toIndex of -1 below fromIndex walks backwards from the last child.
            int next = toIndex > fromIndex ? 1 : -1;
            View partiallyVisible = null;
            for (int i = fromIndex; i != toIndex; i += next)
            {
                View child = layoutManager.GetChildAt(i);
                int childStart = helper.GetDecoratedStart(child);
                int childEnd = helper.GetDecoratedEnd(child);
                // Strict comparisons exclude children that only touch the viewport. With start 0
                // and end 1000, a child spanning 1000 to 1100 does not count.
                if (childStart < end && childEnd > start)
                {
                    if (completelyVisible)
                    {
                        if (childStart >= start && childEnd <= end)
                        {
                            return child;
                        }
                        else if (acceptPartiallyVisible && partiallyVisible == null)
                        {
                            partiallyVisible = child;
                        }
                    }
                    else
                    {
                        return child;
                    }
                }
            }
            return partiallyVisible;
        }


    }

}
