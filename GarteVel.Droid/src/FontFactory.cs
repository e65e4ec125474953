/*
 * Loads font files from the app's assets into Typeface objects. Most getters keep their result in
 * a static field, so the asset is read once per process and later calls return that same instance,
 * whatever Context they pass.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
namespace GarteVel.Droid
{
    public class FontFactory
    {
        /// <summary>
        /// Each field caches one typeface and stays null until its getter first runs; only that
        /// first call's Context supplies the assets.
        /// </summary>
        static Typeface t1;
        static Typeface t2;
        static Typeface t3;
        static Typeface t4;
        static Typeface t5;
        public static Typeface GetRobotoBold(Context c) 
        {
            if (t1 == null)
            {
                t1 = Typeface.CreateFromAsset(c.Assets, "MaisonNeue-Bold.ttf");
            }
            return t1;
        }
        public static Typeface GetRobotoRegular(Context c) 
        {
            if (t2 == null)
            {
                t2 = Typeface.CreateFromAsset(c.Assets, "MaisonNeue-Book.ttf");
            }
            return t2;
        }
        public static Typeface GetRobotoMedium(Context c)
        {
            if (t3 == null)
            {
                t3 = Typeface.CreateFromAsset(c.Assets, "MaisonNeue-Medium.ttf");
            }
            return t3;
        }
        public static Typeface GetRobotoRegularItalic(Context c)
        {
            if (t4 == null)
            {
                t4 = Typeface.CreateFromAsset(c.Assets, "MaisonNeue-BookItalic.ttf");
            }
            return t4;
        }
        public static Typeface GetRobotoDemi(Context c)
        {
            if (t5 == null)
            {
                t5 = Typeface.CreateFromAsset(c.Assets, "MaisonNeue-Demi.ttf");
            }
            return t5;
        }
        public static Typeface GetFontAwesome(Context c)
        {
            // t6 is a local variable, so this getter creates a new Typeface from the asset on
            // every call.
            Typeface t6 = null;
            if (t6 == null)
            {
                t6 = Typeface.CreateFromAsset(c.Assets, "fontawesome-webfont.ttf");
            }
            return t6;
        }
    }
}
