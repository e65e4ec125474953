/*
 * Lists the attachments of a task being created in a RecyclerView. Items flagged IsHeader render
 * as a header row whose frame click calls CreateTaskActivity.SelectImageFrameClick. All other
 * items render as a thumbnail with a close button. The thumbnail depends on the Image path's
 * extension and the item flags: a fixed icon for .pdf, .doc and .txt, a video overlay for videos,
 * otherwise the remote ImageUrl or the local file. A close click reads the row position stored in
 * the button's Tag and passes it to CreateTaskActivity.DeleteGalleryList. UpdateItem swaps in a
 * new list and redraws every row.
 */
using System;
using System.Collections.Generic;

using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Helper;
using Java.IO;
using Plugin.CurrentActivity;
using Square.Picasso;

namespace GarteVel.Droid
{
    /// <summary>
    /// One attachment row. Image holds a local path whose extension picks the thumbnail, and
    /// ImageUrl, when set, overrides it for ordinary images.
    /// </summary>
    public class GalleryImageModel
    {
        public int Id { get; set; }
        public string Image{ get; set; }
		public bool IsHeader { get; set; }
      	public string bytesarray { get; set; }
        public bool IsVideo { get; set; }

        public string  ImageUrl { get; set; }
    }

    public class CreateTaskImageAdapter : RecyclerView.Adapter
    {
        private Android.App.Activity _context;
		private List<GalleryImageModel> _lstGalleryImage;
        /// <summary>
        /// View-type codes returned by GetItemViewType and matched in OnCreateViewHolder to choose
        /// the header or the attachment layout.
        /// </summary>
        private const int LAYOUT_HEADER = 0;
        private const int LAYOUT_CHILD = 1;


        /// <summary>
        /// Compared with == against Path.GetExtension, which keeps the leading dot and is
        /// case-sensitive. "a.pdf" gets the PDF icon, while "a.PDF" falls through to the video or
        /// image branches.
        /// </summary>
        string pdf = ".pdf", doc = ".doc", txt = ".txt";

        public CreateTaskImageAdapter(Android.App.Activity context, List<GalleryImageModel> lstGalleryImage)
        {
            _context = context;
            _lstGalleryImage = lstGalleryImage;
        }

        public override int ItemCount
        {
            get { return _lstGalleryImage.Count; }
        }
		public override int GetItemViewType(int position)
        {
            if (_lstGalleryImage[position].IsHeader)
            {
                return LAYOUT_HEADER;
            }
            else
            {
                return LAYOUT_CHILD;
            }
        }

        /// <summary>
        /// Header rows need no binding, so only LAYOUT_CHILD holders are filled.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                
                if (holder.ItemViewType == LAYOUT_CHILD)
                {
                    var viewHolder = holder as CreateTaskImageViewHolder;
                    var item = _lstGalleryImage[position];
					File photo = new File(item.Image);
					var path = System.IO.Path.GetExtension(photo.Path);
                    
					// The close button carries the position current at bind time. UpdateItem's
					// full rebind keeps these Tags in step after the list changes.
					viewHolder.imgClose.Tag = position;
                    viewHolder.rltVideo.Visibility = Android.Views.ViewStates.Gone;
                    if (path == pdf)
                        Picasso.With(_context).Load(Resource.Drawable.ic_pdf).Error(Resource.Drawable.no_image_icon).Placeholder(Resource.Drawable.no_image_icon).Into(viewHolder.imgAttach);
                    else if (path == doc)
                        Picasso.With(_context).Load(Resource.Drawable.ic_word).Error(Resource.Drawable.no_image_icon).Placeholder(Resource.Drawable.no_image_icon).Into(viewHolder.imgAttach);
                    else if (path == txt)
                        Picasso.With(_context).Load(Resource.Drawable.ic_txt).Error(Resource.Drawable.no_image_icon).Placeholder(Resource.Drawable.no_image_icon).Into(viewHolder.imgAttach);
					else if (item.IsVideo)
                    {
                        // Holders are recycled, so rltVideo is hidden above for every row and
                        // shown again only here.
                        viewHolder.rltVideo.Visibility = Android.Views.ViewStates.Visible;
						Picasso.With(_context).Load("file://" + photo.Path).Error(Resource.Drawable.no_image_icon).Placeholder(Resource.Drawable.no_image_icon).Into(viewHolder.imgAttach);
                    }
                    else
                    {
                        viewHolder.rltVideo.Visibility = Android.Views.ViewStates.Gone;
                        // For non-video images, a non-empty remote ImageUrl takes priority over
                        // the local path.
                        if (!string.IsNullOrEmpty(item.ImageUrl))
                        {
                            Utils.SetRemoteImage(viewHolder.imgAttach, item.ImageUrl, false,false, ContextCompat.GetDrawable(_context, Resource.Drawable.no_image_icon), 0, 0, 3,0);

                        }
                        else
                        {
                            Picasso.With(_context).Load("file://" + photo.Path).Error(Resource.Drawable.no_image_icon).Placeholder(Resource.Drawable.no_image_icon).Into(viewHolder.imgAttach);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder holder = null;
            if (viewType == LAYOUT_HEADER)
            {
                View poc = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item_image_header, parent, false);
                holder = new CreateTaskImageHeaderViewHolder(poc, _context);
            }
            else
            {
                View poc = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item_image, parent, false);
                holder = new CreateTaskImageViewHolder(poc, _context);
            }
            return holder;
        }

