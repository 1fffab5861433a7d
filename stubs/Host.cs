// Stand-in for the host CRM application's user interface SDK: its main window, the plug-in
// contract, its command bars and the task-list view with its grid. The host itself can't be had;
// this is only what lets the plug-in run.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Activities;
using Act.Shared.Windows.Forms;

namespace Act.UI
{
    /// <summary>
    /// The contract of a class that the host loads as a plug-in.
    /// </summary>
    public interface IPlugin
    {
        void OnLoad(ActApplication actApp);

        void OnUnLoad();
    }

    public static class CorePageTypes
    {
        public const string ActivitiesView = "ViewTaskList";
    }

    /// <summary>
    /// The host's main window. The host logs a user on and off and shows a view in the window.
    /// </summary>
    public class ActApplication : Form
    {
        private ActivityViews.TaskView taskView;

        public ActApplication(ActFramework actFramework)
        {
            ActFramework = actFramework;
            Explorer = new Core.Explorer();
            Explorer.CommandBarCollection.Add("mnuEdit", new Core.CommandBar());
            Text = "CRM";
            ClientSize = new System.Drawing.Size(480, 320);
        }

        public event EventHandler AfterLogon;

        public event EventHandler BeforeLogoff;

        public event EventHandler CurrentViewChanged;

        public ActFramework ActFramework { get; private set; }

        public Core.Explorer Explorer { get; private set; }

        public string CurrentViewName { get; private set; }

        public Control CurrentView { get; private set; }

        public void Logon(Act.Framework.Users.User user)
        {
            ActFramework.CurrentUser = user;
            if (AfterLogon != null)
                AfterLogon(this, EventArgs.Empty);
        }

        public void Logoff()
        {
            if (BeforeLogoff != null)
                BeforeLogoff(this, EventArgs.Empty);
            ActFramework.CurrentUser = null;
        }

        /// <summary>
        /// Shows the task list; the view is loaded once and kept for later visits.
        /// </summary>
        public void ShowTaskList()
        {
            if (taskView == null)
                taskView = new ActivityViews.TaskView(ActFramework);
            ShowView(CorePageTypes.ActivitiesView, taskView);
        }

        public void ShowView(string viewName, Control view)
        {
            Controls.Remove(CurrentView);
            view.Dock = DockStyle.Fill;
            Controls.Add(view);
            CurrentView = view;
            CurrentViewName = viewName;
            if (CurrentViewChanged != null)
                CurrentViewChanged(this, EventArgs.Empty);
        }

        public void RevokeCommand(string commandName)
        {
            // The stand-in has no command table: its menus hold no commands of plug-ins.
        }

        public void RefreshLoadedViews()
        {
            if (taskView != null)
                taskView.Reload();
        }
    }
}

namespace Act.UI.Core
{
    public class Explorer
    {
        public Explorer()
        {
            CommandBarCollection = new Dictionary<string, CommandBar>();
        }

        public Dictionary<string, CommandBar> CommandBarCollection { get; private set; }
    }

    public class CommandBar
    {
        public CommandBar()
        {
            ControlCollection = new CommandBarControlCollection();
        }

        public CommandBarControlCollection ControlCollection { get; private set; }
    }

    public class CommandBarControlCollection : Collection<CommandBarControl>
    {
        /// <summary>
        /// The control of that name, or null where the bar has none.
        /// </summary>
        public CommandBarControl this[string name]
        {
            get { return this.FirstOrDefault(control => control.Name == name); }
        }
    }

    public class CommandBarControl
    {
        public CommandBarControl(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public void RemoveSubItem(CommandBarControl item)
        {
            // The stand-in's controls hold no sub-items.
        }
    }
}

namespace Act.UI.Activities.Views
{
    /// <summary>
    /// The host's own context menu of the activity grids.
    /// </summary>
    public class ActivitiesContextMenu : ContextMenu
    {
        public ActivitiesContextMenu()
        {
            MenuItems.Add("Open Activity");
            MenuItems.Add("Clear Activity");
            MenuItems.Add("Delete Activity");
        }
    }
}

namespace Act.UI.ActivityViews
{
    /// <summary>
    /// The task list: one grid row an activity, with its subject and its organizer.
    /// </summary>
    public class TaskView : UserControl
    {
        private readonly ActFramework actFramework;

        public TaskView(ActFramework actFramework)
        {
            this.actFramework = actFramework;
            Grid = new ActFlexGrid();
            Grid.Dock = DockStyle.Fill;
            Grid.ContextMenu = new Activities.Views.ActivitiesContextMenu();
            Grid.Format += (o, e) => e.Value = Describe((Activity)e.ListItem);
            Controls.Add(Grid);
            Reload();
        }

        public ActFlexGrid Grid { get; private set; }

        /// <summary>
        /// Shows the activities as they were last saved.
        /// </summary>
        public void Reload()
        {
            Grid.DataSource = actFramework.Activities.GetActivities();
        }

        private string Describe(Activity activity)
        {
            var contacts = actFramework.Contacts.GetContactsByID(null, new[] { activity.Organizer.ContactId });
            return activity.Subject + "    organizer: " + (contacts.Count > 0 ? contacts[0].FullName : "?");
        }
    }
}

namespace Act.Shared.Windows.Forms
{
    public class ActFlexGrid : C1.Win.C1FlexGrid.C1FlexGrid
    {
    }
}
