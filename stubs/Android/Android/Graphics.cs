// Stand-in for Android.Graphics and Android.Graphics.Drawables (Mono.Android). Nothing is drawn:
// colours are real values, drawables keep what they were made from, bitmaps only their size.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using AndroidStandIn;

namespace Android.Graphics
{
    /// <summary>An ARGB colour.</summary>
    public partial struct Color : IEquatable<Color>
    {
        int argb;

        public Color(int argb) { this.argb = argb; }
        public Color(int r, int g, int b, int a) { argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff); }

        public byte A { get => (byte)(argb >> 24); set => argb = (argb & 0x00ffffff) | value << 24; }

        public int ToArgb() => argb;

        public static implicit operator int(Color c) => c.argb;

        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue, 255);
        public static int GetRedComponent(int color) => (color >> 16) & 0xff;
        public static int GetGreenComponent(int color) => (color >> 8) & 0xff;
        public static int GetBlueComponent(int color) => color & 0xff;

        /// <summary>"#RRGGBB" or "#AARRGGBB"; anything else throws, as on a device.</summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString != null && colorString.Length > 1 && colorString[0] == '#')
            {
                string hex = colorString.Substring(1);
                // Besides "#RRGGBB" and "#AARRGGBB", this also accepts "#RGB" and doubles each
                // digit, so "#f80" becomes "#ff8800". Android's parseColor throws for that form.
                // Android also accepts colour names such as "red" or "gray", which throw here.
                if (hex.Length == 3) hex = string.Concat(hex.Select(c => new string(c, 2)));
                if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v))
                    return new Color(unchecked((int)(hex.Length == 6 ? v | 0xff000000 : v)));
            }
            throw new ArgumentException("Unknown color");
        }

        public static Color Transparent => new Color(0);
        public static Color White => new Color(unchecked((int)0xffffffff));
        public static Color Black => new Color(unchecked((int)0xff000000));
        public static Color Red => new Color(unchecked((int)0xffff0000));
        public static Color Gray => new Color(unchecked((int)0xff888888));
        public static Color LightGray => new Color(unchecked((int)0xffcccccc));

        public bool Equals(Color other) => argb == other.argb;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => argb;
        public static bool operator ==(Color a, Color b) => a.argb == b.argb;
        public static bool operator !=(Color a, Color b) => a.argb != b.argb;
        public override string ToString() => "#" + argb.ToString("X8", CultureInfo.InvariantCulture);
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
    }

    /// <summary>A font (nothing is drawn).</summary>
    public partial class Typeface : Java.Lang.Object
    {
        /// <summary>
        /// This ignores the manager and the path and never fails, whereas Android throws when the
        /// font asset is missing.
        /// </summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface();
    }

    public partial class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            SrcAtop = 9,
            Multiply = 13,
        }
    }

    /// <summary>A bitmap of a size; its pixels are not kept.</summary>
    public partial class Bitmap : Java.Lang.Object
    {
        Bitmap(int width, int height, Config config) { Width = width; Height = height; config_ = config; }
        readonly Config config_;

        public int Width { get; }
        public int Height { get; }
        public Config GetConfig() => config_;
        /// <summary>
        /// This does nothing, so the bitmap stays usable. On Android, compressing a recycled bitmap
        /// throws.
        /// </summary>
        public void Recycle() { }

        /// <summary>
        /// Any width and height is taken, even zero or a negative one. Android throws
        /// IllegalArgumentException for sizes below 1.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, config);
        /// <summary>
        /// No bounds are checked and x and y are ignored. Android throws when the rectangle does
        /// not lie inside the source.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => new Bitmap(width, height, source.config_);
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight, src.config_);

        /// <summary>Writes the bitmap as a JPEG or PNG of its size, every pixel mid grey (the pixels are not kept).</summary>
        public bool Compress(CompressFormat format, int quality, System.IO.Stream stream)
        {
            // The quality is neither used nor range-checked, unlike Android, which throws for a
            // quality outside 0 to 100.
            var bytes = format == CompressFormat.Png ? Png() : Jpeg();
            stream.Write(bytes, 0, bytes.Length);
            return true;
        }

        /// <summary>Baseline greyscale JPEG whose Huffman tables hold one code each: every 8x8 block is "DC unchanged, end of block".</summary>
        byte[] Jpeg()
        {
            var o = new System.IO.MemoryStream();
            void W(params int[] b) { foreach (var x in b) o.WriteByte((byte)x); }
            W(0xFF, 0xD8, 0xFF, 0xDB, 0x00, 0x43, 0x00);
            for (int i = 0; i < 64; i++) W(1);
            W(0xFF, 0xC0, 0x00, 0x0B, 0x08, Height >> 8, Height & 0xFF, Width >> 8, Width & 0xFF, 0x01, 0x01, 0x11, 0x00);
            foreach (var table in new[] { 0x00, 0x10 })
            {
                W(0xFF, 0xC4, 0x00, 0x14, table, 0x01);
                for (int i = 0; i < 15; i++) W(0);
                W(0x00);
            }
            W(0xFF, 0xDA, 0x00, 0x08, 0x01, 0x01, 0x00, 0x00, 0x3F, 0x00);
            int bits = 2 * ((Width + 7) / 8) * ((Height + 7) / 8);
            for (int i = 0; i < bits / 8; i++) W(0);
            if (bits % 8 != 0) W((1 << (8 - bits % 8)) - 1);
            W(0xFF, 0xD9);
            return o.ToArray();
        }

        /// <summary>8-bit greyscale PNG.</summary>
        byte[] Png()
        {
            var o = new System.IO.MemoryStream();
            void Chunk(string type, byte[] data)
            {
                var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
                uint crc = 0xFFFFFFFF;
                foreach (var b in body)
                {
                    crc ^= b;
                    for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
                foreach (var x in Int(data.Length).Concat(body).Concat(Int((int)~crc))) o.WriteByte(x);
            }
            static byte[] Int(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
            o.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            Chunk("IHDR", Int(Width).Concat(Int(Height)).Concat(new byte[] { 8, 0, 0, 0, 0 }).ToArray());
            var pixels = new System.IO.MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(pixels, System.IO.Compression.CompressionLevel.Optimal, true))
                for (int y = 0; y < Height; y++) { z.WriteByte(0); for (int x = 0; x < Width; x++) z.WriteByte(0x80); }
            Chunk("IDAT", pixels.ToArray());
            Chunk("IEND", new byte[0]);
            return o.ToArray();
        }

        public sealed partial class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new Config();
        }

        public sealed partial class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Jpeg = new CompressFormat();
            public static readonly CompressFormat Png = new CompressFormat();
        }
    }

    public static partial class BitmapFactory
    {
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) =>
            Device.ResourceTable.TryGetName(id, out string type, out string name) && Device.ResourceTable.FindFile(type, name) is string file ? DecodeByteArray(System.IO.File.ReadAllBytes(file), 0, (int)new System.IO.FileInfo(file).Length) : null;

        /// <summary>A bitmap of the size the image's header (PNG, GIF, JPEG) gives; null when the bytes are no image, as on a device.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            int At(int i, int n, bool bigEndian) { int v = 0; for (int k = 0; k < n; k++) v |= data[offset + i + k] << 8 * (bigEndian ? n - 1 - k : k); return v; }
            // Null data gives null here, while Android throws. WebP or BMP bytes, which a device
            // decodes, also give null.
            if (data == null || length < 10) return null;
            if (length >= 24 && At(0, 4, true) == unchecked((int)0x89504E47)) return Bitmap.CreateBitmap(At(16, 4, true), At(20, 4, true), Bitmap.Config.Argb8888);
            if (At(0, 3, true) == 0x474946) return Bitmap.CreateBitmap(At(6, 2, false), At(8, 2, false), Bitmap.Config.Argb8888);
            if (At(0, 2, true) != 0xFFD8) return null;
            for (int i = 2; i + 9 < length && data[offset + i] == 0xFF; i += 2 + At(i + 2, 2, true))
            {
                int marker = data[offset + i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    return Bitmap.CreateBitmap(At(i + 7, 2, true), At(i + 5, 2, true), Bitmap.Config.Argb8888);
            }
            return null;
        }
    }

    /// <summary>Draws nothing.</summary>
    public partial class Canvas : Java.Lang.Object
    {
        readonly Bitmap bitmap;
        public Canvas(Bitmap bitmap) { this.bitmap = bitmap; }
        public int Width => bitmap?.Width ?? 0;
        public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) { }
        /// <summary>
        /// This always returns true, while Android returns whether the resulting clip is non-empty.
        /// </summary>
        public bool ClipPath(Path path) => true;
    }

    public partial class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }
        public bool AntiAlias { get; set; }
        public float StrokeWidth { get; set; }
        public Shader SetShader(Shader shader) => shader;
        public void SetStyle(Style style) { }

        public sealed partial class Style : Java.Lang.Object
        {
            public static readonly Style Stroke = new Style();
        }
    }

    public partial class Shader : Java.Lang.Object
    {
        public sealed partial class TileMode : Java.Lang.Object
        {
            public static readonly TileMode Clamp = new TileMode();
        }
    }

    public partial class BitmapShader : Shader
    {
        public BitmapShader(Bitmap bitmap, TileMode tileX, TileMode tileY) { }
    }

    public partial class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom) { }
    }

    public partial class Path : Java.Lang.Object
    {
        public void AddRoundRect(RectF rect, float[] radii, Direction dir) { }

        public sealed partial class Direction : Java.Lang.Object
        {
            public static readonly Direction Cw = new Direction();
        }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>A drawable: what it was made from.</summary>
    public partial class Drawable : Java.Lang.Object
    {
        /// <summary>Resource name or description, shown on the screen for images.</summary>
        internal string Source;

        public virtual void SetColorFilter(Color color, PorterDuff.Mode mode) { }
        public virtual void SetTintList(Android.Content.Res.ColorStateList tint) { }

        /// <summary>A drawable resource: its XML (shape, layer-list, selector...) or a picture.</summary>
        internal static Drawable FromResource(Context context, int id)
        {
            if (!Device.ResourceTable.TryGetName(id, out string type, out string name) || (type != "drawable" && type != "mipmap" && type != "color"))
                throw new Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{id:x}");
            if (type == "color") return new ColorDrawable(new Color(Device.ResourceTable.GetColor(id))) { Source = "@color/" + name };
            var doc = Device.ResourceTable.XmlByName(type, name);
            var d = doc == null ? new BitmapDrawable() : FromXml(context, doc.Root);
            d.Source = name;
            return d;
        }

        /// <summary>A background/src attribute: "@drawable/x", "@color/x" or "#rrggbb".</summary>
        internal static Drawable FromAttribute(Context context, string raw)
        {
            if (raw.StartsWith("#", StringComparison.Ordinal) || raw.StartsWith("@color/", StringComparison.Ordinal) || raw.StartsWith("@android:color/", StringComparison.Ordinal))
                return new ColorDrawable(new Color(Device.ResourceTable.ParseColor(raw))) { Source = raw };
            var (type, name) = AndroidStandIn.ResourceTable.SplitReference(raw);
            if (type == "drawable" || type == "mipmap")
            {
                int id = Device.ResourceTable.IdOf(type, name);
                if (id != 0) return FromResource(context, id);
                throw new Android.Content.Res.Resources.NotFoundException($"Resource {raw}");
            }
            return null;
        }

        static Drawable FromXml(Context context, XElement e)
        {
            var android = AndroidStandIn.ResourceTable.AndroidNs;
            switch (e.Name.LocalName)
            {
                case "layer-list":
                    return new LayerDrawable(e.Elements().Where(x => x.Name.LocalName == "item").Select(i => ItemDrawable(context, i)).ToArray());
                // A selector keeps none of its states and a shape none of its attributes (colour,
                // corners, stroke), whereas Android inflates them.
                case "selector":
                    return new StateListDrawable();
                case "shape":
                    return new GradientDrawable();
                case "inset":
                    // The inset value is fixed at 0 and InsetDrawable drops the child it is given,
                    // where Android keeps both.
                    return new InsetDrawable(ItemDrawable(context, e), 0);
                case "color":
                    return new ColorDrawable(new Color(Device.ResourceTable.ParseColor((string)e.Attribute(android + "color"))));
                default:
                    return new BitmapDrawable();
            }
        }

        static Drawable ItemDrawable(Context context, XElement item)
        {
            string src = (string)item.Attribute(AndroidStandIn.ResourceTable.AndroidNs + "drawable");
            if (src != null) return FromAttribute(context, src);
            var inner = item.Elements().FirstOrDefault();
            return inner != null ? FromXml(context, inner) : new ColorDrawable(Color.Transparent);
        }

        public override string ToString() => Source ?? GetType().Name;
    }

    public partial class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Source = color.ToString(); }
    }

    public partial class BitmapDrawable : Drawable
    {
    }

    public partial class StateListDrawable : Drawable
    {
    }

    public partial class InsetDrawable : Drawable
    {
        public InsetDrawable(Drawable drawable, int inset) { }
    }

    public partial class LayerDrawable : Drawable
    {
        readonly Drawable[] layers;
        public LayerDrawable(Drawable[] layers) { this.layers = layers; }
        public Drawable GetDrawable(int index) => layers[index];
    }

    public enum ShapeType
    {
        Rectangle = 0,
        Oval = 1,
    }

    public enum GradientType
    {
        LinearGradient = 0,
    }

    /// <summary>A shape (nothing is drawn).</summary>
    public partial class GradientDrawable : Drawable
    {
        public void SetShape(ShapeType shape) { }
        public void SetColor(int argb) { }
        public void SetColors(int[] colors) { }
        public void SetCornerRadius(float radius) { }
        public void SetCornerRadii(float[] radii) { }
        public void SetStroke(int width, Color color) { }
        public void SetSize(int width, int height) { }
        public void SetGradientType(GradientType gradient) { }
        public void SetGradientCenter(float x, float y) { }
        public void SetOrientation(Orientation orientation) { }

        public sealed partial class Orientation : Java.Lang.Object
        {
            public static readonly Orientation LeftRight = new Orientation();
        }
    }
}
