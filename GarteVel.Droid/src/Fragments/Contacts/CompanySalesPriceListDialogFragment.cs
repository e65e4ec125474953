/*
 * Presents a searchable dialog of sales price lists and reports the chosen entry through
 * AddSalesPricelistData. OnCreateView builds a fresh CreateContactViewModel and starts Init. Init
 * awaits the price-list load, hides the loader and runs BindData. Each edit to the search text
 * runs BindData again; it filters the view model by that text, with the preset id applied, and
 * then either feeds the adapter or shows the empty panel. Handlers are attached in OnResume and
 * detached in OnPause. The adapter calls AddPriceList with the picked entry, which closes the
 * dialog and then invokes the callback.
 */
using System;
using System.Text;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.Contacts;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments.Contacts
{
  public class CompanySalesPriceListDialogFragment : DialogFragment
  {
    TextView txtProjectDialogCancel;
    LinearLayout lnrPopupEmpty;
    EditText edtSearch;
    RelativeLayout rltLoader;
    ListView lstSalePriceList;
    ImageView imgSearchCancel;
    public CreateContactViewModel _createContactViewModel;
    /// <summary>
    /// Set by the caller after NewInstace and not saved in the fragment's arguments, which is why
    /// OnCreateView checks it for null.
    /// </summary>
    public Action<SalePricelistModel> AddSalesPricelistData;
    CompanySalesPricelistDialogAdapter companysalespricelistdialogadapetr;
    /// <summary>
    /// Kept only in this field and passed to the view model as SelectPriceListId on every filter
    /// pass.
    /// </summary>
    private int _salesPriceListId;
    public static CompanySalesPriceListDialogFragment NewInstace(int salesPriceListId)
    {
      var frag = new CompanySalesPriceListDialogFragment
      {
        _salesPriceListId = salesPriceListId
      };
      return frag;
    }

    public override void OnStart()
    {
      base.OnStart();

      // Full width with height fitted to content. The transparent InsetDrawable replaces the
      // window background and adds a 20-pixel margin around the dialog.
      Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent,
        ViewGroup.LayoutParams.WrapContent);
      var colorDrawable = new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent);
      Android.Graphics.Drawables.InsetDrawable inset = new Android.Graphics.Drawables.InsetDrawable(colorDrawable, 20);
      Dialog.Window.SetBackgroundDrawable(inset);
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      View view = inflater.Inflate(Resource.Layout.dialog_createcontact_companysalespricelist, container, false);
      TextView txtTitle;
      try
      {
        // A recreated dialog has lost its AddSalesPricelistData callback, so it closes itself.
        if (AddSalesPricelistData == null) Dismiss();
        txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
        txtProjectDialogCancel = view.FindViewById<TextView>(Resource.Id.txtProjectDialogCancel);
        var rltMain = view.FindViewById<RelativeLayout>(Resource.Id.rltMain);
        lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
        imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
        edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
        var lnrSubMain = view.FindViewById<RelativeLayout>(Resource.Id.lnrSubMain);
        lstSalePriceList = view.FindViewById<ListView>(Resource.Id.lstSalePriceList);
        rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
        // The loader stays visible until Init's load finishes or fails. The empty panel stays
        // hidden until the first BindData.
        rltLoader.Visibility = ViewStates.Visible;
        lnrPopupEmpty.Visibility = ViewStates.Gone;
        var txtHeaderEmpty = view.FindViewById<TextView>(Resource.Id.txtHeaderEmpty);
        txtHeaderEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);
        txtHeaderEmpty.Text = Resources.GetString(Resource.String.txtheaderempty);
        var progressBar = view.FindViewById<ProgressBar>(Resource.Id.pb1);
        progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
        // A new view model is created each time the view is built, so the price list is loaded
        // again with it.
        _createContactViewModel = new CreateContactViewModel();
        txtTitle.Text = LocalizationResources.Pricelist;
        edtSearch.Hint = Resources.GetString(Resource.String.txtsearch);
        edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), Android.Graphics.TypefaceStyle.Normal);
        // Init is async void and not awaited. OnCreateView returns at once, and Init updates
        // rltLoader and the list after the load completes.
        Init();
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
        // Attached here and removed in OnPause, so each pause and resume cycle keeps exactly one
        // subscription per handler.
        edtSearch.TextChanged += EdtSearch_TextChanged;
        imgSearchCancel.Click += ImgSearchCancel_Click;
        txtProjectDialogCancel.Click += TxtProjectDialogCancel_Click;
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
        edtSearch.TextChanged -= EdtSearch_TextChanged;
        imgSearchCancel.Click -= ImgSearchCancel_Click;
        txtProjectDialogCancel.Click -= TxtProjectDialogCancel_Click;
      }
      catch (Exception e)
      {
        e.LogException();
      }
    }
    void ImgSearchCancel_Click(object sender, EventArgs e)
    {
      try
      {
        // The first tap on a non-empty field clears it. That raises TextChanged, which refilters
        // and shows the icon again. A tap on an empty field hides the keyboard and the icon.
        if (string.IsNullOrEmpty(edtSearch.Text))
        {
          Utils.HideKeyboard(edtSearch);
          imgSearchCancel.Visibility = ViewStates.Gone;

        }
        else
          edtSearch.Text = string.Empty;
      }
      catch (Exception ex)
      {
        ex.LogException();
      }
    }

    void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
    {
      try
      {
        // Any edit, including clearing, shows the cancel icon and refilters immediately on each
        // keystroke.
        imgSearchCancel.Visibility = ViewStates.Visible;
        BindData();
      }
      catch (Exception ex)
      {
        ex.LogException();
      }
    }

    async void Init()
    {
      try
      {
        await _createContactViewModel.LoadPriceListApiAsync();
        rltLoader.Visibility = ViewStates.Gone;
        BindData();
      }
      catch (Exception e)
      {
        // After a failed load the loader is hidden, but BindData does not run, so neither the list
        // nor the empty panel is shown.
        rltLoader.Visibility = ViewStates.Gone;
        e.LogException();
      }
    }

    void TxtProjectDialogCancel_Click(object sender, EventArgs e)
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

    void BindData()
    {
      try
      {
        // The preset id is set again before every filter, so the view model applies it to each
        // search result.
        _createContactViewModel.SelectPriceListId = _salesPriceListId;
        _createContactViewModel.CustomerFilterData(CreateContactPopupType.SalesPrice, edtSearch.Text);

        if (_createContactViewModel.SalePricelistFiltertems.Count > 0)
        {
          lnrPopupEmpty.Visibility = ViewStates.Gone;
          lstSalePriceList.Visibility = ViewStates.Visible;
          // The adapter is created once and then refreshed with each filtered list, so the
          // ListView keeps the same adapter.
          if (companysalespricelistdialogadapetr == null)
          {
            companysalespricelistdialogadapetr = new CompanySalesPricelistDialogAdapter(Activity, _createContactViewModel.SalePricelistFiltertems, this);
            lstSalePriceList.Adapter = companysalespricelistdialogadapetr;
          }
          else
            companysalespricelistdialogadapetr.UpdateItem(_createContactViewModel.SalePricelistFiltertems, this);
        }
        else
        {
          // An empty result, such as a search that matches nothing, replaces the list with the
          // empty panel.
          lnrPopupEmpty.Visibility = ViewStates.Visible;
          lstSalePriceList.Visibility = ViewStates.Gone;
        }
      }
      catch (Exception e)
      {
        e.LogException();
      }
    }
    public void AddPriceList(SalePricelistModel addSalesPriceList)
    {
      try
      {
        // The dialog is dismissed before the callback runs. With a null callback it still closes.
        Dialog.Dismiss();
        AddSalesPricelistData?.Invoke(addSalesPriceList);
      }
      catch (Exception e)
      {
        e.LogException();
      }
    }
  }
}
