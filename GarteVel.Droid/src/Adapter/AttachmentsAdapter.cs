/*
 * Shows a list of attachments, picking an icon or remote thumbnail for each row by MIME type and
 * opening a viewer when a row is tapped. The adapter holds the list and gives it to each view
 * holder, once when the holder is created and again on every bind. BindData stores the current
 * item and rebuilds the holder's list of image CropUrls, which RltMain_Click then reads. Tapping
 * an image opens a swipeable pager when more than one image exists, or a single full-screen view
 * otherwise. Tapping a QuickTime or MP4 item starts a player with its Url.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity;
using GarteVel.Models;
using Java.IO;
using Newtonsoft.Json;
using Square.Picasso;

namespace GarteVel.Droid.Adapter
{
  public class AttachmentsAdapter : RecyclerView.Adapter
  {
    private Android.App.Activity _context;
    /// <summary>
    /// UpdateItem replaces this list as a whole. ItemCount reads it outside any try block, so a
    /// null list throws there.
    /// </summary>
    public List<AttachmentModel> _lstAttachment;

    public AttachmentsAdapter(Android.App.Activity context, List<AttachmentModel> lstAttachment)
    {
      _context = context;
      _lstAttachment = lstAttachment;
    }
    public override int ItemCount
    {
      get
      {
        return _lstAttachment.Count;
      }
    }

    /// <summary>
    /// Swaps the list reference rather than copying it, then redraws every row. Holders pick up the
    /// new list on their next BindData.
    /// </summary>
    public void UpdateItem(List<AttachmentModel> lstAttachment)
    {
      try
      {
        _lstAttachment = lstAttachment;
        NotifyDataSetChanged();
      }
      catch (Exception e)
      {
        e.LogException();
      }
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
      try
      {
        var item = _lstAttachment[position];

        // The cast gives null for any other holder type. The exception that follows is caught and
        // logged, and the row stays unbound.
        AttachmentViewHolder view = holder as AttachmentViewHolder;

        view.BindData(_lstAttachment, item);
      }
      catch (Exception e)
      {
        e.LogException();
      }
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {

      View itemView = LayoutInflater.From(parent.Context).
                  Inflate(Resource.Layout.row_contact_gallery, parent, false);
      // The list passed here only seeds the holder, because BindData overwrites it on every bind.
      return new AttachmentViewHolder(itemView, _context, _lstAttachment);
    }
    public class AttachmentViewHolder : RecyclerView.ViewHolder
    {
      private List<AttachmentModel> _lstgallery;
      private Android.App.Activity _context;
      private AttachmentModel _item;
      public ImageView imgAttach { get; set; }
      public TextView txtTitle { get; set; }
      public RelativeLayout rltVideo { get; set; }

      /// <summary>
      /// CropUrls of every image attachment in the whole list, in list order. An index here is the
      /// position the pager opens at.
      /// </summary>
      private List<string> _lstImagePath = new List<string>();
      public AttachmentViewHolder(View v, Android.App.Activity context, List<AttachmentModel> lstgallery) : base(v)
      {
        try
        {

          _context = context;
          _lstgallery = lstgallery;
          imgAttach = v.FindViewById<ImageView>(Resource.Id.img);
          txtTitle = v.FindViewById<TextView>(Resource.Id.txtTitle);
          rltVideo = v.FindViewById<RelativeLayout>(Resource.Id.rltVideo);
          var Rltmain = v.FindViewById<RelativeLayout>(Resource.Id.Rltmain);
          txtTitle.SetTypeface(FontFactory.GetRobotoRegular(context), Android.Graphics.TypefaceStyle.Normal);
          // Detaching first guarantees this row view has only one click subscription.
          Rltmain.Click -= RltMain_Click;
          Rltmain.Click += RltMain_Click;
        }
        catch (Exception e)
        {
          e.LogException();
        }
      }

      /// <summary>
      /// Depends on BindData having set _item. A tap before the first bind throws, and the
      /// exception is caught and logged.
      /// </summary>
      private void RltMain_Click(object sender, EventArgs e)
      {
        try
        {
          var Imgfile = new Java.IO.File(_item.Filename);
          var ext = System.IO.Path.GetExtension(Imgfile.Path);
          // Only these eight exact spellings count as images. An extension such as ".Jpg" or
          // ".gif" falls through to the video check.
          if (ext.Equals(".png") || ext.Equals(".jpg") || ext.Equals(".jpeg") || ext.Equals(".heic") || ext.Equals(".PNG") || ext.Equals(".JPG") || ext.Equals(".JPEG") || ext.Equals(".HEIC"))
          {
            // Example: with three images where the tapped CropUrl is second, FindIndex gives 1 and
            // the pager opens there. If the URL is not found (-1), no position extra is sent. With
            // zero or one image, the tapped CropUrl is shown full screen.
            if (_lstImagePath.Count > 1)
            {
              var imageid = _lstImagePath.FindIndex(x => x.Equals(_item.CropUrl));
              var intent = new Intent(_context, typeof(ImageScalePagerActivity));
              intent.PutExtra("photo", JsonConvert.SerializeObject(_lstImagePath));
              if (imageid != -1)
              {
                intent.PutExtra("position", imageid);
              }
              _context.StartActivity(intent);
              Utils.EnterBottomAnim(_context);
            }
            else
              Utils.ToFullScreen(_context, _item.CropUrl);
          }
          else if (_item.Mimetype == "video/quicktime" || _item.Mimetype == "video/mp4")
          {
            // Video is recognised by Mimetype here, not by extension. If Url is null, an alert is
            // shown instead of starting the player.
            if (_item.Url != null)
            {
              var intent = new Intent(_context, typeof(PostVideoPlayerActivity));
              intent.PutExtra("VideoUri", _item.Url);
              _context.StartActivity(intent);
            }
            else
              AlertExtensions.ShowAlert(_context, "No Video", "Ok");
          }
        }
        catch (Exception ex)
        {
          ex.LogException();

        }

      }

      public void BindData(List<AttachmentModel> lstgallery, AttachmentModel item)
      {
        try
        {
          _lstgallery = lstgallery;
          _item = item;
          txtTitle.Text = item.Name;
          // Exact MIME string matches choose a local icon. MP4 gets the visible video overlay on
          // its CropUrl thumbnail. QuickTime and every unmatched type fall to the last branch,
          // which shows the thumbnail with the overlay hidden.
          if (item.Mimetype == "application/pdf")
          {
            rltVideo.Visibility = ViewStates.Gone;
            Picasso.With(_context).Load(Resource.Drawable.ic_pdf).Placeholder(Resource.Drawable.noimg).Error(Resource.Drawable.noimg).Into(imgAttach);
          }
          else if (item.Mimetype == "application/msword" || item.Mimetype == "application/json")
          {
            rltVideo.Visibility = ViewStates.Gone;
            Picasso.With(_context).Load(Resource.Drawable.ic_doc).Placeholder(Resource.Drawable.noimg).Error(Resource.Drawable.noimg).Into(imgAttach);
          }
          else if (item.Mimetype == "application/txt" || item.Mimetype == "application/octet-stream" || item.Mimetype == "text/plain")
          {
            rltVideo.Visibility = ViewStates.Gone;
            Picasso.With(_context).Load(Resource.Drawable.ic_txt).Placeholder(Resource.Drawable.noimg).Error(Resource.Drawable.noimg).Into(imgAttach);
          }
          else if (item.Mimetype == "video/mp4")
          {
            rltVideo.Visibility = ViewStates.Visible;
            Utils.SetRemoteImage(imgAttach, item.CropUrl, false, false, ContextCompat.GetDrawable(_context, Resource.Drawable.noimg));
          }
          else
          {
            rltVideo.Visibility = ViewStates.Gone;
            Utils.SetRemoteImage(imgAttach, item.CropUrl, false, false, ContextCompat.GetDrawable(_context, Resource.Drawable.noimg));
          }
          // Cleared before refilling so that a recycled holder drops the paths from its earlier
          // binding.
          _lstImagePath.Clear();
          foreach (var _pitem in _lstgallery)
          {
            var Imgfile = new Java.IO.File(_pitem.Filename);
            var ext = System.IO.Path.GetExtension(Imgfile.Path);
            // Uses the same extension test as RltMain_Click, so both agree on which items belong
            // in the pager.
            if (ext.Equals(".png") || ext.Equals(".jpg") || ext.Equals(".jpeg") || ext.Equals(".heic") || ext.Equals(".PNG") || ext.Equals(".JPG") || ext.Equals(".JPEG") || ext.Equals(".HEIC"))
            {
              _lstImagePath.Add(_pitem.CropUrl);
            }
          }

        }
        catch (System.Exception e)
        {
          e.LogException();
        }
      }
    }
  }
}
