/*
 * A plugin that, once the user has logged on, watches for view changes and, when the activities
 * task view is shown, appends one owner-drawn item to that view's grid context menu; clicking the
 * item opens a toUserform dialog. A flag value kept in UserIDcol stops the item from being added
 * twice in one logon session, and a new logon clears it. OnMeasure and OnDraw size and paint the
 * item with the system menu font and an icon. On logoff and on unload, ReassignMenu tries to
 * revoke and remove named command-bar entries under "Open Activity" and ignores any failure.
 */
using System;
using System.Windows.Forms;
using Act.UI;
using Act.UI.ActivityViews;
using Act.UI.Activities.Views.Properties;
using Act.UI.Core;
using Act.Shared.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Act.Framework;
using SPT.Localization;
namespace ZenviLia
{ 
	public class ReassignMain : IPlugin
	{
		/// <summary>
		/// Set in OnLoad; every handler below reads the host through this field.
		/// </summary>
		ActApplication currentApp = null;
		/// <summary>
		/// Used only as a flag: it holds 1 once the grid item has been added. OnLoadHandler
		/// replaces it with a new list at each logon, so a new session can add the item again.
		/// </summary>
		List<int> UserIDcol;

		public void OnLoad(ActApplication actApp)
		{
			currentApp = actApp;
			currentApp.AfterLogon += new EventHandler(OnLoadHandler);
			currentApp.BeforeLogoff += new EventHandler(UnLoadHandler);
		}

        #region overrides
        private void UnLoadHandler(object o, EventArgs e)
        {
			ReassignMenu(Strings.ReassignActivities);
			ReassignMenu(Strings.ReassignActivitiesMenuItem);
        }

