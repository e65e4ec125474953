/*
 * ImageView that clips its drawing to a rounded rectangle. On every OnDraw it reads the
 * riv_radius* attributes from the XML the view was created with, using the current field values as
 * defaults. It then builds a rounded-rect Path over the view's full size and clips the canvas
 * before the base class draws the image. The properties change the same fields and call Invalidate
 * to trigger a redraw.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace GarteVel.Droid.Helper
{
    public class RadiusImageView : ImageView
    {
        Context _context;
        IAttributeSet _attrs;
        /// <summary>
        /// Holds the attributes read in OnDraw. It is recycled before drawing continues, so it must
        /// not be read after that.
        /// </summary>
        TypedArray a;
        /// <summary>
        /// Radii are plain integers used directly as pixel values, with no dp conversion.
        /// </summary>
        int _radiusAll,_radiusTopLeft, _radiusTopRight, _radiusBottomLeft, _radiusBottomRight;

        public int RadiusTopLeft
        {
            get
            {
                return _radiusTopLeft;
            }
            set
            {
                _radiusTopLeft = value;
                Invalidate();
            }
        }

        public int RadiusTopRight
        {
            get
            {
                return _radiusTopRight;
            }
            set
            {
                _radiusTopRight = value;
                Invalidate();
            }
        }

        public int RadiusBottomLeft
        {
            get
            {
                return _radiusBottomLeft;
            }
            set
            {
                _radiusBottomLeft = value;
                Invalidate();
            }
        }

        public int RadiusBottomRight
        {
            get
            {
                return _radiusBottomRight;
            }
            set
            {
                _radiusBottomRight = value;
                Invalidate();
            }
        }

        /// <summary>
        /// A non-zero RadiusAll overrides all four corner values when drawing.
        /// </summary>
        public int RadiusAll
        {
            get
            {
                return _radiusAll;
            }
            set
            {
                _radiusAll = value;
                Invalidate();
            }
        }

        public RadiusImageView(Context context) : base(context)
        {
            try
            {
                // Built from code, so there is no XML attribute set to read.
                _attrs = null;
                _context = context;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public RadiusImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            try
            {
                _attrs = attrs;
                _context = context;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public RadiusImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            try
            {
                _attrs = attrs;
                _context = context;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            try
            {
                // Attributes are re-read on every draw, so any riv_radius* given in XML replaces
                // the field value each time; a value from a property setter only lasts for corners
                // with no XML value.
                a = _context.ObtainStyledAttributes(_attrs, Resource.Styleable.RadiusImageView);
                _radiusAll = a.GetInt(Resource.Styleable.RadiusImageView_riv_radiusAll, _radiusAll);
                _radiusTopLeft = a.GetInt(Resource.Styleable.RadiusImageView_riv_radiusTopLeft, _radiusTopLeft);
                _radiusTopRight = a.GetInt(Resource.Styleable.RadiusImageView_riv_radiusTopRight, _radiusTopRight);
                _radiusBottomLeft = a.GetInt(Resource.Styleable.RadiusImageView_riv_radiusBottomLeft, _radiusBottomLeft);
                _radiusBottomRight = a.GetInt(Resource.Styleable.RadiusImageView_riv_radiusBottomRight, _radiusBottomRight);
                // Returns the TypedArray for reuse; it must not be read after this.
                a.Recycle();

                Path path = new Path();
                RectF rect = new RectF(0, 0, this.Width, this.Height);
                float[] radiusArray;

                // With RadiusAll 0 each corner uses its own value; for example, TopLeft 12 with
                // the rest 0 rounds only the top-left corner by 12 pixels. With RadiusAll 8, all
                // corners are 8 whatever their own values are.
                if (_radiusAll == 0)
                    radiusArray = new float[] 
                    {
                        _radiusTopLeft, _radiusTopLeft,
                        _radiusTopRight, _radiusTopRight,
                        _radiusBottomRight, _radiusBottomRight,
                        _radiusBottomLeft, _radiusBottomLeft
                    };
                else
                    radiusArray = new float[] 
                    {
                        _radiusAll, _radiusAll,
                        _radiusAll, _radiusAll,
                        _radiusAll, _radiusAll,
                        _radiusAll, _radiusAll
                    };

                // The radii are four x/y pairs clockwise from the top-left, matching the order
                // above.
                path.AddRoundRect(rect, radiusArray, Path.Direction.Cw);
                // Clipping must happen before base.OnDraw so the image is drawn inside the rounded
                // shape.
                canvas.ClipPath(path);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            // Runs even if clipping failed, in which case the image is drawn unclipped.
            base.OnDraw(canvas);
        }
    }
}
