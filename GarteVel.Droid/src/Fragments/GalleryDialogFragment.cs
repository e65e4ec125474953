/*
 * Shows a bottom-anchored strip of gallery items. The list starts with a header entry at index 0,
 * followed by items from the "Gallery" argument. OpenGallery, OpenCamera and OpenAttachments start
 * pickers with request codes 1, 2 and 3. OnActivityResult adds whatever comes back to the same
 * list and dismisses the dialog. When the view is destroyed, the header is dropped and the list
 * goes back through GalleryUpdatedData together with the "IsGallery" selection type. The arrow
 * click handlers are attached in OnResume and detached in OnPause, so each resume adds exactly one
 * handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;

namespace GarteVel.Droid.Fragments
{
    public class GalleryDialogFragment : DialogFragment
    {
        private RecyclerView recyclerViewGallery;
        /// <summary>
        /// Holds the header entry first and picked items after it; the adapter and
        /// DeleteGalleryList share this instance.
        /// </summary>
        private List<GalleryImageModel> lstGalleryImg;
        private GalleryDialogAdapter galleryDialogAdapter;
        /// <summary>
        /// Target file for the camera; OpenCamera sets it before launching and OnActivityResult
        /// reads it back for request code 2.
        /// </summary>
        Java.IO.File photo;
        string _filename = string.Empty;
        /// <summary>
        /// Read from "IsGallery" and -1 when that key is absent; passed to the adapter and returned
        /// through GalleryUpdatedData.
        /// </summary>
        private int isSelectionType;
        public Action<int, List<GalleryImageModel>> GalleryUpdatedData;
        /// <summary>
        /// The bundle is expected to carry a serialized "Gallery" string and an "IsGallery" int,
        /// both read in OnCreateView.
        /// </summary>
        public static GalleryDialogFragment NewInstace(Bundle bundle)
        {
            var galleryDialogFrag = new GalleryDialogFragment { Arguments = bundle };
            return galleryDialogFrag;
        }


        private ImageView imgLeftArrow, imgRightArrow;


        public override void OnStart()
        {
            base.OnStart();

            var back = new ColorDrawable(Color.Transparent);
            // A transparent background inset 20 pixels on every side leaves a margin around the
            // dialog.
            var inset = new InsetDrawable(back, 20);
            Dialog.Window.SetBackgroundDrawable(inset);

            // With bottom gravity, Y is measured up from the bottom edge, so the 140dp-high,
            // full-width strip sits 65dp above the screen bottom.
            Dialog.Window.SetGravity(GravityFlags.Bottom);
            WindowManagerLayoutParams windowParams = Dialog.Window.Attributes;
            windowParams.Width = ViewGroup.LayoutParams.MatchParent;
            windowParams.Height = Utils.DpToPixels(140);
            windowParams.Y = Utils.DpToPixels(65);
            Dialog.Window.Attributes = windowParams;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_gallery_layout, container, false);

            try
            {
                //set up UI elements
                recyclerViewGallery = (RecyclerView)view.FindViewById(Resource.Id.recyclerViewGallery);
                imgLeftArrow = (ImageView)view.FindViewById(Resource.Id.imgLeftArrow);
                imgRightArrow = (ImageView)view.FindViewById(Resource.Id.imgRightArrow);

                // Horizontal, not reversed, so the header at index 0 is the leftmost item.
                recyclerViewGallery.SetLayoutManager(new LinearLayoutManager(Activity, (int)Orientation.Horizontal, false));



                lstGalleryImg = new List<GalleryImageModel>();
                // The header entry goes first; OnDestroyView removes index 0 again before the list
                // is handed back.
                this.lstGalleryImg = new List<GalleryImageModel>() { new GalleryImageModel() { Image = "Header", IsHeader = true } };
                lstGalleryImg.AddRange(Arguments?.GetString("Gallery").Deserialize<List<GalleryImageModel>>());
                isSelectionType = Arguments.GetInt("IsGallery", -1);
                // Creates the adapter on this first bind; later binds only push the list.
                BindAttachments();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return view;
        }
        public override void OnResume()
        {
            try
            {
                base.OnResume();

                imgLeftArrow.Click += ImgLeftArrow_Click;
                imgRightArrow.Click += ImgRightArrow_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        public override void OnPause()
        {
            try
            {
                base.OnPause();

                imgLeftArrow.Click -= ImgLeftArrow_Click;
                imgRightArrow.Click -= ImgRightArrow_Click;

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        private void ImgRightArrow_Click(object sender, EventArgs e)
        {
            try
            {
                // GetDimension returns pixels as a float, truncated here; this scrolls right by
                // that amount.
                recyclerViewGallery.SmoothScrollBy((int)Resources.GetDimension(Resource.Dimension.RecyclerScrollPosition), 0);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgLeftArrow_Click(object sender, EventArgs e)
        {
            try
            {
                // The same distance negated scrolls left.
                recyclerViewGallery.SmoothScrollBy((int)Resources.GetDimension(Resource.Dimension.RecyclerScrollPosition) * -1, 0);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnDestroyView()
        {
            try
            {
                base.OnDestroyView();

                // Any non-empty list loses its first entry, the header added in OnCreateView; an
                // empty list is passed on unchanged.
                if (lstGalleryImg.Count > 1)
                {
                    lstGalleryImg.RemoveAt(0);
                }
                else if (lstGalleryImg.Count == 1)
                {
                    lstGalleryImg.RemoveAt(0);
                }
                // Reports the selection type (-1 when no "IsGallery" was given) and the list
                // without its header.
                GalleryUpdatedData?.Invoke(isSelectionType, lstGalleryImg);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Builds the adapter once and later only refreshes it, so the RecyclerView keeps a single
        /// adapter instance.
        /// </summary>
        private void BindAttachments()
        {
            try
            {
                if (galleryDialogAdapter == null)
                {
                    galleryDialogAdapter = new GalleryDialogAdapter(Activity, lstGalleryImg, this, isSelectionType);
                    recyclerViewGallery.SetAdapter(galleryDialogAdapter);
                }
                else
                {
                    galleryDialogAdapter.UpdateItem(lstGalleryImg, this, isSelectionType);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Request codes: 1 = gallery picker, 2 = camera capture, 3 = document picker.
        /// </summary>
        int galleryRequestCode = 1;
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);

                // A cancelled pick skips every branch but still reaches Dialog.Dismiss below.
                if (requestCode == galleryRequestCode && resultCode == (int)Android.App.Result.Ok) // for selection Gallery image
                {
                    // With several picks, ClipData holds them all and Data is not used; a single
                    // pick arrives in Data only. Both check for video.
                    if (data.ClipData != null)
                    {
                        // Videos store a thumbnail path as Image and the real path as ImageUrl
                        // with IsVideo set; other items store only Image.
                        for (int i = 0; i < data.ClipData.ItemCount; i++)
                        {
                            var itemUri = data.ClipData.GetItemAt(i).Uri;
                            // A null MIME type becomes an empty string, so the item is treated as
                            // an image.
                            if (Utils.IsIntentTypeVideo(Utils.GetMimeType(Activity, itemUri) ?? string.Empty))
                            {
                                var videoPath = Utils.GetPathToImage(Activity, itemUri.ToString()).Replace("file://", "");
                                lstGalleryImg.Add(new GalleryImageModel() { Image = Utils.getThumnailPath(videoPath), ImageUrl = videoPath, IsVideo = true });
                                continue;
                            }
                            lstGalleryImg.Add(new GalleryImageModel()
                            {
                                Image = Utils.GetPathToImage(Activity, itemUri.ToString().Replace("file://", ""))
                            });
                        }
                    }
                    else
                    {
                        Android.Net.Uri uri = data.Data;
                        string strImagePath = Utils.GetPathToImage(Activity, uri.ToString());
                        string intentType = Utils.GetMimeType(Activity, uri);
                        if (Utils.IsIntentTypeVideo(intentType))
                        {
                            var path = new[] { strImagePath };
                            // If the resolved path cannot be opened, the exception lands in the
                            // catch, so no item is added and the dialog is not dismissed.
                            var fs = new FileStream(path[0], FileMode.Open, FileAccess.Read);
                            var buffer = new byte[fs.Length];
                            int len = Convert.ToInt32(fs.Length);

                            fs.Read(buffer, 0, len);
                            fs.Close();
                            lstGalleryImg.Add(new GalleryImageModel()
                            {
                                Image = Utils.getThumnailPath(strImagePath.Replace("file://", "")),
                                ImageUrl = strImagePath.Replace("file://", ""),
                                IsVideo = true,
                            });
                        }
                        else
                        {
                            lstGalleryImg.Add(new GalleryImageModel()
                            {
                                Image = Utils.GetPathToImage(Activity, uri.ToString().Replace("file://", "")),
                            });
                        }
                    }
                }

                // The camera writes to the file named in ExtraOutput, so the result is read from
                // photo rather than from data.
                if (requestCode == 2 && resultCode == (int)Android.App.Result.Ok) // after capture
                {
                    var uri = Android.Net.Uri.FromFile(photo);
                    // Overwrites the full path set in OpenCamera with only the file name.
                    _filename = System.IO.Path.GetFileName(uri.Path);
                    var filePath = uri.Path;
                    lstGalleryImg.Add(new GalleryImageModel()
                    {
                        Image = Utils.GetPathToImage(Activity, uri.ToString().Replace("file://", "")),
                    });
                }

                // Each picked document, one or many, is added as an Image entry resolved through
                // getPDFPath.
                if (requestCode == 3 && resultCode == (int)Android.App.Result.Ok) // for selection file
                {
                    if (data.ClipData != null)
                    {
                        for (int i = 0; i < data.ClipData.ItemCount; i++)
                        {
                            lstGalleryImg.Add(new GalleryImageModel()
                            {
                                Image = Utils.getPDFPath(Activity, data.ClipData.GetItemAt(i).Uri),
                            });
                        }
                    }
                    else
                    {
                        Android.Net.Uri uri = data.Data;
                        string filePath = Utils.getPDFPath(Activity, uri);
                        lstGalleryImg.Add(new GalleryImageModel()
                        {
                            Image = filePath,
                        });

                        string _filename = System.IO.Path.GetFileName(uri.Path) + System.IO.Path.GetExtension(filePath);
                    }

                }


                // Runs after every request code and result, cancelled ones included; an exception
                // earlier in the method skips it.
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Position counts the header at index 0. An out-of-range index throws and is only logged.
        /// The adapter is refreshed only while items remain.
        /// </summary>
        public void DeleteGalleryList(int position)
        {
            try
            {
                lstGalleryImg.RemoveAt(position);
                if (lstGalleryImg.Count > 0)
                {
                    galleryDialogAdapter.UpdateItem(lstGalleryImg, this, isSelectionType);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void OpenGallery()
        {
            try
            {
                var intent = new Intent(Intent.ActionOpenDocument);
                intent.AddCategory(Intent.CategoryOpenable);
                var mimetypes = new[] { "image/*", "video/*" };
                intent.SetType("*/*");
                intent.PutExtra(Intent.ExtraMimeTypes, mimetypes);
                intent.PutExtra(Intent.ExtraAllowMultiple, true);
                this.StartActivityForResult(Intent.CreateChooser(intent, "Select Image"), galleryRequestCode);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public void OpenCamera()
        {
            try
            {
                // Captures go into a "GarteVel" folder at the external storage root, which is
                // created when missing.
                var outputDirectory = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/GarteVel/";

                Java.IO.File direct = new Java.IO.File(outputDirectory);
                if (!direct.Exists())
                {
                    direct.Mkdirs();
                }

                Intent intent = new Intent(Android.Provider.MediaStore.ActionImageCapture);
                long ticks = DateTime.Now.Ticks;
                // Ticks in the name give each capture its own file, for example
                // "GarteVel638000000000000000.jpg".
                _filename = outputDirectory + "GarteVel" + ticks + ".jpg";
                photo = new Java.IO.File(_filename);
                if (photo != null)
                {
                    // Passing the file URI as ExtraOutput makes the camera app save the full-size
                    // image at that path.
                    intent.PutExtra(Android.Provider.MediaStore.ExtraOutput, Android.Net.Uri.FromFile(photo));

                    StartActivityForResult(intent, 2);
                    Utils.EnterAnim(Activity);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Offers plain text and any application type, with multiple selection allowed. It opens
        /// without a chooser, and results return with code 3.
        /// </summary>
        public void OpenAttachments()
        {
            try
            {

                var intent = new Intent(Intent.ActionOpenDocument);
                intent.AddCategory(Intent.CategoryOpenable);
                var mimetypes = new[] { "text/plain", "application/*" };
                intent.SetType("*/*");
                intent.PutExtra(Intent.ExtraMimeTypes, mimetypes);
                intent.PutExtra(Intent.ExtraAllowMultiple, true);
                this.StartActivityForResult(intent, 3);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
