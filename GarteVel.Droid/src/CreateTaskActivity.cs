/*
 * Runs the Android screen for creating a task or editing an existing one, and sends the result
 * through CreateTaskViewModel. OnCreate sets up the form and decides the mode. If the view model's
 * Item is non-null, the screen is in edit mode and is filled from that task and its server
 * attachments; otherwise it takes the project from intent extras and assigns the task to the
 * signed-in user. Project, assignee and tag pickers, the camera, the gallery and the video chooser
 * are all started with StartActivityForResult. OnActivityResult sorts their results by request
 * code and updates the shared selection fields and the gallery list. That list holds a header
 * first, then server attachments, then files added here, and BindImageAttachment pushes it to the
 * adapter. Runtime permission requests use ids 0, 1 and 2, which OnRequestPermissionsResult maps
 * back to camera, gallery and video.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GarteVel.Helpers;
using Android.Database;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Com.Google.Android.Flexbox;
using MaterialChipView;
using Newtonsoft.Json;
using Square.Picasso;
using GarteVel.Droid.Activity;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Models.Response;
using GarteVel.ViewModels;
using System.IO;
using Java.IO;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Webkit;
using Path = System.IO.Path;


namespace GarteVel.Droid
{
    /// <summary>
    /// Locked to portrait. The activity implements the date-set listener itself, so every
    /// DatePickerDialog it builds reports back through OnDateSet.
    /// </summary>
    [Android.App.Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CreateTaskActivity : BaseActivity, DatePickerDialog.IOnDateSetListener
    {
        Button btnCreateTask;
        EditText edtTaskName, edtDescription;
        TextView txtProjectName, txtAssignedTo, txtDeadline, txtTaskName;
        RelativeLayout layoutProjectName, layoutAssignedTo, layoutDeadline, layoutTag;
        /// <summary>
        /// Request codes for the project and assignee pickers. OnActivityResult branches on the
        /// request code alone, so these must stay distinct from 1 (gallery), 2 (camera), 5 (tags)
        /// and 100 (video).
        /// </summary>
        int projectRequestCode = 1002, salesPersonRequestCode = 1006;
        RecyclerView selectImageRecycler;
        CreateTaskImageAdapter createTaskImageAdapter;
        FlexboxLayout tagFlexLayout;
        View flexEmptyView;
        /// <summary>
        /// Holds the "ProjectId" extra in create mode only. It seeds _ProjectId and
        /// SelectedProjectName there.
        /// </summary>
        int _projectId;
        /// <summary>
        /// Current project id, passed to the project picker as "projectId" so it can show the
        /// present choice. It is updated by AddProject.
        /// </summary>
        int _ProjectId;
        /// <summary>
        /// Current assignee id, passed to the assignee picker as "assignTo". It is updated by
        /// AddAssign.
        /// </summary>
        int _assignTo;
        /// <summary>
        /// Selections read by BtnCreateTask_Click. Only their Id values go into the request.
        /// </summary>
        ProjectModel SelectedProjectName = new ProjectModel();
        UserSearchModel SelectedAssignedTo = new UserSearchModel();
        List<ProjectModel> lstProjectName;
        List<UserSearchModel> lstAssignedTo;
        /// <summary>
        /// Backing list of the image adapter. Index 0 is always the header entry, so adapter
        /// positions given to DeleteGalleryList index straight into this list.
        /// </summary>
        List<GalleryImageModel> lstGalleryImg;
        List<TaskTagModel> lstSelectedTags;
        /// <summary>
        /// Requested with id 0 from the camera option. Only the first entry's grant result is
        /// checked later, so Camera must stay first.
        /// </summary>
        readonly string[] PermissionsCamera = { Android.Manifest.Permission.Camera, Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage };
        /// <summary>
        /// Requested with id 1 for the gallery and id 2 for video. ReadExternalStorage is first
        /// because its result alone decides.
        /// </summary>
        readonly string[] PermissionsStorage = { Android.Manifest.Permission.ReadExternalStorage , Android.Manifest.Permission.WriteExternalStorage};
        DatePickerDialog _datePickerDialog;
        /// <summary>
        /// Deadline sent on submit. It starts at today and is replaced by the picker or by the
        /// stored task deadline.
        /// </summary>
        DateTime DeadLineDate;

        const int RequestCameraId = 0;
        const int RequestGalleryId = 1;
        const int RequestVideoId = 2;
        const int TagListCode = 5;
        string _filename = string.Empty;
        public CreateTaskViewModel _createTaskViewModel;
        /// <summary>
        /// Ids of gallery entries removed on this screen. They are handed to the view model as
        /// deleteattachement, and they change how many leading entries the submit step skips.
        /// </summary>
        List<int> _lstDeleted = new List<int>();
        /// <summary>
        /// File the camera app is told to write into. It is kept as a field because the camera
        /// result carries no data, so OnActivityResult finds the picture again through it.
        /// </summary>
        Java.IO.File photo;

        /// <summary>
        /// The task being edited, taken from the view model. Non-null means edit mode, and several
        /// methods branch on it.
        /// </summary>
        private TaskModel Item
        {
            get { return _createTaskViewModel.Item; }
        }
       
        /// <summary>
        /// async void lifecycle method. Any exception, including one from the awaited loads, is
        /// caught here, the loading indicator is dismissed and the error is logged, leaving the
        /// form partly filled.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.newactivity_create_task);

                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolBar);
                var txtTitleToolbar = FindViewById<TextView>(Resource.Id.title_toolbar);
                SetUpActionBar(toolbar, txtTitleToolbar, Resources.GetString(Resource.String.createTask));
                txtTitleToolbar.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                edtTaskName = FindViewById<EditText>(Resource.Id.edt_task_name);
                edtDescription = FindViewById<EditText>(Resource.Id.edt_description);
                txtProjectName = FindViewById<TextView>(Resource.Id.txt_project_name);
                txtAssignedTo = FindViewById<TextView>(Resource.Id.txt_assigned_to);
                txtDeadline = FindViewById<TextView>(Resource.Id.txt_dead_line);
                txtTaskName = FindViewById<TextView>(Resource.Id.txt_task_name);

                TextView lblProject = FindViewById<TextView>(Resource.Id.lblproject);
                TextView lblAssignee = FindViewById<TextView>(Resource.Id.lblassignee);
                TextView lblDeadline = FindViewById<TextView>(Resource.Id.lbldeadline);
                TextView lblTaskname = FindViewById<TextView>(Resource.Id.title);
                TextView lblTag = FindViewById<TextView>(Resource.Id.lbltag);
                TextView lblDesc = FindViewById<TextView>(Resource.Id.lbldesctip);

                layoutProjectName = FindViewById<RelativeLayout>(Resource.Id.layout_project_name);
                layoutAssignedTo = FindViewById<RelativeLayout>(Resource.Id.layout_assigned_to);
                layoutDeadline = FindViewById<RelativeLayout>(Resource.Id.layout_dead_line);
                layoutTag = FindViewById<RelativeLayout>(Resource.Id.layout_tags);
                tagFlexLayout = FindViewById<FlexboxLayout>(Resource.Id.tag_flex);
                flexEmptyView = FindViewById<View>(Resource.Id.flexEmpty);
                ImageView bckImage = FindViewById<ImageView>(Resource.Id.img_back);
                // Tints the back arrow with the app's top bar colour.
                bckImage.SetColorFilter(Utils.TopNavBackgroundColor);

                btnCreateTask = FindViewById<Button>(Resource.Id.btn_create_task);
                // The button background is assumed to be a StateListDrawable. If it is not, the
                // cast yields null and the next call throws into the catch, skipping the rest of
                // the setup.
                var back = btnCreateTask.Background as StateListDrawable;
                back.SetColorFilter(Utils.TopNavBackgroundColor,PorterDuff.Mode.SrcAtop);
                btnCreateTask.Background = back;

                btnCreateTask.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                edtTaskName.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtDescription.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                lblProject.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtProjectName.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                lblAssignee.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtAssignedTo.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtTaskName.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtDeadline.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                lblDeadline.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                lblDesc.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                lblTaskname.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                lblTag.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);


                // Create mode starts with today as the deadline. Edit mode overwrites it below
                // when the task has one.
                txtDeadline.Text = DateTime.Now.ToString(Utils.DateFormat);
                DeadLineDate = DateTime.Now;
                tagFlexLayout.FlexWrap = Com.Google.Android.Flexbox.FlexWrap.Wrap;
                tagFlexLayout.AlignItems = AlignItems.FlexStart;
                tagFlexLayout.AlignContent = AlignContent.SpaceAround;
                tagFlexLayout.SetShowDivider(FlexboxLayout.ShowDividerMiddle);

                selectImageRecycler = FindViewById<RecyclerView>(Resource.Id.selectImageRecycler);
                selectImageRecycler.SetLayoutManager(new Android.Support.V7.Widget.LinearLayoutManager(this, Android.Support.V7.Widget.LinearLayoutManager.Horizontal, false));
                // Projects already cached by DataManager.
                lstProjectName = DataManager<ProjectModel>.Instance.GetAll();
                lstAssignedTo = new List<UserSearchModel>();
                lstSelectedTags = new List<TaskTagModel>();
                // The header entry must be first. Server attachments and new files are appended
                // after it, and the submit step skips by position.
                lstGalleryImg = new List<GalleryImageModel> { new GalleryImageModel { Image = "Header", IsHeader = true } };

                var today = System.DateTime.Now;
                // DatePickerDialog months are zero-based, so March (Month 3) is passed as 2.
                _datePickerDialog = new DatePickerDialog(this, Resource.Style.DialogTheme, this, today.Year, today.Month - 1, today.Day);
                // Minimum is one second before now, so today stays selectable while earlier days
                // are blocked.
                _datePickerDialog.DatePicker.MinDate = Java.Lang.JavaSystem.CurrentTimeMillis() - 1000;

                // The adapter is created once here on lstGalleryImg. Later calls only push the
                // same list again.
                BindImageAttachment();
               
                var json = Intent.GetStringExtra("task");
                var id = Intent.GetIntExtra("taskId", 0);
                _createTaskViewModel = new CreateTaskViewModel();
                // RefId is set before Item is read, so the edit-mode checks below run against that
                // task id.
                _createTaskViewModel.RefId = id;
                if (_createTaskViewModel.Item != null)
                {
                    await _createTaskViewModel.LoadAttachments();
                }
                // Server attachments keep their Id, so a later delete can report it. Their data
                // and URL are copied from the view model.
                if (_createTaskViewModel.TaskAttachmentItems!=null && _createTaskViewModel.TaskAttachmentItems.Count > 0)
                {
                    foreach (var item in _createTaskViewModel.TaskAttachmentItems) {
                        lstGalleryImg.Add(new GalleryImageModel()
                        {
                            Id = item.Id,
                            Image= Path.GetFileName(item.FileName),
                            IsVideo=item.IsVideo,
                            bytesarray=item.Data,
                            ImageUrl = item.FileUrl,
                        });
                    }
                    BindImageAttachment();
                }
                if (Item != null)
                {
                    // If the view model has no projects, they are loaded first. The FirstOrDefault
                    // lookups below need the task's ProjectId to be in ProjectItem, and throw if
                    // it is missing.
                    if (_createTaskViewModel.ProjectItem.Count == 0)
                    {
                        LoadingIndicator.Instance.Show("Loading...");
                        await new ProjectViewModel().LoadAPIAsync();
                        LoadingIndicator.Instance.Dismiss();
                    }
                    txtTitleToolbar.Text = Resources.GetString(Resource.String.editTask);
                    SelectedAssignedTo.Id = Item.AssignUserId;
                    // Only the project Id is set here, while create mode also sets the name.
                    // Submit uses only the Id.
                    SelectedProjectName.Id = _createTaskViewModel.ProjectItem.FirstOrDefault(x => x.Id == Item.ProjectId).Id;
                    btnCreateTask.Text = Resources.GetString(Resource.String.editTask);
                    edtTaskName.Text = Item.Name;
                    txtProjectName.Text = _createTaskViewModel.ProjectItem.FirstOrDefault(x => x.Id == Item.ProjectId).Name;
                    _ProjectId = Item.ProjectId;
                    txtAssignedTo.Text = Item.AssignUserName;
                    _assignTo = Item.AssignUserId;
                    // The description is set through the helper, which renders it as HTML with
                    // links.
                    if (!string.IsNullOrEmpty(Item.Description))
                    {
                        Utils.HtmlTextWithLink(this, edtDescription, Item.Description);
                    }
                    // The ?. makes a null Tags list count as zero, so no chips are built.
                    if (Item.Tags?.Count > 0)
                    {
                        SetTagView();
                    }
                    if (!string.IsNullOrEmpty(Item.DateDeadline))
                    {
                        // Convert.ToDateTime parses the stored string with the current culture. A
                        // format it cannot read throws into the catch.
                        DeadLineDate = Convert.ToDateTime(Item.DateDeadline);
                        txtDeadline.Text = DeadLineDate.ToString(Utils.DateFormat);
                    }
                }
                else
                {
                    _projectId = Intent.GetIntExtra("ProjectId", 0);
                    txtProjectName.Text = Intent.GetStringExtra("ProjectName");
                    // Create mode assigns the task to the signed-in user by default. The displayed
                    // name, _assignTo and SelectedAssignedTo are all set from Settings.
                    txtAssignedTo.Text = Settings.User.Name;
                    SelectedProjectName.Id = _projectId;
                    SelectedProjectName.Name = Intent.GetStringExtra("ProjectName");
                    _ProjectId = _projectId;
                    _assignTo = Settings.User.UId;
                    UserSearchModel Model = new UserSearchModel { Id = Settings.UserId, Name = Settings.User.Name };
                    SelectedAssignedTo = Model;
                }
                // Loads the default task settings. Their AssignStageId is used for the stage
                // lookup and, in create mode, as the submitted stage.
                await _createTaskViewModel.DefaultGetApiAsync();
                if (!txtProjectName.Text.IsEmpty())
                {
                   // Passes 0 as the stage when no default task came back. The project Id comes
                   // from SelectedProjectName, so the lookup only runs when a project name is
                   // shown.
                   await _createTaskViewModel.ProjectOnchangeApiAsync(_createTaskViewModel.DefaultTask != null ? _createTaskViewModel.DefaultTask.AssignStageId : 0, SelectedProjectName.Id);

                    if (_createTaskViewModel.GetStageModel != null)
                    {
                        // Copies the stage found for the project into the default task. This
                        // assumes DefaultTask is non-null whenever a stage model is returned.
                        _createTaskViewModel.DefaultTask.StageId = _createTaskViewModel.GetStageModel.StageId;
                    }
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Handlers are attached on every resume and removed in OnPause. This keeps exactly one
        /// subscription each; without the removal, each return from a picker would add another and
        /// a single tap would submit several times.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                layoutProjectName.Click += LayoutProjectName_Click;
                layoutAssignedTo.Click += LayoutAssignedTo_Click;
                layoutDeadline.Click += LayoutDeadline_Click;
                layoutTag.Click += LayoutTag_Click;
                btnCreateTask.Click += BtnCreateTask_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
       
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                layoutProjectName.Click -= LayoutProjectName_Click;
                layoutAssignedTo.Click -= LayoutAssignedTo_Click;
                layoutDeadline.Click -= LayoutDeadline_Click;
                layoutTag.Click -= LayoutTag_Click;
                btnCreateTask.Click -= BtnCreateTask_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Creates the adapter on the first call and updates it afterwards. Both paths pass the
        /// same lstGalleryImg instance.
        /// </summary>
        private void BindImageAttachment()
        {
            try
            {
                if (createTaskImageAdapter == null)
                {
                    createTaskImageAdapter = new CreateTaskImageAdapter(this, lstGalleryImg);
                    selectImageRecycler.SetAdapter(createTaskImageAdapter);
                }
                else
                {
                    createTaskImageAdapter.UpdateItem(lstGalleryImg);
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        
        /// <summary>
        /// Runs the default back handling, then closes the screen with the exit animation. The
        /// toolbar Home button and a successful submit both come through here.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                Finish();
                Utils.ExitAnim(this);
            }
            catch(Exception ex)
            {
                ex.LogException();
            }
        }
       
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                    {
                        OnBackPressed();
                        return true;
                    }
                }
                return base.OnOptionsItemSelected(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }
        
        /// <summary>
        /// Does nothing while offline. Otherwise it opens ProductTaxActivity in project mode; the
        /// choice comes back with projectRequestCode as JSON under "projectModel".
        /// </summary>
        private void LayoutProjectName_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                Intent intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ReorderToFront);
                intent.PutExtra("isProject", true);
                intent.PutExtra("projectId", _ProjectId);
                StartActivityForResult(intent, projectRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Applies a picked project, then repeats the stage lookup from OnCreate for it. async
        /// void, so failures are only logged. A null obj throws at its first line and leaves the
        /// earlier selection in place.
        /// </summary>
        private async void AddProject(ProjectModel obj)
        {
            try
            {
                _ProjectId = obj.Id;
                txtProjectName.Text = obj.Name;
                SelectedProjectName = obj;
                await _createTaskViewModel.DefaultGetApiAsync();
                if (!txtProjectName.Text.IsEmpty())
                {
                    await _createTaskViewModel.ProjectOnchangeApiAsync(_createTaskViewModel.DefaultTask != null ? _createTaskViewModel.DefaultTask.AssignStageId : 0, SelectedProjectName.Id);

                    if (_createTaskViewModel.GetStageModel != null)
                    {
                        _createTaskViewModel.DefaultTask.StageId = _createTaskViewModel.GetStageModel.StageId;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the same picker activity in assignee mode. The choice comes back with
        /// salesPersonRequestCode as JSON under "Model".
        /// </summary>
        private void LayoutAssignedTo_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                Intent intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ReorderToFront);
                intent.PutExtra("isAssignTo", true);
                intent.PutExtra("assignTo", _assignTo);
                StartActivityForResult(intent, salesPersonRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces the assignee shown and the one that will be submitted. A null obj throws and is
        /// logged.
        /// </summary>
        private void AddAssign(UserSearchModel obj)
        {
            try
            {
                _assignTo = obj.Id;
                txtAssignedTo.Text = obj.Name;
                SelectedAssignedTo = obj;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        
        /// <summary>
        /// Rebuilds the dialog from the shown text so it opens on the chosen date. DateTime.Parse
        /// must read back text written with Utils.DateFormat in the current culture; if it fails,
        /// the exception is logged and no dialog appears.
        /// </summary>
        private void LayoutDeadline_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtDeadline.Text))
                {
                    var data = txtDeadline.Text;
                    DateTime oDate = DateTime.Parse(data);
                    var today = oDate;
                    _datePickerDialog = new DatePickerDialog(this, Resource.Style.DialogTheme, this, today.Year, today.Month - 1, today.Day);
                }
                _datePickerDialog.Show();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }
        
        /// <summary>
        /// The month arrives zero-based, so month 11 with day 5 becomes 5 December. The same date
        /// drives both the label and DeadLineDate.
        /// </summary>
        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            try
            {
                DateTime newdate = new DateTime(year, month + 1, dayOfMonth);
                txtDeadline.Text = newdate.ToString(Utils.DateFormat);
                DeadLineDate = newdate;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        
        /// <summary>
        /// Sends the current tags as JSON under "selectedTags" so the list opens with them marked.
        /// The new list comes back with TagListCode under "tagList".
        /// </summary>
        private void LayoutTag_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(TagListActivity));
                intent.AddFlags(ActivityFlags.ReorderToFront);
                intent.PutExtra("selectedTags", JsonConvert.SerializeObject(lstSelectedTags));
                StartActivityForResult(intent, TagListCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        
        /// <summary>
        /// Replaces lstSelectedTags with the task's tags and redraws one chip per tag. The code
        /// matches the tag branch of OnActivityResult.
        /// </summary>
        void SetTagView()
        {
            try
            {
                if (Item.Tags != null)
                {
                    lstSelectedTags.Clear();
                    lstSelectedTags.AddRange(Item.Tags);
                    tagFlexLayout.RemoveAllViews();
                    // The empty placeholder shows only when there are no tags.
                    flexEmptyView.Visibility = lstSelectedTags.Any() ? ViewStates.Gone : ViewStates.Visible;
                    foreach (var tagModel in lstSelectedTags)
                    {
                        var layout = new RelativeLayout(this);
                        var layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        layout.LayoutParameters = layoutParams;
                        // Each chip sits in its own wrapper with 5 dp padding, which spaces the
                        // chips inside the flex layout.
                        layout.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));
                        Chip chip = new Chip(this);
                        var chipLayout = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        chip.LayoutParameters = chipLayout;
                        chip.ChipText = tagModel.Name;
                        chip.TextColor = Android.Graphics.Color.White;
                        // ParseColor throws on a colour string it cannot read, such as one without
                        // a leading '#'. The catch then stops the loop, so later tags get no chip.
                        chip.BackgroundColor = Android.Graphics.Color.ParseColor(tagModel.Color);
                        chip.StrokeSize = 1;
                        chip.StrokeColor = Android.Graphics.Color.ParseColor(tagModel.Color);
                        // The view tag holds the tag's Id.
                        chip.Tag = tagModel.Id;

                        layout.AddView(chip);
                        tagFlexLayout.AddView(layout);
                    }
                    txtTaskName.Focusable = true;
                }
                else
                {
                    flexEmptyView.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        
        /// <summary>
        /// Shows a bottom sheet with camera, gallery, video and cancel options. Each option
        /// dismisses the sheet after starting its flow.
        /// </summary>
        public void SelectImageFrameClick()
        {
            try
            {
                var view = LayoutInflater.Inflate(Resource.Layout.bottom_image_selection, null);
                BottomSheetDialog mBottomSheetDialog = new BottomSheetDialog(this, Resource.Style.AppBottomSheetDialogTheme);
                mBottomSheetDialog.SetContentView(view);
                mBottomSheetDialog.Show();

                // The inflated view's parent is the sheet container, and the behaviour is taken
                // from it so the sheet opens collapsed.
                var parent = (View)view.Parent;
                var bottomSheetBehavior = BottomSheetBehavior.From(parent);
                bottomSheetBehavior.State = BottomSheetBehavior.StateCollapsed;

                TextView txtCamera = view.FindViewById<TextView>(Resource.Id.txt_camera);
                TextView txtGallery = view.FindViewById<TextView>(Resource.Id.txt_gallery);
                TextView txtCancel = view.FindViewById<TextView>(Resource.Id.txt_cancel);
                TextView txtVideo = view.FindViewById<TextView>(Resource.Id.txt_video);
                View lineVideo = view.FindViewById<View>(Resource.Id.lineVideo);

                txtCamera.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtGallery.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtCancel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtVideo.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtVideo.Visibility = ViewStates.Visible;
                lineVideo.Visibility = ViewStates.Visible;

                txtCancel.Click += ((object sender1, EventArgs e1) =>
                {
                    mBottomSheetDialog.Dismiss();
                });
                txtVideo.Click += ((object sender4, EventArgs e4) =>
                 {
                     // Below API 23 there are no runtime permissions, so the chooser opens at
                     // once. Otherwise PermissionDialog checks storage access first.
                     if ((int)Android.OS.Build.VERSION.SdkInt < 23)
                     {
                         OpenVideo(this, 100);
                     }
                     else
                     {
                         PermissionDialog(false);
                     }
                     mBottomSheetDialog.Dismiss();
                 });
                txtGallery.Click += ((object sender2, EventArgs e2) =>
                {
                    if ((int)Android.OS.Build.VERSION.SdkInt < 23)
                    {
                        OpenGallery(this, RequestGalleryId);
                    }
                    else
                    {
                        PermissionDialog(true);
                    }
                    mBottomSheetDialog.Dismiss();
                });
                txtCamera.Click += ((object sender3, EventArgs e3) =>
                {
                    // On API 23 and above only the camera permission is checked. A refusal, and
                    // any later result, is handled under request id 0.
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                    {
                        try
                        {
                            const int requestId = 0;
                            if (CheckSelfPermission(Android.Manifest.Permission.Camera) == Permission.Granted)
                            {
                                //if CAMERA permission is granted, open camera
                                OpenCamera();
                            }
                            else
                            {
                                //else request CAMERA permission
                                RequestPermissions(PermissionsCamera, requestId);
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.LogException();
                        }
                    }
                    else
                    {
                        OpenCamera();
                    }
                    mBottomSheetDialog.Dismiss();
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        
        private void OpenCamera()
        {
            try
            {
                // The photo folder sits at the root of external storage and is created on first
                // use.
                string path = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/GarteVel/";
                Java.IO.File file = new Java.IO.File(path);
                if (!file.Exists())
                {
                    file.Mkdirs();
                }
                Intent cameraIntent = new Intent(Android.Provider.MediaStore.ActionImageCapture);
                // Each capture gets its own file name, so an earlier capture is not replaced.
                _filename = path + "GarteVel_" + DateTime.Now.Ticks + ".jpg";

                // The camera writes into this file through ExtraOutput. Request code 2 routes the
                // result to the camera branch of OnActivityResult.
                photo = new Java.IO.File(_filename);
                if (photo != null)
                {
                    cameraIntent.PutExtra(Android.Provider.MediaStore.ExtraOutput, Android.Net.Uri.FromFile(photo));
                    StartActivityForResult(cameraIntent, 2);
                    Utils.EnterAnim(this);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        
        /// <summary>
        /// Maps permission request ids back to actions: 0 is camera, 1 is gallery and 2 is video.
        /// Only grantResults[0], the first permission asked for, decides. An empty result array
        /// throws, and the error is logged.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            try
            {
                switch (requestCode)
                {
                    case 0:
                        {
                            if (grantResults[0] == Android.Content.PM.Permission.Granted)
                            {

                                //open camera when permission is granted
                                OpenCamera();
                            }
                            else
                            {
                                Utils.ToastMessage(this, Resources.GetString(Resource.String.permission_denied));
                            }
                            break;
                        }
                    case 1:
                        {
                            if (grantResults[0] == Android.Content.PM.Permission.Granted)
                            {
                                OpenGallery(this, RequestGalleryId);
                            }
                            else
                            {
                                Utils.ToastMessage(this, Resources.GetString(Resource.String.permission_denied_post));
                            }
                            break;
                        }
                    case 2:
                        {
                            if (grantResults[0] == Android.Content.PM.Permission.Granted)
                            {
                                OpenVideo(this, 100);
                            }
                            else
                            {
                                Utils.ToastMessage(this, Resources.GetString(Resource.String.permission_denied_post));
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Routes every picker result by request code. A result other than Ok is ignored. Most
        /// branches append to lstGalleryImg and rebind the adapter.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                if (requestCode == RequestGalleryId && resultCode == Result.Ok)
                {
                    if (data.ClipData != null)
                    {
                        for (int i = 0; i < data.ClipData.ItemCount; i++)
                        {

                            var bytearray = Utils.GetByteFromImagePath(Utils.GetPathToImage(this, data.ClipData.GetItemAt(i).Uri.ToString().Replace("file://", "")));
                            lstGalleryImg.Add(new GalleryImageModel
                            {
                                Image = Utils.GetPathToImage(this, data.ClipData.GetItemAt(i).Uri.ToString().Replace("file://", "")),
                                bytesarray = Convert.ToBase64String(Utils.ResizeImage(bytearray, 400, 400))
                            });
                        }
                    }
                    else
                    {
                        Android.Net.Uri uri = data.Data;

                        var bytearray = Utils.GetByteFromImagePath(Utils.GetPathToImage(this, uri.ToString().Replace("file://", "")));
                        string imgbase64 = Convert.ToBase64String(Utils.ResizeImage(bytearray, 400, 400));

                        lstGalleryImg.Add(new GalleryImageModel
                        {
                            Image = Utils.GetPathToImage(this, uri.ToString().Replace("file://", "")),
                            bytesarray = Convert.ToBase64String(Utils.ResizeImage(bytearray, 400, 400))
                        });
                    }
                     BindImageAttachment();
                }
                else if (requestCode == 2 && resultCode == Result.Ok)
                {

                    // The camera returns no data intent, so the image is found again through the
                    // stored file. Its bytes are shrunk and kept as Base64, like gallery images.
                    Android.Net.Uri uri = Android.Net.Uri.FromFile(photo);
                    _filename = Path.GetFileName(uri.Path);

                    string mediaPath = uri.Path;
                   
                    var bytearray = Utils.GetByteFromImagePath(Utils.GetPathToImage(this, uri.ToString().Replace("file://", "")));
                    lstGalleryImg.Add(new GalleryImageModel
                    {
                        Image = Utils.GetPathToImage(this, uri.ToString().Replace("file://", "")),
                        bytesarray = Convert.ToBase64String(Utils.ResizeImage(bytearray, 400, 400))
                    });
                    BindImageAttachment();

                }
                else if (requestCode == 100 && resultCode == Result.Ok)
                {
                    // The video file is not encoded here. Its thumbnail path goes into Image and
                    // its file path into ImageUrl, and the submit step reads the file from disk.
                    Android.Net.Uri uri = data.Data;
                    var mediaPath = Utils.GetPathToImage(this, uri.ToString());
                    string strMimeType = Utils.GetMimeType(this, uri);

                    string[] filePath = { mediaPath };
                    var stream = new FileStream(filePath[0], FileMode.Open, FileAccess.Read);
                    var bytearray = new byte[stream.Length];
                    stream.Read(bytearray, 0, Convert.ToInt32(stream.Length));
                    stream.Close();
                    lstGalleryImg.Add(new GalleryImageModel
                    {
                        Image = Utils.getThumnailPath(mediaPath.Replace("file://", "")),
                        ImageUrl=mediaPath.Replace("file://", ""),
                        IsVideo=true
                    });
                    BindImageAttachment();
                }
                else if (requestCode == TagListCode && resultCode == Result.Ok)
                {
                    // A null list leaves the current tags and chips in place and only shows the
                    // empty placeholder.
                    var tags = JsonExtension.Deserialize<List<TaskTagModel>>(data.GetStringExtra("tagList"));

                    if (tags != null)
                    {
                        lstSelectedTags.Clear();
                        lstSelectedTags.AddRange(tags);
                        tagFlexLayout.RemoveAllViews();
                        flexEmptyView.Visibility = lstSelectedTags.Any() ? ViewStates.Gone : ViewStates.Visible;
                        foreach (var tagModel in lstSelectedTags)
                        {
                            var layout = new RelativeLayout(this);
                            var layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            layout.LayoutParameters = layoutParams;
                            layout.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));
                            Chip chip = new Chip(this);
                            var chipLayout = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            chip.LayoutParameters = chipLayout;
                            chip.ChipText = tagModel.Name;
                            chip.TextColor = Android.Graphics.Color.White;
                            chip.BackgroundColor = Android.Graphics.Color.ParseColor(tagModel.Color);
                            chip.StrokeSize = 1;
                            chip.StrokeColor = Android.Graphics.Color.ParseColor(tagModel.Color);
                            chip.Tag = tagModel.Id;

                            layout.AddView(chip);
                            tagFlexLayout.AddView(layout);
                        }
                        txtTaskName.Focusable = true;
                    }
                    else
                    {
                        flexEmptyView.Visibility = ViewStates.Visible;
                    }
                }
                else if (requestCode == projectRequestCode && resultCode == Result.Ok)
                {
                    // A null data intent passes null on, and AddProject then throws and logs.
                    var obj = data != null ? JsonExtension.Deserialize<ProjectModel>(data.GetStringExtra("projectModel")) : null;
                    AddProject(obj);
                }
                else if (requestCode == salesPersonRequestCode && resultCode == Result.Ok)
                {
                    var obj = data != null ? JsonExtension.Deserialize<UserSearchModel>(data.GetStringExtra("Model")) : null;
                    AddAssign(obj);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        
        /// <summary>
        /// Only read-storage access is checked. If it is missing, storage permissions are requested
        /// with id 1 for the gallery or 2 for video, which OnRequestPermissionsResult maps back.
        /// </summary>
        private void PermissionDialog(bool IsGallery)
        {
            try
            {
                const int requestId = 1;
                if (CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted)
                {
                    if (IsGallery)
                        OpenGallery(this, RequestGalleryId);
                    else
                        OpenVideo(this, 100);
                }
                else
                {
                    if (IsGallery)
                        RequestPermissions(PermissionsStorage, requestId);
                    else
                        RequestPermissions(PermissionsStorage, 2);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        
        /// <summary>
        /// Opens a chooser over ACTION_GET_CONTENT for images with multiple selection allowed. A
        /// multi-select result reaches OnActivityResult through ClipData.
        /// </summary>
        private void OpenGallery(Android.App.Activity activity, int GalleryrequestCode)
        {
            try
            {
                Intent pickIntent2 = new Intent("welriria.ACTION_MULTIPLE_PICK");

                Intent pickIntent = new Intent();
                pickIntent.SetType("image/*");
                pickIntent.PutExtra(Intent.ExtraAllowMultiple, true);
                pickIntent.SetAction(Intent.ActionGetContent);
                StartActivityForResult(Intent.CreateChooser(pickIntent, "Select Image"), GalleryrequestCode);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens a chooser for one video, and its result comes back under the request code passed
        /// in. The video option always passes 100.
        /// </summary>
        private void OpenVideo(Android.App.Activity activity, int GalleryrequestCode)
        {
            try
            {
                Intent pickIntent1 = new Intent("welriria.ACTION_PICK");

                Intent pickIntent = new Intent();
                pickIntent.SetType("video/*");
                pickIntent.SetAction(Intent.ActionGetContent);
                StartActivityForResult(Intent.CreateChooser(pickIntent, "Select Video"), GalleryrequestCode);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Records the entry's Id before removing it. Entries added on this screen never set Id, so
        /// they record the type's default. A position out of range throws and is logged. The
        /// adapter is only refreshed while the list still has entries.
        /// </summary>
        public void DeleteGalleryList(int position)
        {
            try
            {
                _lstDeleted.Add(lstGalleryImg[position].Id);
                lstGalleryImg.RemoveAt(position);
                if (lstGalleryImg.Count > 0)
                {
                    createTaskImageAdapter.UpdateItem(lstGalleryImg);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        
        /// <summary>
        /// Builds the request from the current selections and sends it to the view model. On
        /// success the screen closes through OnBackPressed; on failure the screen stays open, and
        /// exceptions dismiss the loading indicator.
        /// </summary>
        private async void BtnCreateTask_Click(object sender, EventArgs e)
        {
            try
            {
                CreateTaskRequest createTask = new CreateTaskRequest();
                // The deadline is sent in Utils.YearFormat, not in the display format.
                createTask.DateDeadline = DeadLineDate.ToString(Utils.YearFormat);
                createTask.AssignUserId = SelectedAssignedTo.Id;
                createTask.Description = edtDescription.Text;
                createTask.Name = edtTaskName.Text;
                createTask.ProjectId = SelectedProjectName.Id;
                createTask.TagIds = lstSelectedTags.Select(x => x.Id).ToList();
                // Skips the header and the server attachments, so only files added here are
                // uploaded. For example, with 3 server attachments, entries from index 4 on are
                // sent. Server attachments removed on this screen are not counted.
                var imgListt = Item != null ? lstGalleryImg.Skip(1 + _createTaskViewModel.TaskAttachmentItems.Count(a => !_lstDeleted.Contains(a.Id))) : lstGalleryImg.Skip(1);
                // Create mode sends the default task's AssignStageId and edit mode sends the
                // task's own. Both go through Convert.ToInt32.
                createTask.StageId = Item == null ? Convert.ToInt32(_createTaskViewModel.DefaultTask.AssignStageId) : Convert.ToInt32(Item.AssignStageId);
                _createTaskViewModel.MessageAttachments.Clear();
                foreach (var item in imgListt)
                {
                    if (item.IsVideo)
                    {
                        // Videos are read from disk at submit time. Images use the Base64 prepared
                        // when they were picked.
                        var bytearray = Utils.GetByteFromImagePath(item.ImageUrl);
                        // The view model's list is cleared before each submit, so tapping again
                        // after a failed submit adds each file once.
                        _createTaskViewModel.MessageAttachments.Add(new MessageAttachmentModel
                        {
                            FileName = Path.GetFileName(item.ImageUrl),
                            ImageData = Convert.ToBase64String(bytearray)
                        });
                    }
                    else
                    {
                        _createTaskViewModel.MessageAttachments.Add(new MessageAttachmentModel
                        {
                            FileName = Path.GetFileName(item.Image),
                            ImageData = item.bytesarray
                        });
                    }
                }
                // Deleted ids are handed over only when there are any.
                if (_lstDeleted.Count > 0) {
                    _createTaskViewModel.deleteattachement = _lstDeleted;
                }
                // The second argument is true in edit mode, so the view model updates the task
                // instead of creating one.
                var Value = await _createTaskViewModel.CreateOrUpdateTaskAsync(createTask, Item != null);
                if (Value == true)
                {
                    OnBackPressed();
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }
    }
}
