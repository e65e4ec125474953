/*
 * Shows the list of theme colors for the settings dialog and reports the tapped one to
 * SettingDialogFragment. Each row's swatch is tinted with its color string, and a tick marks the
 * entry equal to the current selection. A tap reads the row position from the swatch's Tag and
 * stores that color as the selection. It then passes the color and its position to
 * SelectedThemeColor and redraws all rows so the tick moves.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments;

namespace GarteVel.Droid.Adapter
{
    public class SettingDialogAdapter : RecyclerView.Adapter
    {
        private Android.App.Activity _context;
        List<string> _lstColors;
        /// <summary>
        /// Compared to each entry with an exact, case-sensitive string match, so "#FF0000" and
        /// "#ff0000" do not count as the same color.
        /// </summary>
        string _selectedColor;
        SettingDialogFragment _settingFrag;

        public SettingDialogAdapter(Android.App.Activity context, List<string> lstColors, string selectedColor, SettingDialogFragment settingFrag)
        {
            _context = context;
            _lstColors = lstColors;
            _selectedColor = selectedColor;
            _settingFrag = settingFrag;
        }

        public override int ItemCount
        {
            get
            {
                return _lstColors.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                var color = _lstColors[position];
                var SettingHolder = holder as SettingsColorViewHolder;
                // The position is stored on the view so the shared click handler can tell which
                // row was tapped.
                SettingHolder.txtColor.Tag = position;
                // ParseColor accepts forms such as #RRGGBB; a string it cannot read throws, the
                // catch logs it, and the row is left partly bound.
                SettingHolder.txtColor.BackgroundTintList = ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(color));

                SettingHolder.imgTik.Visibility = _selectedColor.Equals(color) ? ViewStates.Visible : ViewStates.Gone;

                // Bind runs again whenever a holder is reused, so removing the handler before
                // adding it keeps exactly one handler, and one tap calls SelectedThemeColor once.
                SettingHolder.txtColor.Click -= TxtColor_Click;
                SettingHolder.txtColor.Click += TxtColor_Click;

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void TxtColor_Click(object sender, EventArgs e)
        {
            try
            {
                var position = (int)(sender as TextView).Tag;
                _selectedColor = _lstColors[position];
                _settingFrag.SelectedThemeColor(_lstColors[position], position);
                // Every row is redrawn because the tick must disappear from the old selection as
                // well as appear on the new one.
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces the color list but keeps the selected color string, so the tick shows on
        /// whichever new entries equal it.
        /// </summary>
        public void UpdateItems(List<string> lstColors)
        {
            try
            {
                _lstColors = lstColors;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_setting_color, parent, false);
            return new SettingsColorViewHolder(view, _context);
        }

        public class SettingsColorViewHolder : RecyclerView.ViewHolder
        {
            private Android.App.Activity _context;
            public TextView txtColor { get; set; }
            public ImageView imgTik { get; set; }

            public SettingsColorViewHolder(View v, Android.App.Activity context) : base(v)
            {
                try
                {
                    _context = context;
                    txtColor = v.FindViewById<TextView>(Resource.Id.txtColor);
                    imgTik = v.FindViewById<ImageView>(Resource.Id.imgTik);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }
    }
}
