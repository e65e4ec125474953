/*
 * Provides the two tabs of the leave screen: position 0 is a LeaveFragment built with the flag
 * true, and position 1 is a LeaveAllFragment. Each tab also stores a fragment on the activity's
 * matching field, so the activity can reach it.
 */
using Android.Support.V4.App;
using GarteVel.Droid.Activity.Leave;
using GarteVel.Droid.Fragments.Leave;

namespace GarteVel.Droid.Adapter.Leave
{
    public class LeaveTabAdapter : FragmentStatePagerAdapter
    {
        private LeaveActivity _leaveActivity;
        public LeaveTabAdapter(FragmentManager fm, LeaveActivity leaveActivity) : base(fm)
        {
            _leaveActivity = leaveActivity;
        }

        public override int Count
        {
            get
            {
                return 2;
            }
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // Returned unchanged for any position other than 0 or 1, but Count limits the pager to
            // those two positions.
            Android.Support.V4.App.Fragment fragment = new Android.Support.V4.App.Fragment();
            switch (position)
            {
                case 0:
                    fragment = new LeaveFragment(_leaveActivity, true, position);
                    // The activity's field gets its own newly built LeaveFragment, not the
                    // instance returned to the pager.
                    _leaveActivity.leaveF = new LeaveFragment(_leaveActivity, true, position);
                    break;

                case 1:
                    fragment = new LeaveAllFragment(_leaveActivity, position);
                    _leaveActivity.leaveAllF = new LeaveAllFragment(_leaveActivity, position);
                    break;
            }
            return fragment;
        }
    }
}
