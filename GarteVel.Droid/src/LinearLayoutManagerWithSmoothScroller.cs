/*
 * A vertical, non-reversed linear layout manager whose smooth scrolls use a scroller that snaps
 * the target row to the top of the list, instead of stopping as soon as the row is visible.
 */
using Android.Content;
using Android.Support.V7.Widget;

namespace GarteVel.Droid
{
    public class LinearLayoutManagerWithSmoothScroller : LinearLayoutManager
    {
        public LinearLayoutManagerWithSmoothScroller(Context context) : base(context, Vertical, false)
        {
        }

        public LinearLayoutManagerWithSmoothScroller(Context context, int orientation, bool reverseLayout) : base(context,orientation,reverseLayout)
        {
        }

        public override void SmoothScrollToPosition(RecyclerView recyclerView, RecyclerView.State state, int position)
        {
            RecyclerView.SmoothScroller smoothScroller = new TopSnappedSmoothScroller(recyclerView.Context);
            smoothScroller.TargetPosition = position;
            StartSmoothScroll(smoothScroller);
        }

        private class TopSnappedSmoothScroller : LinearSmoothScroller
        {
            public TopSnappedSmoothScroller(Context context) : base(context)
            {
            }

            /// <summary>
            /// SnapToStart aligns the target's top edge with the list's top.
            /// </summary>
            protected override int VerticalSnapPreference => SnapToStart;
        }
    }
}
