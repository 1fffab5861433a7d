/*
 * Builds an in-memory framework with four users, in which the first user is granted full calendar
 * access by one colleague and read-only access by another, and adds three activities that the
 * first user organizes. It then creates the main window, loads the plug-in, logs the user on and
 * shows the task list. Closing the window logs off before the plug-in is unloaded.
 */
using System;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.CalendarDelegates;
using Act.Framework.Users;
using Act.Shared;
using Act.UI;

namespace ZenviLia.Example
{
    /// <summary>
    /// Does the host's part: loads the plug-in, logs a user on and shows the task list.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            ActFramework framework = new ActFramework();
            User me = framework.AddUser("jsmith", "Jane Smith");
            User full = framework.AddUser("mlopez", "Maria Lopez");
            User readOnly = framework.AddUser("kchen", "Kevin Chen");
            framework.AddUser("rpatel", "Ravi Patel");
            // Grant takes the grantor first and the accessor second, so this colleague grants the
            // first user full access.
            framework.CalendarDelegates.Grant(full.ID, me.ID, CalendarAccessLevel.Full);
            framework.CalendarDelegates.Grant(readOnly.ID, me.ID, CalendarAccessLevel.ReadOnly);
            CalendarDelegateGrantor organizer = framework.CalendarDelegates.GetCalendarDelegateGrantorByAccessorId(me.ID);
            framework.Activities.Add("Call about the renewal", organizer);
            framework.Activities.Add("Send the quote", organizer);
            framework.Activities.Add("Plan the trade show", organizer);

            ActApplication app = new ActApplication(framework);
            IPlugin plugin = new ReassignMain();
            // OnLoad runs before Logon, so handlers the plug-in adds to AfterLogon are present
            // when Logon raises it.
            plugin.OnLoad(app);
            app.Logon(me);
            app.ShowTaskList();
            app.FormClosing += (o, e) =>
            {
                // BeforeLogoff is raised while the plug-in is still loaded.
                app.Logoff();
                plugin.OnUnLoad();
            };
            Application.Run(app);
        }
    }
}