        /// <summary>
        /// Replaces the list reference rather than copying it, then rebinds all rows, which also
        /// refreshes every close button's position Tag.
        /// </summary>
        public void UpdateItem(List<GalleryImageModel> lstGalleryImage)
        {
            try
            {
                _lstGalleryImage = lstGalleryImage;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    public class CreateTaskImageViewHolder : RecyclerView.ViewHolder
    {
        Android.App.Activity _context;
        public ImageView imgAttach { get; set; }
        public ImageView imgClose { get; set; }
		
		public ImageView imgVideo { get; set; }

        public RelativeLayout rltVideo { get; set; }

        public CreateTaskImageViewHolder(View itemView, Android.App.Activity context) : base(itemView)
        {
            try
            {
                _context = context;
				imgAttach = itemView.FindViewById<ImageView>(Resource.Id.imgAttach);
                imgClose = itemView.FindViewById<ImageView>(Resource.Id.imgClose);
                imgVideo = itemView.FindViewById<ImageView>(Resource.Id.imgVideo);
                rltVideo = itemView.FindViewById<RelativeLayout>(Resource.Id.rltVideo);

                imgClose.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, Utils.TopNavBackgroundColor.ToArgb());
                // Removing before adding guarantees a single subscription of this handler per
                // holder.
                imgClose.Click -= ImgClose_Click;
                imgClose.Click += ImgClose_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Unboxes the bound position from the Tag. The context must be a CreateTaskActivity; with
        /// any other activity the cast yields null and the resulting exception is caught and
        /// logged.
        /// </summary>
        private void ImgClose_Click(object sender, EventArgs e)
        {
            try
            {
                int position = (int)(sender as ImageView).Tag;
                (_context as CreateTaskActivity).DeleteGalleryList(position);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    public class CreateTaskImageHeaderViewHolder : RecyclerView.ViewHolder
    {
        Android.App.Activity _context;
        public FrameLayout frameSelectImage { get; set; }

        public CreateTaskImageHeaderViewHolder(View itemView, Android.App.Activity context) : base(itemView)
        {
            try
            {
                _context = context;
				frameSelectImage = itemView.FindViewById<FrameLayout>(Resource.Id.frameSelectImage);
                frameSelectImage.Click -= FrameSelectImage_Click;
                frameSelectImage.Click += FrameSelectImage_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Forwards the header tap to CreateTaskActivity, with the same context requirement and
        /// logging as the close button.
        /// </summary>
        private void FrameSelectImage_Click(object sender, EventArgs e)
        {
            try
            {
                (_context as CreateTaskActivity).SelectImageFrameClick();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

}
