/*
 * Crops a bitmap to its centred square and paints it as an anti-aliased circle, for use as a
 * Picasso transformation. The circle is drawn through a clamped BitmapShader over the crop. When a
 * border is requested, a ring is stroked just inside the edge. The constructor only stores
 * options, and Transform does all the work in one pass. It recycles the source and the crop before
 * returning the new bitmap, or returns the source untouched if anything throws.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.Provider;
using Android.Widget;
using GarteVel.Models;
using Java.Lang;
using Square.Picasso;
namespace GarteVel.Droid
{
    class CircleTransform : Java.Lang.Object, ITransformation
    {
        bool _border;
        int _radius;
        /// <summary>
        /// The crop and the canvas are fields rather than locals, so they keep the last call's
        /// objects between calls; the crop is recycled before Transform returns.
        /// </summary>
        Bitmap squaredBitmap;
        int mDiameter;
        int _borderWidth = 3;
        Canvas canvas;
        Color? _bordercolor;

        /// <summary>
        /// A null bordercolor is resolved to white only when a border is first drawn, and
        /// borderWidth is a stroke width in pixels.
        /// </summary>
        public CircleTransform(bool border, int radius = 0, Color? bordercolor = null, int borderWidth = 3)
        {
            _border = border;
            _radius = radius;
            mDiameter = radius * 2;
            _bordercolor = bordercolor;
            _borderWidth = borderWidth;
        }

        string ITransformation.Key
        {
            get
            {
                return "Rounded";
            }
        }

        public Bitmap Transform(Bitmap p0)
        {
            try
            {
                // The crop is the largest centred square. For a 300x200 source, size is 200, x is
                // (300-200)/2 = 50 and y is 0, so columns 50 to 249 are kept.
                int size = System.Math.Min(p0.Width, p0.Height);

                int x = (p0.Width - size) / 2;
                int y = (p0.Height - size) / 2;

                squaredBitmap = Bitmap.CreateBitmap(p0, x, y, size, size);

                Bitmap bitmap = Bitmap.CreateBitmap(size, size, p0.GetConfig());

                if (bitmap != null)
                    canvas = new Canvas(bitmap);

                Paint paint = new Paint();
                BitmapShader shader = new BitmapShader(squaredBitmap, Shader.TileMode.Clamp, Shader.TileMode.Clamp);
                paint.SetShader(shader);
                paint.AntiAlias = true;

                // The radius is half the square, so for size 200 the circle is centred at
                // (100,100) with radius 100 and touches all four edges.
                float r = size / 2f;

                if (canvas != null)
                    canvas.DrawCircle(r, r, r, paint);

                if (_border)
                {
                    var borderPaint = new Paint();

                    if (!_bordercolor.HasValue)
                    {
                        // The default is written back to the field, so later calls on the same
                        // instance keep using white.
                        _bordercolor = Color.White;
                    }
                    borderPaint.Color = _bordercolor.Value;
                    borderPaint.SetStyle(Paint.Style.Stroke);
                    borderPaint.StrokeWidth = _borderWidth;
                    borderPaint.AntiAlias = true;
                    if (canvas != null)
                        canvas.DrawCircle(canvas.Width / 2f, canvas.Width / 2f, (canvas.Width / 2f) - (_borderWidth / 2f), borderPaint);
                }

                // The source is recycled only once the circle is drawn, as Picasso expects when a
                // transformation returns a new bitmap. If CreateBitmap returned the source itself,
                // the square's recycle below covers it.
                if (squaredBitmap != p0)
                {
                    p0.Recycle();
                }
                squaredBitmap.Recycle();
                return bitmap;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
                // On failure the caller gets the source back unchanged and not recycled.
                return p0;
            }
        }
    }
}
