/*
 * Shows attached files as thumbnails in a RecyclerView for the task details and send message
 * screens. OnCreateViewHolder inflates gallery_list_item and builds a GalleryViewHolder, which
 * finds its widgets and wires the cancel icon once; OnBindViewHolder then picks an icon or a
 * preview by file extension and tags the cancel icon with the row position. A cancel tap reads
 * that position and asks the hosting activity to remove the entry through its DeleteGalleryList
 * method. UpdateItem replaces the list and redraws every row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Fragments;

namespace GarteVel.Droid.Adapter
{
    class TaskDetailsGalleryAdapter : RecyclerView.Adapter
    {
        #region Declaration

        Android.App.Activity _context;
        List<GalleryImageModel> _lstgallery;
        /// <summary>
        /// Compared with the result of Path.GetExtension, which includes the leading dot; the match
        /// is exact and case-sensitive, so ".PDF" does not match and falls through to the video or
        /// image branches.
        /// </summary>
        string pdf = ".pdf";
        string doc = ".doc";
        string txt = ".txt";
        #endregion

        public TaskDetailsGalleryAdapter(Android.App.Activity context, List<GalleryImageModel> lstgallery)
        {
            _context = context;
            _lstgallery = lstgallery;
        }

        public override int ItemCount => _lstgallery.Count;

        /// <summary>
        /// Update list item
        /// </summary>
        /// <param name="lstgallery"></param>
        public void UpdateItem(List<GalleryImageModel> lstgallery)
        {
            try
            {
                _lstgallery = lstgallery;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                var item = _lstgallery[position];
                GalleryViewHolder galleryViewHolder = holder as GalleryViewHolder;
                // Only the path of ImageUrl is used here: its extension chooses the branch, and
                // for plain images that path is loaded directly.
                Java.IO.File file = new Java.IO.File(item.ImageUrl);
                // E.g. "/storage/notes/plan.doc" gives ".doc" and picks the doc icon below; a path
                // with no extension gives an empty string and reaches the video or image branch.
                string fileType = Path.GetExtension(file.Path);
                // The cancel icon carries the position so ImgCancel_Click knows which entry to
                // delete; it is rewritten on every bind because holders are reused.
                galleryViewHolder.imgCancel.Tag = position;
                galleryViewHolder.rltVideo.Visibility = ViewStates.Gone;
                if (fileType == pdf)
                {
                    // Document types show a fixed drawable rather than a preview, with the square
                    // placeholder shown while loading and on error.
                    Square.Picasso.Picasso.With(_context).Load(Resource.Drawable.pdf).Error(Resource.Drawable.image_placeholder_square).Placeholder(Resource.Drawable.image_placeholder_square).Into(galleryViewHolder.imgAttach);
                }
                else if (fileType == doc)
                {
                    Square.Picasso.Picasso.With(_context).Load(Resource.Drawable.doc).Error(Resource.Drawable.image_placeholder_square).Placeholder(Resource.Drawable.image_placeholder_square).Into(galleryViewHolder.imgAttach);
                }
                else if (fileType == txt)
                {
                    Square.Picasso.Picasso.With(_context).Load(Resource.Drawable.txt).Error(Resource.Drawable.image_placeholder_square).Placeholder(Resource.Drawable.image_placeholder_square).Into(galleryViewHolder.imgAttach);
                }
                else if (item.IsVideo)
                {
                    // The overlay is hidden above for every row, so a recycled holder showing a
                    // document icon never keeps it; only this branch shows it.
                    galleryViewHolder.rltVideo.Visibility = ViewStates.Visible;
                    // Video rows take their preview from item.Image rather than from ImageUrl.
                    Java.IO.File vfile = new Java.IO.File(item.Image);
                    Square.Picasso.Picasso.With(_context).Load("file://" + vfile.Path).Error(Resource.Drawable.image_placeholder_square).Placeholder(Resource.Drawable.image_placeholder_square).Into(galleryViewHolder.imgAttach);
                }
                else
                {
                    galleryViewHolder.rltVideo.Visibility = ViewStates.Gone;
                    Square.Picasso.Picasso.With(_context).Load("file://" + file.Path).Error(Resource.Drawable.image_placeholder_square).Placeholder(Resource.Drawable.image_placeholder_square).Into(galleryViewHolder.imgAttach);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView attaches the view itself, while parent
            // still supplies the layout parameters.
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.gallery_list_item, parent, false);
            return new GalleryViewHolder(itemView, _context);
        }

        public class GalleryViewHolder : RecyclerView.ViewHolder
        {
            public ImageView imgAttach { get; set; }
            public ImageView imgCancel { get; set; }
            public RelativeLayout rltVideo { get; set; }
            /// <summary>
            /// Kept so the cancel click can reach the hosting activity.
            /// </summary>
            Android.App.Activity _context;

            public GalleryViewHolder(View v, Android.App.Activity context) : base(v)
            {
                try
                {
                    _context = context;
                    imgAttach = v.FindViewById<ImageView>(Resource.Id.imgAttach);
                    imgCancel = v.FindViewById<ImageView>(Resource.Id.imgCancel);
                    rltVideo = v.FindViewById<RelativeLayout>(Resource.Id.rltVideo);

                    imgCancel.SetColorFilter(Utils.TopNavBackgroundColor);
                    // Wired once per holder in its constructor; the handler reads the position
                    // from the tag on each tap, so it stays right as the holder is rebound.
                    imgCancel.Click -= ImgCancel_Click;
                    imgCancel.Click += ImgCancel_Click;

                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            private void ImgCancel_Click(object sender, EventArgs e)
            {
                try
                {
                    int pos = (int)(sender as ImageView).Tag;
                    // The as cast yields the same reference only when the activity is a
                    // TaskDetailsActivity, so this comparison acts as a type test; a host that is
                    // neither of the two activity types ignores the tap.
                    if (_context == _context as TaskDetailsActivity)
                    {
                        (_context as TaskDetailsActivity).DeleteGalleryList(pos);
                    }
                    else if (_context == _context as SendMessageActivity)
                    {
                        (_context as SendMessageActivity).DeleteGalleryList(pos);
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }
    }
}
