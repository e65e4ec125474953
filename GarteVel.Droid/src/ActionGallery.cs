/*
 * Defines the two intent action strings for single and multiple picking.
 */
namespace GarteVel.Droid
{
    public static class ActionGallery
    {
        public const string ACTION_MULTIPLE_PICK = "welriria.ACTION_MULTIPLE_PICK";
        public const string ACTION_PICK = "welriria.ACTION_PICK";
    }
}
