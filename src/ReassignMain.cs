/*
 * Adds an owner-drawn item to the task list grid's context menu and opens a modal reassign dialog
 * when it is clicked. OnLoad hooks logon and logoff; after logon, every view change runs
 * modifyContextMenu, which adds the item at most once per session while the task list view is
 * current. MeasureTheMenuItem sizes the item and DisplayMenuText paints it with a 16 px icon and
 * the text offset 29 px from the left. At logoff and unload, RemoveMenuItem revokes two named
 * commands under the mnuEdit bar when they are present.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Act.UI;
using Act.UI.Core;
using SPT.Localization;

namespace ZenviLia
{
    public class ReassignMain : IPlugin
    {
        private ActApplication m_objAct;

        /// <summary>
        /// Replaced with an empty list at each logon, so a new session scans the menu again.
        /// </summary>
        private List<int> menuAddedFlags = new List<int>();

		public void OnLoad(ActApplication actApp)
        {
			m_objAct = actApp;

			m_objAct.AfterLogon += new System.EventHandler(this.m_objAct_AfterLogon);
            m_objAct.BeforeLogoff += new System.EventHandler(this.m_objAct_BeforeLogoff);
        }

		private void m_objAct_BeforeLogoff(object o, EventArgs w)
        {
			// Neither name contains a dot, so each call only revokes the command and detaches
			// nothing.
			RemoveMenuItem("mnuReassignTrainings");
			RemoveMenuItem("tbbReassignTrainings");
        }
		
		private void m_objAct_AfterLogon(object o, EventArgs w)
        {
            try
            {
                menuAddedFlags = new List<int>();
				// Removing first keeps a repeated logon from attaching the handler twice; removing
				// a handler that is not attached has no effect.
				m_objAct.CurrentViewChanged -= new System.EventHandler(this.modifyContextMenu);
                m_objAct.CurrentViewChanged += 
					new System.EventHandler(this.modifyContextMenu);
            }
            catch (Exception ex)
            {
                // Errors while hooking are shown to the user instead of propagating to the host
                // application.
                MessageBox.Show(ex.Message);
            }
        }

        private void modifyContextMenu(object o, EventArgs w)
        {
            // Views other than the task list leave their menus unchanged.
            if (m_objAct.CurrentViewName.Equals("ViewTaskList"))
            {
                try
                {
                    try
                    {
                        // The value 1 in menuAddedFlags marks that the reassign item was added
                        // this session, which skips the menu scan on later view changes.
                        if (menuAddedFlags.Contains(1))
                        {
                            return;
                        }

                        Act.UI.ActivityViews.TaskView taskView = m_objAct.CurrentView as Act.UI.ActivityViews.TaskView;
                        string subMenuText = Strings.ReassignActivities;

                        //To test submenuexist
                        for (int itemcount = 0; itemcount < taskView.Grid.ContextMenu.MenuItems.Count; itemcount++)
                        {
                            if (taskView.Grid.ContextMenu.MenuItems[itemcount].Text.Equals(subMenuText))
                                return;
                        }

                        AddMenuFullFeature(taskView.Grid.ContextMenu,
                                    Strings.ReassignActivities,
                            new System.EventHandler(this.modifyMenuClickCurrentView));
                        menuAddedFlags.Add(1);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
            }
        }

        private void modifyMenuClickCurrentView(object o, EventArgs w)
        {
            // The form is disposed once the modal dialog closes.
            using (toUserform form = new toUserform(m_objAct, true))
			{
				form.ShowDialog();
			}
        }

		private void AddMenuFullFeature(ContextMenu oContextMenu, string sText, System.EventHandler clickHandler)
        {
			try
			{
				int intIndex = 0;

				for (intIndex = 0; intIndex <= oContextMenu.MenuItems.Count - 1; intIndex++)
				{
					//We will not create a context menu item if same name item is existing.
					if ((oContextMenu.MenuItems[intIndex].Text) == sText)
						return;
				}
				MenuItem menuItem = new MenuItem();

				// Owner drawing makes the item rely on the MeasureItem and DrawItem handlers
				// attached below for its size and painting.
				menuItem.OwnerDraw = true;

				menuItem.Text = sText;

				menuItem.Click += clickHandler;

				menuItem.MeasureItem += new MeasureItemEventHandler(MeasureTheMenuItem);

				menuItem.DrawItem += new DrawItemEventHandler(DisplayMenuText);

				// The first loop already returns on a match, so this loop runs to the end and
				// intIndex equals Count; with 5 items, Add(5, menuItem) appends the new item last.
				for (intIndex = 0; intIndex <= oContextMenu.MenuItems.Count - 1; intIndex++)
				{
					if ((oContextMenu.MenuItems[intIndex].Text) == sText)
						break;
				}

				oContextMenu.MenuItems.Add(intIndex, menuItem);
			}
			catch (Exception)
			{

			}
        }

		private void DisplayMenuText(object o, DrawItemEventArgs w)
        {
            MenuItem item = (MenuItem)o;

            Font menuFont = System.Windows.Forms.SystemInformation.MenuFont;

            SolidBrush textBrush;
            if (item.Enabled == false)
            {
                textBrush = new SolidBrush(SystemColors.GrayText);
            }
            else
            {
                textBrush = new SolidBrush(SystemColors.MenuText);
            }

            StringFormat strStringFormat = new StringFormat();
            strStringFormat.LineAlignment = StringAlignment.Near;

            // Icon area: 16 by 16 px at the item's top-left, moved 2 px right.
            Rectangle rect = w.Bounds;
            rect.Width = 16;
            rect.Height = 16;
            rect.X += 2;

            // A selected item gets a blue border; width and height minus 1 keep its right and
            // bottom edges inside the bounds.
            if ((w.State & DrawItemState.Selected) != 0)
            {
                Pen highlightPen = new Pen(Color.Blue);
                Rectangle borderRect = new Rectangle(w.Bounds.X, w.Bounds.Y,
                    w.Bounds.Width - 1,
                    w.Bounds.Height - 1);
                w.Graphics.FillRectangle(SystemBrushes.MenuBar, w.Bounds);
                w.Graphics.DrawRectangle(highlightPen, borderRect);
                highlightPen.Dispose();
            }
            else
            {
                Brush backgroundBrush = new SolidBrush(Color.White);

                // The left 23 px keep the menu bar colour behind the icon, and the rest turns
                // white: with bounds 150 px wide, the white part starts at X + 23 and is 127 px
                // wide.
                int iconColumnWidth = 23;

                Rectangle backgroundRect = new Rectangle(w.Bounds.X + iconColumnWidth,
                    w.Bounds.Y, w.Bounds.Width - iconColumnWidth, w.Bounds.Height);
                w.Graphics.FillRectangle(SystemBrushes.MenuBar, w.Bounds);
                w.Graphics.FillRectangle(backgroundBrush, backgroundRect);
                backgroundBrush.Dispose();
            }

            // The icon is fetched and converted on every paint, and both objects are disposed
            // right after drawing.
            using (Icon icon = IconResources.IconCatalog.GetIcon())
            using (Bitmap iconBitmap = icon.ToBitmap())
                w.Graphics.DrawImage(iconBitmap, rect);

            // Text starts at Left + 29 and is centred vertically: with a 20 px item and a 14 px
            // font, it starts at Top + 3.
            w.Graphics.DrawString(item.Text, menuFont, textBrush,
                w.Bounds.Left + 16 + 13, w.Bounds.Top +
                (w.Bounds.Height - menuFont.Height) / 2, strStringFormat);
            textBrush.Dispose();
            strStringFormat.Dispose();
        }

        private void MeasureTheMenuItem(object o, MeasureItemEventArgs w)
        {
            MenuItem item = (MenuItem)o;

			Font menuFont = System.Windows.Forms.SystemInformation.MenuFont;

			StringFormat strStringFormat = new StringFormat();

			// A layout width of 1000 px limits wrapping, so normal menu text stays on one line.
			SizeF size = w.Graphics.MeasureString(item.Text, menuFont, 1000, strStringFormat);

			// Rounded up, so a measured 15.2 px gives a 16 px item height.
			w.ItemHeight = (int)(Math.Ceiling(size.Height));

			// DisplayMenuText starts the text 29 px in, so the width leaves room for that too.
			w.ItemWidth = (int)(Math.Ceiling(size.Width)) + 16 + 13;
		}

		/// <summary>
		/// Returns the text before the last dot, so "a.b.c" gives "a.b". RemoveMenuItem calls it
		/// only for names with a dot; with no dot, LastIndexOf gives -1 and Substring would throw.
		/// </summary>
		private string strStripLeft(string controlName)
		{
			return controlName.Substring(0, controlName.LastIndexOf("."));
		}

	private void RemoveMenuItem(string controlName)
		{
			CommandBarControl menuControl = null;
			if (IsMenuControlPresent(controlName))
			{
				// The command is revoked before its control is detached from its parent under the
				// mnuEdit bar. A name with no dot names no parent, so only its command is revoked.
				m_objAct.RevokeCommand(controlName);

				menuControl = m_objAct.Explorer.CommandBarCollection["mnuEdit"].ControlCollection[controlName];

				if (controlName.Contains("."))
					m_objAct.Explorer.CommandBarCollection["mnuEdit"].ControlCollection[strStripLeft(controlName)].RemoveSubItem(menuControl);
			}
		}

		/// <summary>
		/// Present means the mnuEdit control collection returns a non-null control for this name.
		/// </summary>
		private bool IsMenuControlPresent(string controlName)
		{
			return m_objAct.Explorer.CommandBarCollection["mnuEdit"].ControlCollection[controlName] != null;
		}

		/// <summary>
		/// Repeats the logoff removals; the presence check in RemoveMenuItem skips controls that
		/// are already gone.
		/// </summary>
		public void OnUnLoad()
        {
            //\\when the dll file is removed from the project.. we need to remove the menu items 
			RemoveMenuItem("mnuReassignTrainings");
			RemoveMenuItem("tbbReassignTrainings");
        }
    }
}
