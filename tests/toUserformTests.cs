/*
 * Tests the reassign dialog, which each test opens through Session.OpenDialog: that method clicks
 * the menu item and runs an action on the open form. They check that the To list names only
 * colleagues who grant full access, and that reassigning changes only the selected activities and
 * reloads the view. They also check that errors show a message, keep the dialog open and leave
 * unsaved activities as they were.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Act.Shared;
using Act.UI.ActivityViews;
using SPT.Localization;
using Xunit;

namespace ZenviLia.Tests
{
    public class toUserformTests
    {
        [Fact]
        public void OpeningListsOnlyColleaguesGrantingFullAccess()
        {
            using (Session s = new Session())
            {
                s.Start();
                toUserform dialog = null;
                string title = null;
                bool fromShown = true;
                object[] to = null;
                object selected = null;
                // Whatever the test checks is copied into locals inside the action, because the
                // form can only be read while it is open.
                s.OpenDialog(form =>
                {
                    dialog = form;
                    title = form.Text;
                    fromShown = Session.Field<ComboBox>(form, "fromCB").Visible;
                    ComboBox toCB = Session.Field<ComboBox>(form, "toCB");
                    to = toCB.Items.Cast<object>().ToArray();
                    selected = toCB.SelectedItem;
                    // Cancel closes the dialog without saving, so all three organizers stay the
                    // same.
                    Session.Field<Button>(form, "cancelButton").PerformClick();
                });
                Assert.Same(s.App, dialog._actApp);
                Assert.True(dialog.isPart);
                Assert.Equal(Strings.ReassignActivities, title);
                Assert.False(fromShown);
                // Only the full-access grantor is listed; the read-only grantor, the colleague
                // with no grant and the user himself are left out.
                Assert.Equal(new object[] { "mlopez" }, to);
                Assert.Equal("mlopez", selected);
                Assert.Equal(new[] { "jsmith", "jsmith", "jsmith" }, s.Organizers());
            }
        }

        [Fact]
        public void ReassignMovesTheSelectedActivitiesOnly()
        {
            using (Session s = new Session())
            {
                s.Start();
                TaskView view = s.View;
                // Rows 0 and 2 are selected, so row 1 must keep its organizer.
                view.Grid.ClearSelected();
                view.Grid.SetSelected(0, true);
                view.Grid.SetSelected(2, true);
                List<string> messages = s.OpenDialog(form => Session.Field<Button>(form, "reassignButton").PerformClick());
                Assert.Empty(messages);
                Assert.Equal(new[] { "mlopez", "jsmith", "mlopez" }, s.Organizers());
                // The grid holds copies from its last reload, so this passes only if the view is
                // reloaded after saving.
                Assert.Equal(s.Full.ID, ((Act.Framework.Activities.Activity)view.Grid.Items[2]).Organizer.UserId);
            }
        }

        [Fact]
        public void ErrorsAreShownAndChangeNothingUnsaved()
        {
            using (Session s = new Session())
            {
                s.Start();
                TaskView view = s.View;
                view.Grid.ClearSelected();
                // With nothing selected, one message is shown and nothing changes.
                Assert.Equal(new[] { Strings.ThereIsNoActivitySelected },
                    s.OpenDialog(form => Session.Field<Button>(form, "reassignButton").PerformClick()));

                view.Grid.SetSelected(0, true);
                // A row is selected in the task list but another view is current, so the same
                // message is expected.
                s.App.ShowView("ViewContactList", new Panel());
                Assert.Equal(new[] { Strings.ThereIsNoActivitySelected },
                    s.OpenDialog(form => Session.Field<Button>(form, "reassignButton").PerformClick()));
                Assert.Equal(new[] { "jsmith", "jsmith", "jsmith" }, s.Organizers());

                // An organizer whose contact is not found stops the loop after the first activity.
                s.Framework.Activities.Add("Lost", new Act.Framework.CalendarDelegates.CalendarDelegateGrantor(s.Me.ID, System.Guid.NewGuid()));
                s.App.ShowTaskList();
                // The reload adds the new activity to the grid as row 3.
                s.App.RefreshLoadedViews();
                view.Grid.ClearSelected();
                view.Grid.SetSelected(0, true);
                // Row 0 can be reassigned, but row 3 has an organizer whose contact does not
                // exist.
                view.Grid.SetSelected(3, true);
                bool open = false, progressShown = true;
                List<string> messages = s.OpenDialog(form =>
                {
                    Session.Field<Button>(form, "reassignButton").PerformClick();
                    open = form.Visible;
                    progressShown = Session.Field<ProgressBar>(form, "progressBar").Visible;
                    Session.Field<Button>(form, "cancelButton").PerformClick();
                });
                // One message is shown, the dialog stays open with its progress bar hidden, and
                // row 0, saved before the failure, stays reassigned.
                Assert.Single(messages);
                Assert.True(open);
                Assert.False(progressShown);
                Assert.Equal(s.Full.ID, ((Act.Framework.Activities.Activity)view.Grid.Items[0]).Organizer.UserId);
                Assert.Equal(new[] { "mlopez", "jsmith", "jsmith", "jsmith" }, s.Organizers());

                // Lowering the only full grant to read-only leaves no colleague to list, and
                // opening the dialog then yields one message.
                s.Framework.CalendarDelegates.Grant(s.Full.ID, s.Me.ID, CalendarAccessLevel.ReadOnly);
                Assert.Single(s.OpenDialog(form => { }));
            }
        }
    }
}
