/*
 * Supplies the two pages of a tabbed pager on the project task screen, each a TaskFragment for the
 * same project and TaskActivity that differ only in the boolean flag passed in.
 */
using Android.Support.V4.App;
using GarteVel.Droid.Fragments;

namespace GarteVel.Droid.Adapter
{
    /// <summary>
    /// Project task tab adapter
    /// </summary>
    public class TaskTabAdapter : FragmentStatePagerAdapter
    {
        #region Declaration

        int _projectId;
        TaskActivity _taskActivity;

        #endregion

        public TaskTabAdapter(FragmentManager fm, int projectId, TaskActivity taskActivity) : base(fm)
        {
            _projectId = projectId;
            _taskActivity = taskActivity;
        }

        /// <summary>
        /// Fixed at two, so the pager asks GetItem only for positions 0 and 1.
        /// </summary>
        public override int Count => 2;

        /// <summary>
        /// Get fragments
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // This plain fragment is returned unchanged for any position outside the switch.
            Android.Support.V4.App.Fragment frg = new Android.Support.V4.App.Fragment();

            switch (position)
            {
                case 0:
                    // open fragment
                    frg = new TaskFragment(_projectId, _taskActivity, true);
                    break;
                case 1:
                    // close fragment
                    frg = new TaskFragment(_projectId, _taskActivity, false);
                    break;
            }

            return frg;
        }
    }
}
