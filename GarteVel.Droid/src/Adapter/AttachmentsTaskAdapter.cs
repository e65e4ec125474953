/*
 * Shows a task's attachments as rows of a RecyclerView and lets the user open or delete them. The
 * adapter inflates TaskAttachmentLayout and gives each GalleryViewHolder the activity and the
 * attachment list. On bind it writes the row position into the tags of the two tappable views and
 * then calls Bind. Bind picks the row's picture from the file extension: a bundled icon for .pdf,
 * .doc and .txt, a placeholder with a video overlay for videos, or the remote image otherwise.
 * Tapping the picture opens an image pager, a full-screen image or a video player. Tapping the
 * cancel icon asks for confirmation and then has AttachmentsActivity delete the attachment.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using System.IO;
using Android.Support.V4.Content;
using Android.App;
using Android.OS;
using Square.Picasso;
using Android.Content;
using Android.Support.V4.App;
using Android.Provider;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Content.Res;
using Java.Util;
using Android.Media;
using Android.Database;
using Newtonsoft.Json;
using GarteVel.Droid.Activity;
using GarteVel.Droid.Helper;
using GarteVel.Models;


namespace GarteVel.Droid.Adapter
{
    public class AttachmentsTaskAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Host activity, used to load images, show alerts and start activities; the holders also
        /// cast it to AttachmentsActivity when a deletion is confirmed.
        /// </summary>
        Android.App.Activity _context;

        /// <summary>
        /// Public so that a holder can read the adapter's current list back through its
        /// RecyclerView in RefreshImagePaths; ItemCount and binding both index this same list.
        /// </summary>
        public List<TaskAttachmentModel> _lstgallery;
        public AttachmentsTaskAdapter(Android.App.Activity context, List<TaskAttachmentModel> lstgallery)
        {
            _context = context;
            _lstgallery = lstgallery;
        }
        public override int ItemCount => _lstgallery.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // If the holder is not a GalleryViewHolder or the position lies outside the list,
                // the exception is logged and the row keeps what it showed before.
                var item = _lstgallery[position];
                GalleryViewHolder vh = holder as GalleryViewHolder;
                // Both tags are set on every bind because holders are recycled across positions;
                // the click handlers unbox them as int.
                vh.imgCancel.Tag = position;
                vh.imgRadiusAttach.Tag = position;
                vh.Bind(item);
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
        }

        /// <summary>
        /// Replaces the backing list and redraws every row. Holders that already exist read the
        /// current list again when an image is tapped.
        /// </summary>
        public void UpdateIetm(List<TaskAttachmentModel> lstgallery)
        {
            try
            {
                // Only the reference is stored, so the adapter and the caller share one list
                // object from here on.
                _lstgallery = lstgallery;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }

        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView adds the row to the parent itself.
            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.TaskAttachmentLayout, parent, false);
            // Each holder gets the list as it is at creation time and rebuilds its image-path list
            // from the adapter's current list when an image is tapped.
            var vh = new GalleryViewHolder(itemView, _context, _lstgallery);
            return vh;

        }

        public class GalleryViewHolder : RecyclerView.ViewHolder
        {
            Android.App.Activity _context;
            public TaskAttachmentModel _item;
            public RadiusImageView imgRadiusAttach { get; set; }
            public ImageView imgCancel { get; set; }
            public RelativeLayout rltVideo { get; set; }
            /// <summary>
            /// Bind compares these with ==, so only these exact lowercase extensions get a bundled
            /// icon; a file ending in .PDF falls through to the video or remote-image branch.
            /// </summary>
            public string pdf = ".pdf";
            public string doc = ".doc";
            public string txt = ".txt";
            /// <summary>
            /// FileUrls of the image attachments in list order, the set the pager swipes through;
            /// RefreshImagePaths rebuilds it before each use.
            /// </summary>
            List<string> _lstImagePath = new List<string>();
            List<TaskAttachmentModel> _lstgallery;
            public GalleryViewHolder(View v, Android.App.Activity context, List<TaskAttachmentModel> lstgallery) : base(v)
            {
                try
                {
                    _context = context;
                    _lstgallery = lstgallery;
                    imgRadiusAttach = v.FindViewById<RadiusImageView>(Resource.Id.imgRadiusAttach);
                    imgCancel = v.FindViewById<ImageView>(Resource.Id.imgCancel);
                    rltVideo = v.FindViewById<RelativeLayout>(Resource.Id.rltVideo);
                    imgRadiusAttach.RadiusTopLeft = 25;
                    imgRadiusAttach.RadiusBottomLeft = 25;
                    imgRadiusAttach.RadiusBottomRight = 25;
                    imgRadiusAttach.RadiusTopRight = 25;
                    imgCancel.SetColorFilter(Utils.TopNavBackgroundColor);
                    // Removing before adding keeps each handler subscribed at most once per view.
                    imgCancel.Click -= ImgCancel_Click;
                    imgCancel.Click += ImgCancel_Click;
                    imgRadiusAttach.Click -= ImgRadiusAttach_Click;
                    imgRadiusAttach.Click += ImgRadiusAttach_Click;
                    _lstImagePath.Clear();
                    // Only six spellings count as images: .png, .jpg and .jpeg in all lowercase or
                    // all uppercase, so a file such as photo.Jpg is left out. For a list of a.jpg,
                    // b.pdf and c.PNG the paths hold the FileUrls of a and c.
                    foreach (var item in _lstgallery)
                    {
                        var file = new Java.IO.File(item.FileName);
                        var extension = System.IO.Path.GetExtension(file.Path);
                        if (extension.Equals(".png") || extension.Equals(".jpg") || extension.Equals(".jpeg") || extension.Equals(".PNG") || extension.Equals(".JPG") || extension.Equals(".JPEG"))
                        {
                            _lstImagePath.Add(item.FileUrl);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionExtension.LogException(ex);
                }
            }

            /// <summary>
            /// Asks for confirmation with an empty title, OK and cancel buttons and the
            /// DeleteAttachmentValue message; the answer arrives in DeleteClick.
            /// </summary>
            void ImgCancel_Click(object sender, EventArgs e)
            {
                try
                {
                    var imgCancel = sender as ImageView;
                    var position = (int)imgCancel.Tag;
                    Utils.ShowAlert(_context, string.Empty, _context.Resources.GetString(Resource.String.ok), _context.Resources.GetString(Resource.String.cancel), DeleteClick, _context.Resources.GetString(Resource.String.DeleteAttachmentValue));
                }
                catch (Exception ex)
                {
                    ExceptionExtension.LogException(ex);
                }
            }

            void DeleteClick(bool isClicked)
            {
                try
                {
                    // Acts only on OK, and deletes by the Id of _item, the attachment from this
                    // holder's latest Bind.
                    if (isClicked)
                    {
                        (_context as AttachmentsActivity).DeleteAttachmentValue(_item.Id);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionExtension.LogException(ex);
                }
            }

            /// <summary>
            /// Hides the video overlay first because a recycled holder may last have shown a video;
            /// the extension test uses FileName, while the remote image comes from FileUrl.
            /// </summary>
            public void Bind(TaskAttachmentModel item)
            {
                try
                {
                    _item = item;
                    rltVideo.Visibility = ViewStates.Gone;
                    var file = new Java.IO.File(_item.FileName);
                    var extension = System.IO.Path.GetExtension(file.Path);
                    if (extension == pdf)
                    {
                        // The fire drawable serves as both placeholder and error image for the
                        // bundled icons as well.
                        Picasso.With(_context).Load(Resource.Drawable.pdf).Error(Resource.Drawable.fire).Placeholder(Resource.Drawable.fire).Into(imgRadiusAttach);
                    }
                    else if (extension == doc)
                    {
                        Picasso.With(_context).Load(Resource.Drawable.doc).Error(Resource.Drawable.fire).Placeholder(Resource.Drawable.fire).Into(imgRadiusAttach);
                    }
                    else if (extension == txt)
                    {
                        Picasso.With(_context).Load(Resource.Drawable.txt).Error(Resource.Drawable.fire).Placeholder(Resource.Drawable.fire).Into(imgRadiusAttach);
                    }
                    else
                    {
                        // Every other extension, images included, ends up here: a video shows the
                        // overlay over the fire drawable with no thumbnail, and any other file
                        // loads FileUrl as a remote image.
                        if (_item.IsVideo)
                        {
                            rltVideo.Visibility = ViewStates.Visible;
                            imgRadiusAttach.SetImageResource(Resource.Drawable.fire);
                        }
                        else
                        {
                            rltVideo.Visibility = ViewStates.Gone;
                            // With no FileUrl nothing is loaded, and the view keeps its current
                            // drawable.
                            if (!string.IsNullOrEmpty(_item.FileUrl))
                            {
                                Utils.SetRemoteImage(imgRadiusAttach, _item.FileUrl, false, false, ContextCompat.GetDrawable(_context, Resource.Drawable.fire), 0, 0, 3);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionExtension.LogException(ex);
                }
            }

            /// <summary>
            /// Looks up the adapter through the RecyclerView that holds this row, so a list swapped
            /// in by UpdateIetm is seen; if the row is detached or the adapter is of another type,
            /// it returns and the old paths stay.
            /// </summary>
            void RefreshImagePaths()
            {
                var adapter = (ItemView.Parent as RecyclerView)?.GetAdapter() as AttachmentsTaskAdapter;
                if (adapter == null)
                    return;
                _lstgallery = adapter._lstgallery;
                _lstImagePath.Clear();
                foreach (var item in _lstgallery)
                {
                    var extension = System.IO.Path.GetExtension(new Java.IO.File(item.FileName).Path);
                    if (extension.Equals(".png") || extension.Equals(".jpg") || extension.Equals(".jpeg") || extension.Equals(".PNG") || extension.Equals(".JPG") || extension.Equals(".JPEG"))
                    {
                        _lstImagePath.Add(item.FileUrl);
                    }
                }
            }

            /// <summary>
            /// Only image attachments and videos react to a tap; .pdf, .doc, .txt and other files
            /// do nothing.
            /// </summary>
            void ImgRadiusAttach_Click(object sender, EventArgs e)
            {
                try
                {
                    var imgRadiusAttach = sender as ImageView;
                    var position = (int)imgRadiusAttach.Tag;
                    var file = new Java.IO.File(_item.FileName);
                    var extension = System.IO.Path.GetExtension(file.Path);
                    if (extension.Equals(".png") || extension.Equals(".jpg") || extension.Equals(".jpeg") || extension.Equals(".PNG") || extension.Equals(".JPG") || extension.Equals(".JPEG"))
                    {
                        RefreshImagePaths();
                        // With two or more images the pager opens at the tapped one. For three
                        // images with the second tapped, pos is 1 and "photo" carries a JSON array
                        // of the three URLs. If the URL is not found, no position extra is sent.
                        // With one image or none, only the tapped image opens full screen.
                        if (_lstImagePath.Count > 1)
                        {
                            int pos = _lstImagePath.FindIndex((x) => { return x.Equals(_item.FileUrl); });
                            Intent nextActivity = new Intent(_context, typeof(ImageScalePagerActivity));
                            nextActivity.PutExtra("photo", JsonConvert.SerializeObject(_lstImagePath));
                            if (pos != -1)
                            {
                                nextActivity.PutExtra("position", pos);
                            }
                            _context.StartActivity(nextActivity);
                            Utils.EnterBottomAnim(_context);
                        }
                        else
                        {
                            Utils.ToFullScreen(_context, _item.FileUrl);
                        }
                    }
                    else
                    {
                        if (_item.IsVideo)
                        {
                            // Only null counts as missing, so an empty FileUrl still starts the
                            // player.
                            if (_item.FileUrl != null)
                            {
                                var intent = new Intent(_context, typeof(PostVideoPlayerActivity));
                                intent.PutExtra("VideoUri", _item.FileUrl);
                                _context.StartActivity(intent);
                            }
                            else
                            {
                                _context.ShowAlert("No Video", "Ok", "", null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionExtension.LogException(ex);
                }
            }
        }
    }
}
