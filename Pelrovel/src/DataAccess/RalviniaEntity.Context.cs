/*
 * Entity Framework object context for the RalviniaModel container, used to query and save every
 * entity type in the model. Each entity-set property builds its ObjectSet the first time it is
 * read and caches it in a field, so later reads on the same context return the same set. The AddTo
 * methods put a new entity into the Added state under that set's name. Nothing reaches the
 * database until SaveChanges is called. All constructors pass "RalviniaEntity" as the default
 * container name and turn on lazy loading.
 */
namespace Pelrovel.DataAccess
{
    using System.Data.EntityClient;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    public partial class RalviniaEntity : ObjectContext
    {
        #region 构造函数

        /// <summary>
        /// Cached sets, null until their property is first read. They are never reset during the
        /// context's lifetime.
        /// </summary>
        private ObjectSet<Box> _Box;
        private ObjectSet<Contact> _Contact;
        private ObjectSet<ContactGroup> _ContactGroup;
        private ObjectSet<DUser> _DUser;
        private ObjectSet<OpLog> _OpLog;
        private ObjectSet<Tag> _Tag;
        private ObjectSet<Task> _Task;
        private ObjectSet<TAssignmentItem> _TAssignmentItem;
        private ObjectSet<TComment> _TComment;
        private ObjectSet<TContext> _TContext;
        private ObjectSet<TReminder> _TReminder;
        private ObjectSet<TTag> _TTag;
        private ObjectSet<SubTask> _SubTask;
        private ObjectSet<Goal> _Goal;
        private ObjectSet<Guide> _Guide;
        private ObjectSet<DailyReview> _DailyReview;
        private ObjectSet<Notice> _Notice;
        private ObjectSet<Registry> _Registry;

        private ObjectSet<Filter> _Filter;

        /// <summary>
        /// Reads the connection string named RalviniaEntity from the application configuration. The
        /// second argument is the default container name, which lets queries use bare entity-set
        /// names.
        /// </summary>
        public RalviniaEntity() : base("name=RalviniaEntity", "RalviniaEntity")
        {
            // With lazy loading on, related entities load when a navigation property is first
            // read. This only works while this context is alive and not disposed.
            this.ContextOptions.LazyLoadingEnabled = true;
        }

        /// <summary>
        /// Takes a full entity connection string, or a name=... reference, instead of the
        /// configured one.
        /// </summary>
        public RalviniaEntity(string connectionString) : base(connectionString, "RalviniaEntity")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }

