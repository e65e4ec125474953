/*
 * Pages through a list of image URLs, one zoomable TouchImageView page per URL. InstantiateItem
 * inflates pager_itemattachment, starts a remote load of that page's URL only when the network is
 * available, adds the page to the container and returns the page itself as its key object.
 * IsViewFromObject and DestroyItem cast that key to LinearLayout, so the item layout's root must
 * be a LinearLayout.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Helper;
using SupportFragment = Android.Support.V4.App.Fragment;

namespace GarteVel.Droid.Adapter
{
    public class ScalePagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        private List<string> _lstImages;
        private Android.App.Activity _context;
        LayoutInflater mlayoutinflator;
        /// <summary>
        /// Overwritten on each InstantiateItem, so it only refers to the most recently created
        /// page.
        /// </summary>
        TouchImageView imageView;

        public ScalePagerAdapter(Android.App.Activity context, List<string> lstImages)
        {
            try
            {
                _lstImages = lstImages;
                _context = context;
                mlayoutinflator = _context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override int Count
        {
            get { return _lstImages.Count; }
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return view == (Android.Widget.LinearLayout)@object;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            View convertView = mlayoutinflator.Inflate(Resource.Layout.pager_itemattachment, container, false);

            try
            {
                imageView = convertView.FindViewById<TouchImageView>(Resource.Id.imageView);

                // When offline, no load is started and the page keeps whatever image the layout
                // gives it.
                if (Utils.IsNetworkAvailable)
                {
                    Utils.SetRemoteImage(imageView, _lstImages[position], false, false, Android.Support.V4.Content.ContextCompat.GetDrawable(_context, Resource.Drawable.img_placeholder));
                }

                container.AddView(convertView);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            // The page is returned in every case, including when an exception skipped AddView.
            return convertView;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            try
            {
                // Removes the page that InstantiateItem returned as its key.
                container.RemoveView((Android.Widget.LinearLayout)@object);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
