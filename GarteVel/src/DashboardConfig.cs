/*
 * Supplies fixed dashboard settings: a two-grid column layout and an ordered set of eight
 * dashboard entries, each linking a display name and API name to a module name and a sequence
 * number.
 */
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using System.Collections.Generic;

namespace GarteVel
{
    public class DashboardConfig
    {
        /// <summary>
        /// The value is fixed, so every caller gets the two-grid layout.
        /// </summary>
        public static GridColumn NumberOfColumn { get { return GridColumn.TwoGrid; } }
        public static List<DashboardModel> DashboardModels
        {
            get
            {
                // Each read builds a new list of new entries, so a caller that edits or reorders
                // its copy does not change what later reads return; entries are listed in Seq
                // order 1 to 8.
                return new List<DashboardModel>() {
                    new DashboardModel() { APIName = "Contacts" , Name = "Contacts", ModuleName = "res.partner", Seq = 1 },
                    new DashboardModel() { APIName = "CRM" , Name = "CRM", ModuleName = "crm.lead", Seq = 2 },
                    new DashboardModel() { APIName = "Sales" , Name = "Sales", ModuleName = "sale.order", Seq = 3 },
                    new DashboardModel() { APIName = "Invoicing" , Name = "Invoicing", ModuleName = "account.invoice", Seq = 4 },
                    new DashboardModel() { APIName = "Project" , Name = "Project", ModuleName = "project.project", Seq = 5 },
                    new DashboardModel() { APIName = "Timesheets" , Name = "Timesheets", ModuleName = "account.analytic.line", Seq = 6 },
                    new DashboardModel() { APIName = "Leaves" , Name = "Leaves", ModuleName = "hr.holidays", Seq = 7 },
                    new DashboardModel() { APIName = "Employees" , Name = "Employees", ModuleName = "hr.employee", Seq = 8 }
                };
            }
        }
    }
}
