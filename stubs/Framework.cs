// Stand-in for the host CRM application's data framework: the signed-in user, users, contacts,
// calendar delegates and activities, kept in memory. The host's database can't be had.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Act.Framework.Activities;
using Act.Framework.CalendarDelegates;
using Act.Framework.Contacts;
using Act.Framework.Users;
using Act.Shared;
using Act.Shared.Collections;

namespace Act.Framework
{
    public class ActFramework
    {
        public ActFramework()
        {
            Users = new UserManager();
            Contacts = new ContactManager();
            CalendarDelegates = new CalendarDelegateManager();
            Activities = new ActivityManager();
        }

        public User CurrentUser { get; internal set; }

        public UserManager Users { get; private set; }

        public ContactManager Contacts { get; private set; }

        public CalendarDelegateManager CalendarDelegates { get; private set; }

        public ActivityManager Activities { get; private set; }

        /// <summary>
        /// The host's part of adding a user: his contact, his user record and his calendar record.
        /// </summary>
        public User AddUser(string userLogOn, string fullName)
        {
            Contact contact = new Contact(fullName);
            User user = new User(userLogOn, contact.ID);
            Contacts.Add(contact);
            Users.Add(user);
            CalendarDelegates.Add(new CalendarDelegateGrantor(user.ID, contact.ID));
            return user;
        }
    }
}

namespace Act.Framework.Users
{
    public class User
    {
        public User(string userLogOn, Guid contactId)
        {
            ID = Guid.NewGuid();
            UserLogOn = userLogOn;
            ContactId = contactId;
            IsActive = true;
        }

        public Guid ID { get; private set; }

        public string UserLogOn { get; private set; }

        /// <summary>
        /// The contact record that stands for this user.
        /// </summary>
        public Guid ContactId { get; private set; }

        public bool IsActive { get; set; }
    }

    public class UserManager
    {
        private readonly List<User> users = new List<User>();

        public void Add(User user)
        {
            users.Add(user);
        }

        public User[] Users
        {
            get { return users.ToArray(); }
        }

        public User[] ActiveUsers
        {
            get { return users.Where(u => u.IsActive).ToArray(); }
        }

        public User GetUser(string userLogOn)
        {
            return users.FirstOrDefault(u => u.UserLogOn == userLogOn);
        }

        public User GetUser(Contact contact)
        {
            return users.FirstOrDefault(u => u.ContactId == contact.ID);
        }
    }
}

namespace Act.Framework.Contacts
{
    public class Contact
    {
        public Contact(string fullName)
        {
            ID = Guid.NewGuid();
            FullName = fullName;
        }

        public Guid ID { get; private set; }

        public string FullName { get; private set; }
    }

    public class ContactManager
    {
        private readonly List<Contact> contacts = new List<Contact>();

        public void Add(Contact contact)
        {
            contacts.Add(contact);
        }

        /// <summary>
        /// The contacts whose IDs are given; IDs not found are left out. The stand-in doesn't sort.
        /// </summary>
        public ContactList GetContactsByID(object sortCriteria, Guid[] ids)
        {
            return new ContactList(contacts.Where(c => ids.Contains(c.ID)).ToList());
        }
    }
}

namespace Act.Shared.Collections
{
    public class ContactList : ReadOnlyCollection<Contact>
    {
        public ContactList(IList<Contact> contacts) : base(contacts)
        {
        }
    }
}

namespace Act.Shared
{
    /// <summary>
    /// What a user lets a colleague do in his calendar; a higher value grants more.
    /// </summary>
    public enum CalendarAccessLevel
    {
        ReadOnly = 1,
        Full = 2
    }
}

namespace Act.Framework.CalendarDelegates
{
    /// <summary>
    /// A user's calendar record: the user and the contact that stands for him.
    /// </summary>
    public class CalendarDelegateGrantor
    {
        public CalendarDelegateGrantor(Guid userId, Guid contactId)
        {
            UserId = userId;
            ContactId = contactId;
        }

        public Guid UserId { get; private set; }

        public Guid ContactId { get; private set; }
    }

    public class CalendarDelegateManager
    {
        private readonly List<CalendarDelegateGrantor> grantors = new List<CalendarDelegateGrantor>();

        // (grantor user ID, accessor user ID) -> the level that the grantor grants the accessor
        private readonly Dictionary<Tuple<Guid, Guid>, CalendarAccessLevel> grants =
            new Dictionary<Tuple<Guid, Guid>, CalendarAccessLevel>();

        public void Add(CalendarDelegateGrantor grantor)
        {
            grantors.Add(grantor);
        }

        public void Grant(Guid grantorUserId, Guid accessorUserId, CalendarAccessLevel level)
        {
            grants[Tuple.Create(grantorUserId, accessorUserId)] = level;
        }

        /// <summary>
        /// The calendar record of that user, or null.
        /// </summary>
        public CalendarDelegateGrantor GetCalendarDelegateGrantorByAccessorId(Guid accessorId)
        {
            return grantors.FirstOrDefault(g => g.UserId == accessorId);
        }

        /// <summary>
        /// Keyed by user ID, the records of the colleagues who grant the accessor's user the level
        /// asked for or a higher one (the stand-in answers so whatever orHigher says).
        /// </summary>
        public Dictionary<Guid, CalendarDelegateGrantor> GetCalendarDelegateGrantorsByGrantor(
            CalendarAccessLevel level, bool orHigher, CalendarDelegateGrantor accessor)
        {
            return grants
                .Where(g => g.Key.Item2 == accessor.UserId && g.Key.Item1 != accessor.UserId && g.Value >= level)
                .ToDictionary(g => g.Key.Item1, g => GetCalendarDelegateGrantorByAccessorId(g.Key.Item1));
        }
    }
}

namespace Act.Framework.Activities
{
    public class Activity
    {
        private readonly ActivityManager manager;

        internal Activity(ActivityManager manager, Guid id, string subject, CalendarDelegateGrantor organizer)
        {
            this.manager = manager;
            ID = id;
            Subject = subject;
            Organizer = organizer;
        }

        public Guid ID { get; private set; }

        public string Subject { get; private set; }

        public CalendarDelegateGrantor Organizer { get; set; }

        /// <summary>
        /// Saves the activity as it stands now.
        /// </summary>
        public void Update()
        {
            manager.Save(this);
        }
    }

    public class ActivityManager
    {
        private readonly List<Activity> saved = new List<Activity>();

        public void Add(string subject, CalendarDelegateGrantor organizer)
        {
            saved.Add(new Activity(this, Guid.NewGuid(), subject, organizer));
        }

        /// <summary>
        /// Fresh copies of the saved activities: a change shows here once it is saved.
        /// </summary>
        public List<Activity> GetActivities()
        {
            return saved.Select(Copy).ToList();
        }

        internal void Save(Activity activity)
        {
            saved[saved.FindIndex(a => a.ID == activity.ID)] = Copy(activity);
        }

        private Activity Copy(Activity activity)
        {
            return new Activity(this, activity.ID, activity.Subject, activity.Organizer);
        }
    }
}
