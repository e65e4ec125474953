/*
 * Page container that ignores touch: OnTouchEvent and OnInterceptTouchEvent both return false, so
 * swipes never change pages and touches pass to the child views; pages change only through code.
 */
using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;

namespace GarteVel.Droid.Helper
{
    public class CustomViewPager : ViewPager
    {
        private bool swipeable;
        readonly Context _context;

        public CustomViewPager(Context _context, IAttributeSet attrs) : base(_context, attrs)
        {
           this. _context = _context;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
           return false;
        }
    }
}
