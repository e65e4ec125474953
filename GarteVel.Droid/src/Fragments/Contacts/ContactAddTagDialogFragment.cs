/*
 * Shows a small dialog where the user types a tag name and creates the tag through
 * ContatTagViewModel, passing the name back through CloseData on success. OnCreateView sets fonts
 * and colors and prepares the view model. OnResume attaches the text and click handlers, and
 * OnPause removes them. The Add label's color shows whether the field holds text. TxtAdd_Click
 * does nothing for an empty name or when no network is available.
 */
using System;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using GarteVel.LocalizeStrings;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments.Contacts
{
  public class ContactAddTagDialogFragment : DialogFragment
  {
    private TextView txtCancel;
    private TextView txtAdd;
    private TextInputEditText edtName;
    /// <summary>
    /// Invoked with the entered name only after a successful create, and after the dialog has been
    /// dismissed.
    /// </summary>
    public Action<string> CloseData;
    private ContatTagViewModel _contatTagViewModel;
    public static ContactAddTagDialogFragment NewInstace()
    {
      var frag = new ContactAddTagDialogFragment();
      return frag;
    }

    public override void OnStart()
    {
      base.OnStart();

      Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent,
          ViewGroup.LayoutParams.WrapContent);
      var colorDrawable = new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent);
      Android.Graphics.Drawables.InsetDrawable inset = new Android.Graphics.Drawables.InsetDrawable(colorDrawable, 20);
      Dialog.Window.SetBackgroundDrawable(inset);
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      View view = inflater.Inflate(Resource.Layout.dialog_createcontact_tag, container, false);
      try
      {
        var txtHeader = view.FindViewById<TextView>(Resource.Id.txtHeader);
        edtName = view.FindViewById<TextInputEditText>(Resource.Id.edtName);
        txtCancel = view.FindViewById<TextView>(Resource.Id.txtCancel);
        txtAdd = view.FindViewById<TextView>(Resource.Id.txtAdd);
        txtHeader.Text = LocalizationResources.AddTag;
        txtHeader.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);
        edtName.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);
        txtCancel.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);
        txtAdd.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);

        edtName.SetTextColor(Utils.TopNavBackgroundColor);
        txtCancel.SetTextColor(Utils.TopNavBackgroundColor);
        // Add starts in the dimmed color because the name field starts empty. EdtName_TextChanged
        // switches it.
        txtAdd.SetTextColor(Utils.SetBackgroundColorAlpha(80));
        _contatTagViewModel = new ContatTagViewModel();
        _contatTagViewModel.FilterData("");
      }
      catch (Exception e)
      {
        e.LogException();
      }

      return view;
    }

    public override void OnResume()
    {
      try
      {
        base.OnResume();
        // Attached here and removed in OnPause, so each handler stays subscribed once while the
        // dialog is resumed.
        edtName.TextChanged += EdtName_TextChanged;
        txtCancel.Click += TxtCancel_Click;
        txtAdd.Click += TxtAdd_Click;
      }
      catch (Exception e)
      {
        e.LogException();
      }
    }

    public override void OnPause()
    {
      try
      {
        base.OnPause();
        edtName.TextChanged -= EdtName_TextChanged;
        txtCancel.Click -= TxtCancel_Click;
        txtAdd.Click -= TxtAdd_Click;
      }
      catch (Exception e)
      {
        e.LogException();
      }
    }

    void TxtCancel_Click(object sender, EventArgs e)
    {
      try
      {
        Dialog.Dismiss();
      }
      catch (Exception ex)
      {
        ex.LogException();
      }

    }

    private void EdtName_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
    {
      try
      {
        // Appending an empty string turns a null e.Text into an empty string. The color is only a
        // cue, because TxtAdd_Click checks edtName.Text itself.
        txtAdd.SetTextColor(!string.IsNullOrEmpty(e.Text + "") ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80));
      }
      catch (Exception ex)
      {
        ex.LogException();
      }
    }

    async void TxtAdd_Click(object sender, EventArgs e)
    {
      try
      {
        if (!string.IsNullOrEmpty(edtName.Text))
        {
          // When offline, the tap returns without a message and the dialog stays open.
          if (!Utils.IsNetworkAvailable)
          {
            return;
          }
          var res = await _contatTagViewModel.CreateTagAsync(edtName.Text);
          // A false result leaves the dialog open with the typed name, so the user can tap Add
          // again.
          if (res)
          {
            Dialog.Dismiss();
            CloseData?.Invoke(edtName.Text);
          }
        }
      }
      catch (Exception ex)
      {
        // On any exception the shared LoadingIndicator is dismissed before the exception is
        // logged.
        LoadingIndicator.Instance.Dismiss();
        ex.LogException();
      }

    }

  }
}
