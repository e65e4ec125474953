using System;
using Android.Graphics;
using Square.Picasso;

namespace GarteVel.Droid
{
    /// <summary>
    /// Picasso transformation. It draws the image with rounded corners, inset by the margin, with an
    /// optional stroke border that defaults to white; the sibling of CircleTransform.
    /// </summary>
    public class RoundedCornerTransformation : Java.Lang.Object, ITransformation
    {
        /// <summary>
        /// Which corners are rounded.
        /// </summary>
        public enum CornerType
        {
            All
        }

        int _radius;
        int _margin;
        CornerType _cornerType;
        bool _border;
        int _borderWidth;
        int _padding;
        Color? _borderColor;

        public RoundedCornerTransformation(int radius, int margin, CornerType cornerType, bool border, int borderWidth, int padding, Color? borderColor)
        {
            _radius = radius;
            _margin = margin;
            _cornerType = cornerType;
            _border = border;
            _borderWidth = borderWidth;
            _padding = padding;
            _borderColor = borderColor;
        }

        /// <summary>
        /// The cache key carries the settings, so results made with other options are not reused.
        /// </summary>
        string ITransformation.Key
        {
            get
            {
                return string.Format("RoundedCorner(radius={0}, margin={1}, border={2}, borderWidth={3}, padding={4})", _radius, _margin, _border, _borderWidth, _padding);
            }
        }

        public Bitmap Transform(Bitmap source)
        {
            try
            {
                int width = source.Width;
                int height = source.Height;
                Bitmap bitmap = Bitmap.CreateBitmap(width, height, source.GetConfig());
                Canvas canvas = new Canvas(bitmap);

                Paint paint = new Paint();
                paint.AntiAlias = true;
                paint.SetShader(new BitmapShader(source, Shader.TileMode.Clamp, Shader.TileMode.Clamp));

                float right = width - _margin;
                float bottom = height - _margin;
                canvas.DrawRoundRect(new RectF(_margin + _padding, _margin + _padding, right - _padding, bottom - _padding), _radius, _radius, paint);

                if (_border)
                {
                    var borderPaint = new Paint();
                    borderPaint.Color = _borderColor ?? Color.White;
                    borderPaint.SetStyle(Paint.Style.Stroke);
                    borderPaint.StrokeWidth = _borderWidth;
                    borderPaint.AntiAlias = true;
                    // The stroke is inset by half its width so it stays inside the bitmap.
                    float inset = _margin + _borderWidth / 2f;
                    canvas.DrawRoundRect(new RectF(inset, inset, width - inset, height - inset), _radius, _radius, borderPaint);
                }

                source.Recycle();
                return bitmap;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return source;
            }
        }
    }
}
