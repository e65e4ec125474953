/*
 * Builds GradientDrawable backgrounds in code: plain rounded rectangles, stroked rectangles or
 * ovals, rectangles with separate corner radii, and a left-to-right gradient. Every radius, stroke
 * width and size passes through Utils.DpToPixels before it reaches the drawable.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace GarteVel.Droid.Helper
{
    /// <summary>
    /// Non-instantiable collection helper class used for manipulating and 
    /// returning various graphic drawable assets.
    /// </summary>
    /// <remarks>
    /// This helper is useful for setting View backgrounds, since you don't 
    /// necessarily need an xml resource file to represent a View's background
    /// settings.
    /// </remarks>
    public static class DrawableUtils
    {
        /// <summary>
        /// Solid rectangle filled with color, with all four corners rounded by the same radius.
        /// </summary>
        public static Drawable CustomDrawable(Color color, int cornerRadius)
        {
            var drawable = new GradientDrawable();
            drawable.SetShape(ShapeType.Rectangle);
            drawable.SetCornerRadius(Utils.DpToPixels(cornerRadius));
            drawable.SetColor(color);
            return drawable;
        }

        /// <summary>
        /// The corner radius is ignored for ovals. fillColor is a packed ARGB int; 0 leaves the
        /// inside unfilled, so only the stroke is drawn.
        /// </summary>
        public static Drawable CustomDrawable(Color strokeColor, int cornerRadius, int strokeWidth, int fillColor = 0, bool isOval = false)
        {
            var drawable = new GradientDrawable();
            drawable.SetShape(isOval ? ShapeType.Oval : ShapeType.Rectangle);
            drawable.SetStroke(Utils.DpToPixels(strokeWidth), strokeColor);
            if (!isOval)
            {
                drawable.SetCornerRadius(Utils.DpToPixels(cornerRadius));
            }

            if (fillColor != 0)
            {
                drawable.SetColor(fillColor);
            }
            return drawable;
        }

        public static Drawable CustomDrawable(Color color, int leftTopRadius, int rightTopRadius, int rightBottomRadius, int leftBottomRadius, int height = 0, int width = 0)
        {
            var drawable = new GradientDrawable();
            drawable.SetShape(ShapeType.Rectangle);
            drawable.SetColor(color);
            // SetCornerRadii takes four x/y pairs clockwise from the top-left, so each corner's
            // value is given twice to make circular corners.
            drawable.SetCornerRadii(new float[] { Utils.DpToPixels(leftTopRadius), Utils.DpToPixels(leftTopRadius), Utils.DpToPixels(rightTopRadius),Utils.DpToPixels(rightTopRadius),Utils.DpToPixels(rightBottomRadius),Utils.DpToPixels(rightBottomRadius),Utils.DpToPixels(leftBottomRadius),Utils.DpToPixels(leftBottomRadius)}) ;
            // An intrinsic size is set only when both values are positive; SetSize takes width
            // first, then height.
            if (height > 0 && width > 0)
                drawable.SetSize(Utils.DpToPixels(width),Utils.DpToPixels(height));
            return drawable;
        }

        public static Drawable CustomGradientDrawable(Color startColor, Color centerColor, Color endColor)
        {
            var drawable = new GradientDrawable();
            drawable.SetShape(ShapeType.Rectangle);
            drawable.SetGradientType(GradientType.LinearGradient);
            drawable.SetGradientCenter(100, 0);
            drawable.SetOrientation(GradientDrawable.Orientation.LeftRight);
            // The gradient runs from startColor at the left to endColor at the right.
            drawable.SetColors(new int[] {startColor.ToArgb(), endColor.ToArgb()});
            return drawable;
        }
    }
}
