using System;
using Android.Support.V7.Widget;

namespace GarteVel.Droid
{
    /// <summary>
    /// Hides the floating action menu's button while the list scrolls toward later rows and shows it
    /// when scrolling back; the RecyclerView counterpart of ScrollFabList.
    /// </summary>
    public class ScrollFabMenu : RecyclerView.OnScrollListener
    {
        Clans.Fab.FloatingActionMenu FabMenu;

        public ScrollFabMenu(Clans.Fab.FloatingActionMenu fabMenu)
        {
            FabMenu = fabMenu;
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            try
            {
                base.OnScrolled(recyclerView, dx, dy);
                // A positive dy means the content moves up, toward later rows.
                if (dy > 0)
                {
                    FabMenu.HideMenuButton(true);
                }
                else if (dy < 0)
                {
                    FabMenu.ShowMenuButton(true);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
