/*
 * Checks that logging on subscribes to view changes only once. It also checks that the task list's
 * context menu gains exactly one owner-drawn item at its end, however views and logons alternate,
 * and that this item measures and paints itself. A last test checks that logging off and unloading
 * keep the host's own menu entries. Each test builds a Session and disposes it, and several reach
 * non-public members through reflection.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Act.UI.ActivityViews;
using Act.UI.Core;
using SPT.Localization;
using Xunit;

namespace ZenviLia.Tests
{
    public class ReassignMainTests
    {
        [Fact]
        public void LogonListensForViewChangesOnce()
        {
            using (Session s = new Session())
            {
                s.App.Logon(s.Me);
                s.App.Logon(s.Me);
                // A field-like event keeps its delegate in a private field of the same name, and
                // its invocation list counts the subscribers; two logons must leave one.
                Delegate listeners = (Delegate)typeof(Act.UI.ActApplication)
                    .GetField("CurrentViewChanged", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s.App);
                Assert.Single(listeners.GetInvocationList());
            }
        }

        [Fact]
        public void TaskListGetsOneOwnerDrawnItemAtTheBottom()
        {
            using (Session s = new Session())
            {
                s.App.ShowTaskList();
                // The task view is created once and kept, so this collection captured now shows
                // every item added later.
                Menu.MenuItemCollection items = ((TaskView)s.App.CurrentView).Grid.ContextMenu.MenuItems;
                s.App.Logon(s.Me);
                s.App.ShowView("ViewContactList", new Panel());
                // No item is expected yet, because the task list was shown before logon and
                // another view is current now.
                Assert.Equal(3, items.Count);
                s.App.ShowTaskList();
                s.App.ShowView("ViewContactList", new Panel());
                s.App.ShowTaskList();
                s.App.Logoff();
                s.App.Logon(s.Me);
                s.App.ShowTaskList();
                // Three more showings and a logoff and logon still leave one reassign item, placed
                // last.
                Assert.Equal(new[] { "Open Activity", "Clear Activity", "Delete Activity", Strings.ReassignActivities },
                    items.Cast<MenuItem>().Select(m => m.Text));
                Assert.True(items[3].OwnerDraw);
            }
        }

        [Fact]
        public void ItemIsMeasuredAndDrawnWithItsIcon()
        {
            using (Session s = new Session())
            using (Bitmap bitmap = new Bitmap(300, 40))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                s.Start();
                MenuItem item = s.MenuItems[3];
                // Index 3 is the item's place after the host's three items.
                MeasureItemEventArgs measure = new MeasureItemEventArgs(g, 3);
                Invoke(item, "OnMeasureItem", measure);
                float textWidth = g.MeasureString(item.Text, SystemInformation.MenuFont).Width;
                // The measured width must hold the text plus the 29 px offset at which the text
                // starts.
                Assert.True(measure.ItemWidth >= textWidth + 29, "the text, which starts 29 px in, fits");
                Assert.True(measure.ItemHeight > 0);

                Rectangle bounds = new Rectangle(0, 0, measure.ItemWidth, measure.ItemHeight);
                Invoke(item, "OnDrawItem", new DrawItemEventArgs(g, SystemInformation.MenuFont, bounds, 3, DrawItemState.None));
                // Drawing in the None state must leave pixel (25, 1) white, and drawing as
                // Selected must make pixel (0, 0) blue.
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(25, 1).ToArgb());
                Invoke(item, "OnDrawItem", new DrawItemEventArgs(g, SystemInformation.MenuFont, bounds, 3, DrawItemState.Selected));
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(0, 0).ToArgb());
            }
        }

        [Fact]
        public void LogoffAndUnloadLeaveTheHostWorking()
        {
            using (Session s = new Session())
            {
                s.App.Explorer.CommandBarCollection["mnuEdit"].ControlCollection.Add(new CommandBarControl("mnuEdit.Copy"));
                // A host entry and an entry with another command name; after unloading, the host
                // entry must still be present.
                s.App.Explorer.CommandBarCollection["mnuEdit"].ControlCollection.Add(new CommandBarControl("mnuReassignTrainings"));
                s.Start();
                s.App.Logoff();
                s.Plugin.OnUnLoad();
                Assert.NotNull(s.App.Explorer.CommandBarCollection["mnuEdit"].ControlCollection["mnuEdit.Copy"]);
                s.Start();
                // Four items after starting again: unloading did not remove the item and the new
                // logon did not add a second one.
                Assert.Equal(4, s.MenuItems.Count);
            }
        }

        static void Invoke(MenuItem item, string method, EventArgs args)
        {
            // OnMeasureItem and OnDrawItem are protected, so they are called through reflection to
            // test the drawing without showing a menu.
            typeof(MenuItem).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, new object[] { args });
        }
    }
}