		private void OnLoadHandler(object o, EventArgs e)
		{
			try
			{
				UserIDcol = new List<int>();
				// Removing the handler before adding it leaves exactly one subscription, even if
				// logon fires more than once; removing a handler that is not attached does
				// nothing.
				currentApp.CurrentViewChanged -= new EventHandler(AddToGridMenu);
                currentApp.CurrentViewChanged += new EventHandler(AddToGridMenu);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
        #endregion

        private void AddToGridMenu(object o, EventArgs e)
		{
            // Every other view change is ignored.
            if (currentApp.CurrentViewName.Equals("ActivitiesTaskView"))
            {
                try
                {
                    try
                    {
                        // Once the flag is set, later visits to the view skip the menu scan.
                        if (UserIDcol.Contains(1)) return;
                        TaskView taskView = currentApp.CurrentView as TaskView;
                        string newText = Strings.ReassignActivities;
                        // A second guard: the menu already holds an item with this text, so
                        // nothing is added.
                        for (int i = 0; i < taskView.Grid.ContextMenu.MenuItems.Count; i++)
                        {
                            if (taskView.Grid.ContextMenu.MenuItems[i].Text.Equals(newText)) return;
                        }
                        AddMenuItem(taskView.Grid.ContextMenu, newText, new EventHandler(ReassignActivities));
                        UserIDcol.Add(1);	//just for a flag	
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception ex)
                {
                    string exstr = ex.Message;
                    MessageBox.Show(@"Error Loading View: " + exstr);
                }
            }
		}

		private void ReassignActivities(object o, EventArgs e)
		{
			// Passes the host and true, then disposes the form when the modal dialog closes.
			using (toUserform form = new toUserform(currentApp, true))
			{
				form.ShowDialog();
			}
		}

		private void AddMenuItem(ContextMenu contextMenu, string texttoAdd, EventHandler eventhandlerfromCaller)
		{
			try
			{
				// An item whose text matches exactly is never added a second time.
				for(int i = 0; i < contextMenu.MenuItems.Count; i++)
					if(contextMenu.MenuItems[i].Text == texttoAdd) return;
				
				MenuItem menuItem = null;
				for(int i = 0; i < contextMenu.MenuItems.Count; i++)
				{
				if(contextMenu.MenuItems[i].Text == texttoAdd)
				{
					menuItem = contextMenu.MenuItems[i];
					break;
				}
				}
				if (menuItem == null)
				{
					menuItem = new MenuItem();
					  //Owner Draw
					 menuItem.OwnerDraw = true; 
					menuItem.Click += new EventHandler(eventhandlerfromCaller); 
					// we need to bind 3 events  Measure Item to find size, 
					//DrawEvent to colour it, 
					//and Click to handle clicks.
					menuItem.MeasureItem += new MeasureItemEventHandler(this.OnMeasure);
					menuItem.DrawItem += new DrawItemEventHandler(this.OnDraw); 
				} 

				menuItem.Text = texttoAdd; 
				// Inserting at index Count puts the item at the end of the menu.
				contextMenu.MenuItems.Add(contextMenu.MenuItems.Count, menuItem); 
			}
			catch(Exception)
			{
			}
		}

		//owner drawing of the added menu item
		private void OnDraw(object sender, DrawItemEventArgs e)
		{
			//Get the Item 
			MenuItem mi = (MenuItem)sender; 
			// This is the same font OnMeasure uses, so the drawn text fits the measured size.
			System.Drawing.Font font = System.Windows.Forms.SystemInformation.MenuFont; 

			//Font colour depends on the state of the menu item	
			SolidBrush b = new SolidBrush( mi.Enabled ? SystemColors.MenuText : SystemColors.GrayText );

			StringFormat s_ = new StringFormat(); 
			s_.LineAlignment = StringAlignment.Near;

			//Rectangle for the icon
			Rectangle rc = e.Bounds;
			// The icon is 16×16, drawn 2 px in from the item's left edge.
			rc.Width = 16;
			rc.Height = 16;
			rc.X += 2;

			if((e.State & DrawItemState.Selected) == DrawItemState.Selected)
			{
				Pen p = new Pen(Color.Blue);
				// DrawRectangle paints one pixel past its width and height, so trimming 1 keeps
				// the outline inside the bounds.
				Rectangle p_r = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width-1, e.Bounds.Height-1); 
				e.Graphics.FillRectangle( SystemBrushes.MenuBar, e.Bounds );
				//Now draw the box which shows its selected
				e.Graphics.DrawRectangle(p, p_r);
				p.Dispose();
			}
			else
			{	
				Brush back = new SolidBrush(Color.White);
				// Example: with bounds X=0 and Width=150, the white area covers x=23 to 150 (width
				// 127) and leaves the icon strip in MenuBar color.
				int Ialign = 23;
				//The background should only start after the Icon
				Rectangle rc_back = new Rectangle(e.Bounds.X + Ialign, e.Bounds.Y, e.Bounds.Width - Ialign, e.Bounds.Height);
				e.Graphics.FillRectangle( SystemBrushes.MenuBar, e.Bounds );
				e.Graphics.FillRectangle( back, rc_back );
				back.Dispose();
			}

			//Here draw the icon and the text
			using (Icon icon = Resources.reassign)
			using (Bitmap iconBitmap = icon.ToBitmap())
				e.Graphics.DrawImage(iconBitmap, rc);
			// Text starts 29 px in (16 for the icon plus 13) and is centred vertically with
			// integer division. Example: height 22 and a 15 px font give an offset of 3.
			e.Graphics.DrawString(mi.Text, font, b,
				e.Bounds.Left + 16 + 13,
				e.Bounds.Top + ((e.Bounds.Height - font.Height)/2), s_);
			b.Dispose();
			s_.Dispose();
		}

		//need for OnDraw owner drawing of the menu item
		private void OnMeasure(object sender, MeasureItemEventArgs e)
		{
			MenuItem mi = (MenuItem) sender;
			//Get the font used in this Drawing
			
			Font f = SystemInformation.MenuFont;
			StringFormat s = new StringFormat();
			// Text is measured with a 1000 pixel width limit and rounded up; OnDraw starts the text
			// 29 pixels in, so the width leaves room for that too.
			SizeF size = e.Graphics.MeasureString(mi.Text, f, 1000, s);
			e.ItemWidth = (int)Math.Ceiling(size.Width) + 16 + 13;
			// The height is rounded up in the same way as the width.
			e.ItemHeight = (int)Math.Ceiling(size.Height);
		}

		private string ConvertNameToString(string name)
		{
			// Returns the text before the last occurrence of the resource string. Example:
			// "ToolsReassign" with "Reassign" gives "Tools". If the string is missing, LastIndexOf
			// returns -1 and Substring throws; ReassignMenu catches that.
			return name.Substring(0, name.LastIndexOf(Resources.ReassignActivitiesMenuItem));
		}

		private bool MenuExists(string name)
		{
			return currentApp.Explorer.CommandBarCollection["Open Activity"].ControlCollection[name] != null;
		}

		private void ReassignMenu(string name)
		{
			try
			{
				if(!MenuExists(name)) return;
				// The command is revoked first. Its control is then removed from the parent entry
				// whose name comes from ConvertNameToString.
				currentApp.RevokeCommand(name);
				CommandBarControl menu = currentApp.Explorer.CommandBarCollection["Open Activity"].ControlCollection[name];
				currentApp.Explorer.CommandBarCollection["Open Activity"].ControlCollection[ConvertNameToString(name)].RemoveSubItem(menu);
			}
			catch
			{
			}

		}

		/// <summary>
		/// Does the same cleanup as the logoff handler.
		/// </summary>
		public void OnUnLoad()
		{
			ReassignMenu(Strings.ReassignActivities);
			ReassignMenu(Strings.ReassignActivitiesMenuItem);
		}

        public ReassignMain()
		{
            // Creates the list when the object is built; each logon replaces it.
            UserIDcol = new List<int>();
		}
    }



}
