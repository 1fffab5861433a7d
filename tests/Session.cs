using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.CalendarDelegates;
using Act.Framework.Users;
using Act.Shared;
using Act.UI;
using Act.UI.ActivityViews;
using SPT.Localization;
using Xunit;

// Mono's WinForms wants one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenviLia.Tests
{
    /// <summary>
    /// The host as the example joins it: Me is granted full access by Full, read-only access by
    /// ReadOnly and nothing by NoGrant; three activities are organized by Me; the plug-in is loaded.
    /// </summary>
    class Session : IDisposable
    {
        public readonly ActFramework Framework = new ActFramework();
        public readonly ActApplication App;
        public readonly IPlugin Plugin = new ReassignMain();
        public readonly User Me, Full, ReadOnly, NoGrant;

        public Session()
        {
            Me = Framework.AddUser("jsmith", "jsmith");
            Full = Framework.AddUser("mlopez", "mlopez");
            ReadOnly = Framework.AddUser("kchen", "kchen");
            NoGrant = Framework.AddUser("rpatel", "rpatel");
            Framework.CalendarDelegates.Grant(Full.ID, Me.ID, CalendarAccessLevel.Full);
            Framework.CalendarDelegates.Grant(ReadOnly.ID, Me.ID, CalendarAccessLevel.ReadOnly);
            foreach (string subject in new[] { "Call", "Quote", "Visit" })
                Framework.Activities.Add(subject, Record(Me));
            App = new ActApplication(Framework);
            Plugin.OnLoad(App);
            App.Show();
        }

        public CalendarDelegateGrantor Record(User user)
        {
            return Framework.CalendarDelegates.GetCalendarDelegateGrantorByAccessorId(user.ID);
        }

        public TaskView View;

        public void Start()
        {
            App.Logon(Me);
            App.ShowTaskList();
            View = (TaskView)App.CurrentView;
        }

        public Menu.MenuItemCollection MenuItems
        {
            get { return View.Grid.ContextMenu.MenuItems; }
        }

        /// <summary>
        /// The organizers' user names of the saved activities, in order.
        /// </summary>
        public string[] Organizers()
        {
            return Framework.Activities.GetActivities()
                .Select(a => Framework.Users.Users.Single(u => u.ID == a.Organizer.UserId).UserLogOn).ToArray();
        }

        public static T Field<T>(object form, string name)
        {
            return (T)typeof(toUserform).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Clicks the plug-in's menu item while a WinForms Timer hands the dialog to act once and
        /// closes each message box, keeping its text. A dialog left open after 10 s is closed and
        /// "left open" is kept.
        /// </summary>
        public List<string> OpenDialog(Action<toUserform> act)
        {
            List<string> messages = new List<string>();
            Exception failure = null;
            bool acted = false;
            int ticks = 0;
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (o, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f != App).ToList())
                    {
                        if (form.GetType().DeclaringType == typeof(MessageBox))
                        {
                            messages.Add((string)form.GetType().GetField("msgbox_text",
                                BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                            form.Close();
                        }
                        else if (form is toUserform && !acted)
                        {
                            // Posted, not run in the tick: Mono fires no tick while one runs,
                            // and act may open a message box.
                            acted = true;
                            form.BeginInvoke((Action)(() =>
                            {
                                try { act((toUserform)form); }
                                catch (Exception ex) { failure = ex; form.Close(); }
                            }));
                        }
                        else if (++ticks > 200)
                        {
                            messages.Add("left open");
                            form.Close();
                        }
                    }
                };
                timer.Start();
                MenuItems.Cast<MenuItem>().Single(m => m.Text == Strings.ReassignActivities).PerformClick();
            }
            if (failure != null)
                throw failure;
            return messages;
        }

        public void Dispose()
        {
            App.Dispose();
        }
    }
}
