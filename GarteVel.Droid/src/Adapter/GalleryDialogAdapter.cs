/*
 * Shows picked media or files in a RecyclerView whose list mixes header entries with file entries,
 * using IsHeader to pick one of two layouts. A header row is a pick button that, by selection
 * type, opens the gallery (0), the camera (2) or attachments (3) through the dialog fragment. File
 * rows show a thumbnail, or in type 3 an icon chosen by file extension, plus a close button tagged
 * with the row's position that asks the fragment to delete that entry. UpdateItem replaces the
 * list, fragment and type, then rebinds every row.
 */
using Android.App;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments;
using Square.Picasso;
using System;
using System.Collections.Generic;
using System.IO;

namespace GarteVel.Droid.Adapter
{
    using Activity = Android.App.Activity;
    public class GalleryDialogAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View type codes returned by GetItemViewType and matched in OnCreateViewHolder and
        /// OnBindViewHolder; any entry not flagged IsHeader is a child.
        /// </summary>
        private static int LAYOUT_HEADER = 0;
        private static int LAYOUT_CHILD = 1;

        Activity _context;
        List<GalleryImageModel> _lstGalleryImage;
        GalleryDialogFragment _galleryDialogFrg;
        /// <summary>
        /// Selection mode shared with the header holders: 0, 2 and 3 pick a source in the header
        /// click, and 3 also switches file rows to extension icons.
        /// </summary>
        int _isSelectionType;
        /// <summary>
        /// Extensions are compared ignoring case; one that matches none of these, such as ".docx",
        /// gets the placeholder icon.
        /// </summary>
        string pdf = ".pdf";
        string doc = ".doc";
        string txt = ".txt";

        public GalleryDialogAdapter(Activity context, List<GalleryImageModel> lstGalleryImage, GalleryDialogFragment galleryDialogFrg, int isSelectionType)
        {
            _context = context;
            _lstGalleryImage = lstGalleryImage;
            _galleryDialogFrg = galleryDialogFrg;
            _isSelectionType = isSelectionType;
        }

        /// <summary>
        /// Headers count as items, so the positions tagged on close buttons index this same list,
        /// headers included.
        /// </summary>
        public override int ItemCount => _lstGalleryImage.Count;

