using System;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.CalendarDelegates;
using Act.Framework.Contacts;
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
            User me = AddUser(framework, "jsmith", "Jane Smith");
            User full = AddUser(framework, "mlopez", "Maria Lopez");
            User readOnly = AddUser(framework, "kchen", "Kevin Chen");
            AddUser(framework, "rpatel", "Ravi Patel");
            framework.CalendarDelegates.Grant(full.ID, me.ID, CalendarAccessLevel.Full);
            framework.CalendarDelegates.Grant(readOnly.ID, me.ID, CalendarAccessLevel.ReadOnly);
            CalendarDelegateGrantor organizer = framework.CalendarDelegates.GetCalendarDelegateGrantorByAccessorId(me.ID);
            framework.Activities.Add("Call about the renewal", organizer);
            framework.Activities.Add("Send the quote", organizer);
            framework.Activities.Add("Plan the trade show", organizer);

            ActApplication app = new ActApplication(framework);
            IPlugin plugin = new ReassignMain();
            plugin.OnLoad(app);
            app.Logon(me);
            app.ShowTaskList();
            app.FormClosing += (o, e) =>
            {
                app.Logoff();
                plugin.OnUnLoad();
            };
            Application.Run(app);
        }

        static User AddUser(ActFramework framework, string logOn, string fullName)
        {
            Contact contact = new Contact(fullName);
            User user = new User(logOn, contact.ID);
            framework.Contacts.Add(contact);
            framework.Users.Add(user);
            framework.CalendarDelegates.Add(new CalendarDelegateGrantor(user.ID, contact.ID));
            return user;
        }
    }
}
