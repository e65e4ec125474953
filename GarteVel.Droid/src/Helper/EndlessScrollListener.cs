/*
 * Watches a ListView's scrolling and asks for more pages once the user nears the end of the loaded
 * items. OnScroll forwards every scroll to OnEndlessScroll, then uses loading, previousTotal and
 * currentPage to raise LoadMore at most once for each growth of the item count.
 * OnScrollStateChanged splits scroll-state changes into ScrollingStopped for the idle state and
 * Scrolling for any other state.
 */
using System;
using Android.Support.V4.Widget;
using Android.Widget;

namespace GarteVel.Droid.Helper
{
    public class EndlessScrollListener : Java.Lang.Object, AbsListView.IOnScrollListener
    {
        private int currentPage = 0;
        private int visibleThreshold = 5;
        /// <summary>
        /// Starts true so the first batch of items counts as page one before any LoadMore is
        /// raised.
        /// </summary>
        public bool loading = true;
        private int previousTotal = 0;
        private SwipeRefreshLayout refresher;

        private Android.App.Activity _activity;
        private ListView _lstvw;
        public event Action<int> LoadMore;
        public event Action<object, Android.Widget.ScrollState> Scrolling;
        public event Action<object, Android.Widget.ScrollState> ScrollingStopped;
        public event Action<AbsListView, int, int, int> OnEndlessScroll;
        public EndlessScrollListener(ListView lstvw, SwipeRefreshLayout refresher = null, Android.App.Activity activity = null)
        {
            this.refresher = refresher;
            _activity = activity;
            _lstvw = lstvw;
        }
        public EndlessScrollListener(int visibleThreshold)
        {
            try
            {
                this.visibleThreshold = visibleThreshold;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            try
            {
                OnEndlessScroll?.Invoke(view, firstVisibleItem, visibleItemCount, totalItemCount);
                // Trace with a threshold of 5: the first call with 20 items clears loading, sets
                // previousTotal to 20 and currentPage to 1; then, with 10 items visible from
                // position 5, 20 - 10 <= 5 + 5, so LoadMore(1) is raised and loading stays true
                // until the count exceeds 20.
                if (loading)
                {
                    if (totalItemCount > previousTotal)
                    {
                        loading = false;
                        previousTotal = totalItemCount;
                        currentPage++;
                    }
                }
                if (!loading && totalItemCount - visibleItemCount <= (firstVisibleItem + visibleThreshold))
                {
                    previousTotal = totalItemCount;
                    loading = true;
                    if (LoadMore != null)
                    {
                        try
                        {
                            // An exception from a LoadMore handler is only written to the console;
                            // loading stays true, so no new request is raised until the item count
                            // grows.
                            LoadMore(currentPage);
                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine("Load More Calling------------------" + ex.Message);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public void OnScrollStateChanged(AbsListView view, [Android.Runtime.GeneratedEnum] ScrollState scrollState)
        {
            try
            {
                if (scrollState == ScrollState.Idle)
                    ScrollingStopped?.Invoke(view, scrollState);
                else
                    Scrolling?.Invoke(view, scrollState);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