        public override int GetItemViewType(int position)
        {
            if (_lstGalleryImage[position].IsHeader)
                return LAYOUT_HEADER;
            else
                return LAYOUT_CHILD;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // Header rows need no per-position data; their holder is fully set up in
                // OnCreateViewHolder.
                if (holder.ItemViewType == LAYOUT_CHILD)
                {
                    CreateTaskImageViewHolder itemHolder = holder as CreateTaskImageViewHolder;

                    GalleryImageModel single_file = _lstGalleryImage[position];
                    Java.IO.File f = new Java.IO.File(single_file.Image);

                    // The extension comes from the path and is lowercased, e.g. "/files/Notes.TXT"
                    // gives ".txt"; a path with no extension falls through to the placeholder.
                    string ext = System.IO.Path.GetExtension(f.Path).ToLowerInvariant();
                    // Set on each bind so the close button reports the entry's current position,
                    // which DeleteGalleryList receives.
                    itemHolder.imgClose.Tag = position;
                    if (_isSelectionType == 3)
                    {
                        if (ext == pdf)
                        {
                            // Icons are app drawables loaded through Picasso, with the placeholder
                            // shown while loading and on error.
                            Picasso.With(_context).Load(Resource.Drawable.ic_attach_pdf_color).Error(Resource.Drawable.ic_file_placeholder).Placeholder(Resource.Drawable.ic_file_placeholder).Into(itemHolder.imgAttach);
                        }
                        else if (ext == doc)
                        {
                            Picasso.With(_context).Load(Resource.Drawable.ic_attach_doc_color).Error(Resource.Drawable.ic_file_placeholder).Placeholder(Resource.Drawable.ic_file_placeholder).Into(itemHolder.imgAttach);
                        }
                        else if (ext == txt)
                        {
                            Picasso.With(_context).Load(Resource.Drawable.ic_attach_text_color).Error(Resource.Drawable.ic_file_placeholder).Placeholder(Resource.Drawable.ic_file_placeholder).Into(itemHolder.imgAttach);
                        }
                        else
                        {
                            Picasso.With(_context).Load(Resource.Drawable.ic_file_placeholder).Into(itemHolder.imgAttach);
                        }
                    }
                    else
                    {
                        if (single_file.IsVideo)
                        {
                            itemHolder.rltVideo.Visibility = ViewStates.Visible;
                            Java.IO.File VideoFile = new Java.IO.File(single_file.Image);
                            Picasso.With(_context).Load("file://" + VideoFile.Path).Error(Resource.Drawable.ic_file_placeholder).Placeholder(Resource.Drawable.ic_file_placeholder).Into(itemHolder.imgAttach);
                        }
                        else
                        {
                            itemHolder.rltVideo.Visibility = ViewStates.Gone;
                            Picasso.With(_context).Load("file://" + f.Path).Error(Resource.Drawable.ic_file_placeholder).Placeholder(Resource.Drawable.ic_file_placeholder).Into(itemHolder.imgAttach);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Inflates with the parent and attachToRoot false, so layout params come from the
        /// RecyclerView while the RecyclerView itself adds the view.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder vh = null;
            if (viewType == LAYOUT_HEADER)
            {
                View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.gallery_select_image_header, parent, false);
                // The header holder copies _isSelectionType now, and its click handler uses that
                // copy, not the adapter's field.
                vh = new CreateTaskImageHeaderViewHolder(itemView, _context, _galleryDialogFrg, _isSelectionType);
            }
            else
            {
                View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_gallery_img, parent, false);
                vh = new CreateTaskImageViewHolder(itemView, _context, _galleryDialogFrg);
            }

            return vh;
        }

        /// <summary>
        /// NotifyDataSetChanged rebinds all rows from the new list; no per-item change is reported.
        /// </summary>
        public void UpdateItem(List<GalleryImageModel> lstGalleryImage, GalleryDialogFragment galleryDialogFrg, int isSelectionType)
        {
            try
            {
                _lstGalleryImage = lstGalleryImage;
                _galleryDialogFrg = galleryDialogFrg;
                _isSelectionType = isSelectionType;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// File row holder: finds its views once and wires the close button to ask the fragment to
    /// delete the tagged entry.
    /// </summary>
    public class CreateTaskImageViewHolder : RecyclerView.ViewHolder
    {
        Activity _context;

        public ImageView imgAttach { get; set; }
        public ImageView imgClose { get; set; }
        public RelativeLayout rltVideo { get; set; }
        GalleryDialogFragment _galleryDialogFrg;
        public CreateTaskImageViewHolder(View itemView, Activity context, GalleryDialogFragment galleryDialogFrg) : base(itemView)
        {
            try
            {
                _context = context;
                _galleryDialogFrg = galleryDialogFrg;

                imgAttach = itemView.FindViewById<ImageView>(Resource.Id.imgAttach);
                imgClose = itemView.FindViewById<ImageView>(Resource.Id.imgClose);
                rltVideo = itemView.FindViewById<RelativeLayout>(Resource.Id.rltVideo);

                imgClose.Background = Helper.DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, Utils.TopNavBackgroundColor.ToArgb(), true);

                // The constructor runs once per holder, so this keeps one subscription; the
                // clicked position comes from Tag, set in OnBindViewHolder.
                imgClose.Click -= ImgClose_Click;
                imgClose.Click += ImgClose_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgClose_Click(object sender, EventArgs e)
        {
            try
            {
                int pos = (int)((sender as ImageView).Tag);
                // With no fragment the tap is ignored; removing the entry and refreshing the list
                // are left to DeleteGalleryList.
                if (_galleryDialogFrg != null)
                {
                    _galleryDialogFrg.DeleteGalleryList(pos);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Header holder: its frame is the pick button, and the mode it handles is fixed when the
    /// holder is created.
    /// </summary>
    public class CreateTaskImageHeaderViewHolder : RecyclerView.ViewHolder
    {
        Activity _context;
        GalleryDialogFragment _galleryDialogFrg;
        int _isSelectionType;

        public FrameLayout frameSelectImage { get; set; }
        public CreateTaskImageHeaderViewHolder(View itemView, Activity context, GalleryDialogFragment galleryDialogFrg, int isSelectionType) : base(itemView)
        {
            try
            {
                _context = context;
                _isSelectionType = isSelectionType;
                _galleryDialogFrg = galleryDialogFrg;
                frameSelectImage = itemView.FindViewById<FrameLayout>(Resource.Id.frameSelectImage);

                frameSelectImage.Click -= FrameSelectImage_Click;
                frameSelectImage.Click += FrameSelectImage_Click;

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void FrameSelectImage_Click(object sender, EventArgs e)
        {
            try
            {
                // Modes other than 0, 2 and 3, such as 1, make the tap do nothing.
                if (_isSelectionType == 0)
                {
                    _galleryDialogFrg.OpenGallery();
                }
                else if (_isSelectionType == 2)
                {
                    _galleryDialogFrg.OpenCamera();
                }
                else if (_isSelectionType == 3)
                {
                    _galleryDialogFrg.OpenAttachments();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

}
