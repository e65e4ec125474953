/*
 * Holds two small Android helpers: a ListView scroll listener that hides the floating action
 * menu's button while the list moves toward later rows and shows it when moving back, and a
 * clickable text span that runs a callback and styles its text. The listener judges direction by
 * the index of the first visible row and, within that row, by its top offset, keeping both between
 * calls.
 */
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using System;

namespace GarteVel.Droid
{
    public class ScrollFabList : Java.Lang.Object, AbsListView.IOnScrollListener
    {
        Clans.Fab.FloatingActionMenu FabAdd;
        ListView list;
        int lastScrollY;
        int previousVisibleItem;

        public ScrollFabList(Clans.Fab.FloatingActionMenu FabAdd, ListView list)
        {
            this.FabAdd = FabAdd;
            this.list = list;
        }

        bool IsSameRow(int firstVisibleItem)
        {
            return firstVisibleItem == previousVisibleItem;
        }

        /// <summary>
        /// Top pixel offset of the first visible child; it falls as the list scrolls toward later
        /// rows, and is 0 when the list has no children.
        /// </summary>
        int TopItemScrollY
        {
            get
            {
                if (list == null || list.GetChildAt(0) == null)
                    return 0;
                View topChild = list.GetChildAt(0);
                return topChild.Top;
            }
        }


        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {

            // Within the same first row, a top moving from -10 to -40 gives -10 > -40, meaning a
            // scroll toward later rows, and hides the button; an equal or larger top shows it.
            if (IsSameRow(firstVisibleItem))
            {
                int newScrollY = TopItemScrollY;
                if (lastScrollY > newScrollY)
                {
                    FabAdd.HideMenuButton(true);
                }
                else
                {
                    FabAdd.ShowMenuButton(true);
                }
                lastScrollY = newScrollY;
            }
            else
            {
                if (firstVisibleItem > previousVisibleItem)
                {
                    FabAdd.HideMenuButton(true);
                }
                else
                {
                    FabAdd.ShowMenuButton(true);
                }
                // On a row change the offset is reset to the new row's top, so the next same-row
                // comparison starts from it and not from the previous row's offset.
                lastScrollY = TopItemScrollY;
                previousVisibleItem = firstVisibleItem;
            }
        }

        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {

        }
    }

    public class MyClickableSpan : ClickableSpan
    {
        public Action<View> Click;
        bool IsUnderline = true;

        public MyClickableSpan(bool IsUnderline)
        {
            this.IsUnderline = IsUnderline;
        }

        public override void OnClick(View widget)
        {
            try
            {
                if (Click != null)
                    Click(widget);
            }
            catch (Exception ex) { ex.LogException(); }
        }

        public override void UpdateDrawState(TextPaint ds)
        {
            try
            {
                base.UpdateDrawState(ds);
                // Without underline, the base style stays except for the underline; with it, the
                // text is recolored with the FonstColor resource passed through
                // Utils.GetColorFromHex.
                if (!IsUnderline)
                    ds.UnderlineText = false;
                else
                    ds.Color = Utils.GetColorFromHex(ContextCompat.GetColor(global::Android.App.Application.Context, Resource.Color.FonstColor));
            }
            catch (Exception ex) { ex.LogException(); }
        }
    }
}
