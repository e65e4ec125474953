// Stand-in for Android.Content.Res and Android.Util (Mono.Android): resources read from the app's
// Resources/ folder through the generated Resource ids; the framework's own R ids.
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using AndroidStandIn;

namespace Android.Content.Res
{
    public partial class Resources : Java.Lang.Object
    {
        readonly ResourceTable table;

        internal Resources(ResourceTable table) { this.table = table; }

        /// <summary>The system resources (display metrics).</summary>
        public static Resources System => Device.Resources;

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public string GetString(int id) => table.GetString(id);

        public Color GetColor(int id) => new Color(table.GetColor(id));
        public Drawable GetDrawable(int id) => Drawable.FromResource(Device.Application, id);
        public float GetDimension(int id) => table.GetDimension(id);

        /// <summary>The id of a named resource, or 0 when the app has none by that name.</summary>
        public int GetIdentifier(string name, string defType, string defPackage) => string.IsNullOrEmpty(name) ? 0 : table.IdOf(defType, name);

        public partial class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    /// <summary>Colours by view state.</summary>
    public partial class ColorStateList : Java.Lang.Object
    {
        /// <summary>
        /// The states and colours are discarded, so the list holds no colours; Android keeps them
        /// for lookup by view state.
        /// </summary>
        public ColorStateList(int[][] states, int[] colors) { }
        public static ColorStateList ValueOf(Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });
    }

    public partial class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();
    }

    /// <summary>Styled attribute values read from a layout element.</summary>
    public partial class TypedArray : Java.Lang.Object
    {
        readonly Android.Util.IAttributeSet set;
        readonly int[] attrs;

        internal TypedArray(Android.Util.IAttributeSet set, int[] attrs) { this.set = set; this.attrs = attrs; }

        string Raw(int index)
        {
            if (!(set is StandInAttributeSet s) || attrs == null || index < 0 || index >= attrs.Length) return null;
            string name = Device.ResourceTable.NameOf(attrs[index]);
            return name == null ? null : s.GetApp(name);
        }

        public int GetInt(int index, int defValue) => int.TryParse(Raw(index), out int v) ? v : defValue;

        /// <summary>
        /// Does nothing here; on a device it returns the array to a shared pool, after which the
        /// array must not be used.
        /// </summary>
        public void Recycle() { }
    }
}

namespace Android.Util
{
    public partial class DisplayMetrics : Java.Lang.Object
    {
        public float Density => Device.Density;
        public int HeightPixels => Device.ScreenHeight;
    }

    public partial interface IAttributeSet : Android.Runtime.IJavaObject
    {
    }
}

namespace Android
{
    /// <summary>The framework's own resource ids (android.R).</summary>
    public static partial class Resource
    {
        public static partial class Id
        {
            public const int Home = 16908332;
            public const int Content = 16908290;
        }

        public static partial class Attribute
        {
            public const int StateChecked = 16842912;
            public const int StatePressed = 16842919;
        }

        public static partial class Color
        {
            public const int White = 17170443;
        }

        public static partial class Style
        {
            public const int ThemeHoloLightDialog = 16973939;
        }
    }
}
