/*
 * Loads a remote image into an ImageView with Picasso and picks a rounded-corner or circle
 * transformation and a placeholder from the caller's flags. For URLs that contain
 * Configuration.APIImagePath, the public overload first adds a width request, snapped by
 * GetNearestThumbnailSize to one of the ThumbnailSize values. Both paths then hand off to the
 * private overload, which builds the Picasso request. Errors while building the request are caught
 * and logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Widget;
using GarteVel.Helpers;
using Square.Picasso;
using Uri = Android.Net.Uri;

namespace GarteVel.Droid.Helper
{
    public static class LoadImageExtensions
    {
        public static void SetRemoteImage(this ImageView view, string thumbnailUrl, bool circle, bool border, Drawable Placeholder = null, int size = 0, int radius = 0, int borderWidth = 3, int padding = 0, Color? color = null)
        {
            // The width query is added only for API image URLs with a positive size; for example,
            // size 120 turns ".../a.jpg" into ".../a.jpg?w=150".
            if (thumbnailUrl.Contains(Configuration.APIImagePath) && size > 0)
            {
                thumbnailUrl = string.Format("{0}?w={1}", thumbnailUrl, GetNearestThumbnailSize(size));
                // This call passes nine arguments and no size. The public overload cannot take a
                // Color? in its ninth slot, so the call resolves to the private overload.
                SetRemoteImage(view, thumbnailUrl, circle, border, Placeholder, radius, borderWidth, padding, color);
            }
            else
            {
                SetRemoteImage(view, thumbnailUrl, circle, border, Placeholder, radius, borderWidth, padding, color);
            }
        }

        /// <summary>
        /// Branches are tried in order. A non-zero radius wins over any circle or border setting,
        /// then come the four circle combinations, then a plain load.
        /// </summary>
        private static void SetRemoteImage(this ImageView view, string thumbnailUrl, bool circle, bool border, Drawable Placeholder = null, int radius = 0, int borderWidth = 3, int padding = 0, Color? color = null)
        {
            try
            {
                // An empty or whitespace URL leaves the view as it is, with no placeholder set.
                if (!string.IsNullOrWhiteSpace(thumbnailUrl))
                {
                    // The rounded-corner branch always uses the dish placeholder and ignores
                    // Placeholder.
                    if (radius != 0)
                    {
                        Picasso.With(view.Context)
                            .Load(Uri.Parse(thumbnailUrl))
                            .Fit()
                            .Transform(new RoundedCornerTransformation(radius, 0, RoundedCornerTransformation.CornerType.All, border, borderWidth, padding, color))
                            .Placeholder(Resource.Drawable.dish_placeholder)
                            .Into(view);
                    }
                    else if (border & circle && Placeholder != null)
                    {
                        // & binds tighter than &&, so the test reads (border & circle) &&
                        // Placeholder != null. This is the only circle branch that passes color
                        // and borderWidth to CircleTransform.
                        Picasso.With(view.Context)
                            .Load(Uri.Parse(thumbnailUrl))
                            .Fit()
                            .Transform(new CircleTransform(true, 0, color, borderWidth))
                            .Placeholder(Placeholder)
                            .Into(view);
                    }
                    else if (border & circle)
                    {
                        // Without a placeholder, the bordered circle uses CircleTransform's own
                        // defaults and the user drawable.
                        Picasso.With(view.Context)
                            .Load(Uri.Parse(thumbnailUrl))
                            .Fit()
                            .Transform(new CircleTransform(true))
                            .Placeholder(Resource.Drawable.user)
                            .Into(view);
                    }
                    else if (!border & circle && Placeholder != null)
                    {
                        Picasso.With(view.Context)
                            .Load(Uri.Parse(thumbnailUrl))
                            .Fit()
                            .Transform(new CircleTransform(false))
                            .Placeholder(Placeholder)
                            .Into(view);
                    }
                    else if (!border & circle)
                    {
                        // This is the only circle branch that sets an error image.
                        Picasso.With(view.Context)
                            .Load(Uri.Parse(thumbnailUrl))
                            .Fit()
                            .Transform(new CircleTransform(false))
                            .Placeholder(Resource.Drawable.user)
                            .Error(Resource.Drawable.dish_placeholder)
                            .Into(view);
                    }
                    else
                    {
                        // Neither circle nor radius applies: there is no Fit and no
                        // transformation, and Placeholder may be null here.
                        Picasso.With(view.Context)
                               .Load(Uri.Parse(thumbnailUrl))
                               .Placeholder(Placeholder)
                               .Error(Resource.Drawable.dish_placeholder)
                               .Into(view);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Candidate widths for the w query. GetNearestThumbnailSize sorts them, so the listing
        /// order does not matter.
        /// </summary>
        public enum ThumbnailSize
        {
            XSmall = 50,
            Small = 100,
            Medium = 150,
            XMedium = 300,
            Large = 500,
            XLarge = 1000
        }

        /// <summary>
        /// Returns the smallest listed size that is at least width. For example, 120 gives 150 and
        /// 150 gives 150. Widths above 1000 match nothing, so the largest listed size is returned.
        /// </summary>
        public static int GetNearestThumbnailSize(int width)
        {
            // Enum.GetValues returns boxed enum members; Cast<int> unboxes them, which works
            // because the underlying type is int.
            List<int> lstSize = Enum.GetValues(typeof(ThumbnailSize)).Cast<int>().ToList();
            int nearestSize = lstSize.Where(a => a >= width).OrderBy(a => a).DefaultIfEmpty(lstSize.Max()).First();
            return nearestSize;
        }
    }
}
