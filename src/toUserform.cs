/*
 * Reassigns the organizer of the activities selected in the host application's activities grid to
 * a user picked from a drop-down. On load, both drop-downs are filled with the logon names of
 * users whose IDs are among the full-access calendar delegate grantors found for the current user.
 * Reassign looks up the chosen "to" user's grantor record, collects the selected grid rows through
 * findSelected and FindGrid, then sets and saves each activity's organizer while advancing a
 * progress bar. After the loop it refreshes the host's loaded views, and it closes the form only
 * if every update succeeded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Collections;
using System.Windows.Forms;
using Act.UI;
using Act.Framework;
using Act.Framework.Users;
using Act.Shared;
using Act.Shared.Collections;
using Act.Shared.Windows.Forms;
using C1.Win.C1FlexGrid;
using Act.Framework.Activities;
using Act.Framework.Contacts;
using Act.UI.Activities.Views;
using Act.UI.Core;
using Act.Framework.CalendarDelegates;
using SPT.Localization;

namespace ZenviLia
{
    public class toUserform : Form
    {
        private User[] _users;
        private User[] _filteredUsers;
        /// <summary>
        /// Set in formLoad, and used by ReassignButton_Click to turn the selected logon names back
        /// into users.
        /// </summary>
        private UserManager _uManager;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label fromLabel;
        private System.Windows.Forms.ComboBox fromCB;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button reassignButton;
        private System.Windows.Forms.ComboBox toCB;
        private System.Windows.Forms.Label toLabel;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label progressLabel;
        public ActApplication _actApp { get; set; }
        public bool isPart { get; set; }
        /// <summary>
        /// The stored isPart value only takes effect in formLoad, where true hides the from
        /// drop-down and its label.
        /// </summary>
        public toUserform(ActApplication _actApp, bool isPart)
        {
            this.isPart = isPart;
            this._actApp = _actApp;
            InitializeComponent();
        }
        /// <summary>
        /// When the form loads, fills the from: and to: drop-down menus with the users found through the calendar delegates of the logged-in user
        /// </summary>
        private void formLoad(Object o, EventArgs w)
        {
            try
            {
                // This is the grantor record whose accessor is the logged-in user, and it is the
                // starting point for the full-access query below.
                CalendarDelegateGrantor actingUser = (CalendarDelegateGrantor)_actApp.ActFramework.CalendarDelegates.
                    GetCalendarDelegateGrantorByAccessorId(_actApp.ActFramework.CurrentUser.ID); //the user logged in
                // Select is deferred, so each Contains call in the loop below walks the returned
                // grantors again to compare their keys.
                IEnumerable<Guid> fullAccessGrantorIds = _actApp.ActFramework.
                    CalendarDelegates.
                    GetCalendarDelegateGrantorsByGrantor(CalendarAccessLevel.Full, true,
                        actingUser).Select(x => x.Key);
                InitializeButtons();
                if (isPart)
                {
                    fromCB.Hide();
                    fromCB.Text = "";
                    fromLabel.Hide();
                }
                _uManager = _actApp.ActFramework.Users;
                _users = (User[])_uManager.Users;
                _filteredUsers = (User[])_uManager.ActiveUsers;
                foreach (User u in _users)
                {
                    // Both drop-downs get the same matching users in the same order, so index 0 in
                    // each refers to the same user.
                    if (fullAccessGrantorIds.Contains(u.ID))
                    {
                        fromCB.Items.Add(u.UserLogOn);
                        toCB.Items.Add(u.UserLogOn);
                    }
                }
                // If no user matched, Items[0] throws, and the catch below shows the message and
                // closes the form.
                fromCB.SelectedItem = fromCB.Items[0];
                toCB.SelectedItem = toCB.Items[0];
            }
            catch (Exception e)
            {
                // Any failure while loading shows the exception text and closes the form, because
                // the drop-downs would not be usable.
                MessageBox.Show(e.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }

        /// <summary>
        /// Initialize text for buttons, labels, and form name
        /// </summary>
        private void InitializeButtons()
        {
            // These localized strings replace the placeholder texts that InitializeComponent set.
            this.Text = Strings.ReassignActivities;
            fromLabel.Text = Strings.From;
            toLabel.Text = Strings.To;
            cancelButton.Text = Strings.Cancel;
            reassignButton.Text = Strings.Reassign;
            progressLabel.Text = Strings.Progress;
        }

        private void fromCB_Selected(Object o, EventArgs w)
        {

        }

        private void toCB_Selected(Object o, EventArgs w)
        {

        }

        private void CancelButton_Click(Object o, EventArgs w)
        {
            Close();
        }
        /// <summary>
        /// When reassign button is pressed, updates delegate grantor on all activties returned by Findselected.
        /// </summary>
        private void ReassignButton_Click(Object o, EventArgs w)
        {
            // The bars are shown before any work, and resetBars in the finally block hides them
            // again on success, on failure and on the early return.
            displayBars();
            int index = 0;
            bool success = false;
            string fromu = fromCB.SelectedItem.ToString();
            string to = toCB.SelectedItem.ToString();
            _uManager.GetUser(fromu);
            // This resolves the selected logon name back to a user, whose ID is then used as the
            // accessor key for the new organizer.
            Guid toUserId = _uManager.GetUser(to).ID;
            try
            {
                CalendarDelegateGrantor newOrganizer = (CalendarDelegateGrantor)_actApp.ActFramework.CalendarDelegates.
                    GetCalendarDelegateGrantorByAccessorId(toUserId);
                List<Activity> activitiesList = findSelected();
                // The list is empty when nothing is selected or when the current view is not the
                // activities view. The early return still runs the finally block, but it skips the
                // view refresh.
                if (activitiesList.Count == 0)
                {
                    MessageBox.Show(Strings.ThereIsNoActivitySelected, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Close();
                    return;
                }
                foreach (Activity act in activitiesList)
                {
                    ContactList organizerContacts = _actApp.ActFramework.Contacts.GetContactsByID(null, new Guid[] { act.Organizer.ContactId });
                    _actApp.ActFramework.Users.GetUser(organizerContacts[0]);
                    // The value is computed from the count of activities already done. With
                    // Maximum 100 and 4 activities it is 0, 25, 50 and 75, so the bar never
                    // reaches Maximum.
                    int i = index * progressBar.Maximum / activitiesList.Count;
                    act.Organizer = newOrganizer;
                    // Each activity is saved as soon as it changes. If an Update throws, the
                    // activities before it stay reassigned, the warning is shown, and the form
                    // stays open because success is still false.
                    act.Update();
                    progressBar.Value = i;
                    index++;
                }
                success = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                resetBars();
            }
            // The views are refreshed after failures as well, so any partial changes show up in
            // the host.
            _actApp.RefreshLoadedViews();
            if (success)
                this.Close();
        }
        /// <summary>
        /// Turns on the visibility of the progress bar and label before operations
        /// </summary>
        private void displayBars()
        {
            this.progressBar.Visible = true;
            this.progressLabel.Visible = true;
        }

        /// <summary>
        /// Turns off the visibility of the progress bar and label after operations
        /// </summary>
        private void resetBars()
        {
            this.progressBar.Visible = false;
            this.progressLabel.Visible = false;
        }

        /// <summary>
        /// Locates the active view grid, returns selected Activities.
        /// </summary>
        public List<Activity> findSelected()
        {
            ActFlexGrid grid = null;
            Activity activity = null;
            List<Activity> activities = new List<Activity>(); //the list of activity objects 
            // On any other view, no message is shown and the list comes back empty.
            if (_actApp.CurrentViewName.Equals(Act.UI.CorePageTypes.ActivitiesView)) //is it on the activities tab?
            {
                grid = FindGrid(_actApp); //find the grid
                if (grid != null)
                {
                    foreach (Row r in grid.Rows.Selected)
                    {
                        // Each selected row's DataSource is cast straight to Activity, which
                        // relies on the activities grid binding Activity objects to its rows.
                        activity = (Activity)r.DataSource;
                        activities.Add(activity);
                    }
                }
                else
                {
                    MessageBox.Show("Activity view was not detected", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return activities;
        }

        /// <summary>
        /// Recursive method to locate the grid.
        /// </summary>
        public ActFlexGrid FindGrid(Control parent)
        {
            // The check compares the full type name as a string, so only an exact ActFlexGrid
            // matches, not a subclass. The search goes depth-first in Controls order and returns
            // the first match.
            if (parent.GetType().ToString().Equals("Act.Shared.Windows.Forms.ActFlexGrid"))
            {
                return (ActFlexGrid)parent;
            }

            foreach (Control x in parent.Controls)
            {
                ActFlexGrid t = FindGrid(x);
                if (t != null)
                    return t;
            }

            return null;
        }

        /// <summary>
        /// Disposing of the form
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows components

        /// <summary>
        /// initialize all controls
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(toUserform));
            this.fromLabel = new System.Windows.Forms.Label();
            this.fromCB = new System.Windows.Forms.ComboBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.reassignButton = new System.Windows.Forms.Button();
            this.toCB = new System.Windows.Forms.ComboBox();
            this.toLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.progressLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.fromLabel.AutoSize = true;
            this.fromLabel.Location = new System.Drawing.Point(17, 15);
            this.fromLabel.Name = "";
            this.fromLabel.Size = new System.Drawing.Size(36, 13);
            this.fromLabel.TabIndex = 0;
            this.fromLabel.Text = "";
            this.fromCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fromCB.FormattingEnabled = true;
            this.fromCB.Location = new System.Drawing.Point(54, 12);
            this.fromCB.Name = "fromCB";
            this.fromCB.Size = new System.Drawing.Size(226, 21);
            this.fromCB.TabIndex = 1;
            this.fromCB.SelectedIndexChanged += new System.EventHandler(this.fromCB_Selected);
            this.cancelButton.Location = new System.Drawing.Point(205, 109);
            this.cancelButton.Name = "";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            this.reassignButton.Location = new System.Drawing.Point(123, 109);
            this.reassignButton.Name = "reassignButton";
            this.reassignButton.Size = new System.Drawing.Size(75, 23);
            this.reassignButton.TabIndex = 3;
            this.reassignButton.Text = "Reassign";
            this.reassignButton.UseVisualStyleBackColor = true;
            this.reassignButton.Click += new System.EventHandler(this.ReassignButton_Click);
            this.toCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toCB.FormattingEnabled = true;
            this.toCB.Location = new System.Drawing.Point(54, 39);
            this.toCB.Name = "";
            this.toCB.Size = new System.Drawing.Size(226, 21);
            this.toCB.TabIndex = 4;
            this.toCB.SelectedIndexChanged += new System.EventHandler(this.toCB_Selected);
            this.toLabel.AutoSize = true;
            this.toLabel.Location = new System.Drawing.Point(25, 42);
            this.toLabel.Name = "";
            this.toLabel.Size = new System.Drawing.Size(23, 13);
            this.toLabel.TabIndex = 5;
            this.toLabel.Text = "";
            this.progressBar.Location = new System.Drawing.Point(54, 91);
            this.progressBar.Name = "";
            this.progressBar.Size = new System.Drawing.Size(225, 12);
            this.progressBar.TabIndex = 6;
            this.progressBar.Visible = false;
            this.progressLabel.AutoSize = true;
            this.progressLabel.Location = new System.Drawing.Point(51, 67);
            this.progressLabel.Name = "progressLabel";
            this.progressLabel.Size = new System.Drawing.Size(54, 13);
            this.progressLabel.TabIndex = 7;
            this.progressLabel.Text = "Progress.";
            this.progressLabel.Visible = false;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(314, 143);
            this.Controls.Add(this.progressLabel);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.toLabel);
            this.Controls.Add(this.toCB);
            this.Controls.Add(this.reassignButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.fromCB);
            this.Controls.Add(this.fromLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(16, 182);
            this.Name = "toUserform";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "";
            this.Load += new System.EventHandler(this.formLoad);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
