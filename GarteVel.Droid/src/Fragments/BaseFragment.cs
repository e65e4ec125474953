/*
 * Defines a fragment base type whose OnCreate only passes through to the support-library fragment.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace GarteVel.Droid.Fragments
{
    public class BaseFragment : Fragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
    }
}