        /// <summary>
        /// Uses an existing EntityConnection, for example one opened on a different database file.
        /// </summary>
        public RalviniaEntity(EntityConnection connection) : base(connection, "RalviniaEntity")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }

        /// <summary>
        /// LINQ queries built on this set are translated to SQL and run only when they are
        /// enumerated.
        /// </summary>
        public ObjectSet<Box> Box 
        {
            get 
            {
                // The check-then-create is not locked. As with any ObjectContext, one instance
                // should be used from one thread at a time.
                if (_Box == null) 
                { 
                    // The string must match the entity set's name in the container, otherwise
                    // creating the set throws.
                    _Box = base.CreateObjectSet<Box>("Box"); 
                }
                return _Box;
            }
        }

        public ObjectSet<Contact> Contact
        {
            get
            {
                if (_Contact == null)
                {
                    _Contact = base.CreateObjectSet<Contact>("Contact");
                }
                return _Contact;
            }
        }

        public ObjectSet<ContactGroup> ContactGroup
        {
            get
            {
                if (_ContactGroup == null)
                {
                    _ContactGroup = base.CreateObjectSet<ContactGroup>("ContactGroup");
                }
                return _ContactGroup;
            }
        }

        public ObjectSet<DUser> DUser
        {
            get
            {
                if (_DUser == null)
                {
                    _DUser = base.CreateObjectSet<DUser>("DUser");
                }
                return _DUser;
            }
        }

        public ObjectSet<OpLog> OpLog
        {
            get
            {
                if (_OpLog == null)
                {
                    _OpLog = base.CreateObjectSet<OpLog>("OpLog");
                }
                return _OpLog;
            }
        }

        public ObjectSet<Tag> Tag
        {
            get
            {
                if (_Tag == null)
                {
                    _Tag = base.CreateObjectSet<Tag>("Tag");
                }
                return _Tag;
            }
        }

        /// <summary>
        /// Task here is the model's entity type, not System.Threading.Tasks.Task, which this file
        /// does not import.
        /// </summary>
        public ObjectSet<Task> Task
        {
            get
            {
                if (_Task == null)
                {
                    _Task = base.CreateObjectSet<Task>("Task");
                }
                return _Task;
            }
        }

        public ObjectSet<TAssignmentItem> TAssignmentItem
        {
            get
            {
                if (_TAssignmentItem == null)
                {
                    _TAssignmentItem = base.CreateObjectSet<TAssignmentItem>("TAssignmentItem");
                }
                return _TAssignmentItem;
            }
        }

        public ObjectSet<TComment> TComment
        {
            get
            {
                if (_TComment == null)
                {
                    _TComment = base.CreateObjectSet<TComment>("TComment");
                }
                return _TComment;
            }
        }

        public ObjectSet<TContext> TContext
        {
            get
            {
                if (_TContext == null)
                {
                    _TContext = base.CreateObjectSet<TContext>("TContext");
                }
                return _TContext;
            }
        }

        public ObjectSet<TReminder> TReminder
        {
            get
            {
                if (_TReminder == null)
                {
                    _TReminder = base.CreateObjectSet<TReminder>("TReminder");
                }
                return _TReminder;
            }
        }

        public ObjectSet<TTag> TTag
        {
            get
            {
                if (_TTag == null)
                {
                    _TTag = base.CreateObjectSet<TTag>("TTag");
                }
                return _TTag;
            }
        }

        public ObjectSet<SubTask> SubTask
        {
            get
            {
                if (_SubTask == null)
                {
                    _SubTask = base.CreateObjectSet<SubTask>("SubTask");
                }
                return _SubTask;
            }
        }

        public ObjectSet<Goal> Goal
        {
            get
            {
                if (_Goal == null)
                {
                    _Goal = base.CreateObjectSet<Goal>("Goal");
                }
                return _Goal;
            }
        }

        public ObjectSet<Guide> Guide
{
            get
            {
                if (_Guide == null)
                {
                    _Guide = base.CreateObjectSet<Guide>("Guide");
                }
                return _Guide;
            }
        }

        /// <summary>
        /// Entities returned from this set are tracked, so changes made through their property
        /// setters are seen by SaveChanges.
        /// </summary>
        public ObjectSet<DailyReview> DailyReview
        {
            get
            {
                if (_DailyReview == null)
                {
                    _DailyReview = base.CreateObjectSet<DailyReview>("DailyReview");
                }
                return _DailyReview;
            }
        }

        public ObjectSet<Notice> Notice
        {
            get
            {
                if (_Notice == null)
                {
                    _Notice = base.CreateObjectSet<Notice>("Notice");
                }
                return _Notice;
            }
        }

        public ObjectSet<Registry> Registry
        {
            get
            {
                if (_Registry == null)
                {
                    _Registry = base.CreateObjectSet<Registry>("Registry");
                }
                return _Registry;
            }
        }

        public ObjectSet<Filter> Filter
        {
            get
            {
                if (_Filter == null)
                {
                    _Filter = base.CreateObjectSet<Filter>("Filter");
                }
                return _Filter;
            }
        }
        #endregion

        /// <summary>
        /// Marks the entity Added in this context, and it is inserted on the next SaveChanges.
        /// Adding an entity that another context already tracks throws.
        /// </summary>
        public void AddToBox(Box box)
        {
            // The set name must be the same one the Box property uses, so that added and queried
            // entities belong to one set.
            base.AddObject("Box", box);
        }

        public void AddToContact(Contact contact)
        {
            base.AddObject("Contact", contact);
        }

        public void AddToContactGroup(ContactGroup contactGroup)
        {
            base.AddObject("ContactGroup", contactGroup);
        }

        public void AddToDUser(DUser dUser)
        {
            base.AddObject("DUser", dUser);
        }

        public void AddToOpLog(OpLog opLog)
        {
            base.AddObject("OpLog", opLog);
        }

        public void AddToTag(Tag tag)
        {
            base.AddObject("Tag", tag);
        }

        public void AddToTask(Task task)
        {
            // Objects reachable from the task through navigation properties are added as well,
            // because AddObject walks the object graph.
            base.AddObject("Task", task);
        }

        public void AddToTAssignmentItem(TAssignmentItem tAssignmentItem)
        {
            base.AddObject("TAssignmentItem", tAssignmentItem);
        }

        public void AddToTComment(TComment tComment)
        {
            base.AddObject("TComment", tComment);
        }

        public void AddToTContext(TContext tContext)
        {
            base.AddObject("TContext", tContext);
        }

        public void AddToTReminder(TReminder tReminder)
        {
            base.AddObject("TReminder", tReminder);
        }

        public void AddToTTag(TTag tTag)
        {
            base.AddObject("TTag", tTag);
        }

        public void AddToSubTask(SubTask subTask)
        {
            base.AddObject("SubTask", subTask);
        }

        public void AddToGoal(Goal goal)
        {
            base.AddObject("Goal", goal);
        }

        public void AddToGuide(Guide guide)
        {
            base.AddObject("Guide", guide);
        }

        public void AddToDailyReview(DailyReview dailyReview)
        {
            base.AddObject("DailyReview", dailyReview);
        }

        public void AddToNotice(Notice notice)
        {
            base.AddObject("Notice", notice);
        }

        /// <summary>
        /// Registry is the model's entity type from this namespace, shadowed here by nothing else
        /// in the class except its own property of the same name.
        /// </summary>
        public void AddToRegistry(Registry registry)
        {
            base.AddObject("Registry", registry);
        }

        public void AddToFilter(Filter filter)
        {
            // Same rule as the other AddTo methods: the entity stays pending until SaveChanges,
            // and discarding the context drops it.
            base.AddObject("Filter", filter);
        }
    }
}
