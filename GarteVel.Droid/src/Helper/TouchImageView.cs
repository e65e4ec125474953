using Android.Content;
using Android.Util;
using Android.Widget;

namespace GarteVel.Droid.Helper
{
    /// <summary>
    /// Image view of the full-screen image pages, where the user pinches and drags the image.
    /// </summary>
    public class TouchImageView : ImageView
    {
        public TouchImageView(Context context) : base(context)
        {
        }

        public TouchImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
