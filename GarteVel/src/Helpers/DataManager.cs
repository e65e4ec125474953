/*
 * Gives the app one shared SQLite connection for its local data: DataManager<T> offers per-model
 * CRUD helpers, and DataBase owns the connection, the table list and the operations that span the
 * whole database. Every operation, including creation of both singletons, locks on
 * DataBase.SyncObject, so database calls from different threads run one at a time. Each table is
 * named after its model type and is created by CreateDB. CloseConnection drops the DataBase
 * instance, so the next access opens a fresh connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarteVel.Models;
using SQLite;

namespace GarteVel.Helpers
{
    public class DataManager<T> where T : new()
    {
        public DataManager()
        {
        }

        /// <summary>
        /// Each closed type such as DataManager&lt;TaskModel&gt; has its own static field; volatile
        /// plus the double-checked lock below lets other threads see only a fully built instance.
        /// </summary>
        static volatile DataManager<T> _instance;

        public static DataManager<T> Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (DataBase.SyncObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new DataManager<T>();
                        }
                    }
                }
                return _instance;
            }
        }

        public int Insert(T entity)
        {
            lock (DataBase.SyncObject)
            {
                return DataBase.Instance.Conn.Insert(entity);
            }
        }

        public int Update(T entity)
        {
            lock (DataBase.SyncObject)
            {
                return DataBase.Instance.Conn.Update(entity);
            }
        }

        public int UpdateAll(List<T> entity)
        {
            lock (DataBase.SyncObject)
            {
                return DataBase.Instance.Conn.UpdateAll(entity);
            }
        }

        /// <summary>
        /// The primary key of T decides the outcome: a row with the same key is replaced, otherwise
        /// a new row is inserted.
        /// </summary>
        public int InsertOrReplace(T entity)
        {
            lock (DataBase.SyncObject)
            {
                return DataBase.Instance.Conn.InsertOrReplace(entity);
            }
        }

        public void InsertAll(List<T> entity)
        {
            lock (DataBase.SyncObject)
            {
                DataBase.Instance.Conn.InsertAll(entity);
            }
        }

        /// <summary>
        /// Each item gets its own InsertOrReplace call, but the lock is held for the whole loop, so
        /// no other locked call runs between items.
        /// </summary>
        public void InsertOrReplaceAll(List<T> entity)
        {
            lock (DataBase.SyncObject)
            {
                foreach (var item in entity)
                {
                    DataBase.Instance.Conn.InsertOrReplace(item);
                }

            }
        }

        public void DeleteAll()
        {
            lock (DataBase.SyncObject)
            {
                DataBase.Instance.Conn.DeleteAll<T>();
            }
        }

        /// <summary>
        /// Deletes the row whose primary key equals Id; the string and int overloads match the
        /// model's key type.
        /// </summary>
        public void DeleteById(string Id)
        {
            lock (DataBase.SyncObject)
            {
                DataBase.Instance.Conn.Delete<T>(Id);
            }
        }

        public void DeleteById(int Id)
        {
            lock (DataBase.SyncObject)
            {
                DataBase.Instance.Conn.Delete<T>(Id);
            }
        }

        /// <summary>
        /// Builds "delete from &lt;TypeName&gt; where [col] = ?" and binds id as a parameter. For
        /// example, T = TaskModel, columnName "ProjectId" and id 5 give "delete from TaskModel
        /// where  [ProjectId] = ?" with args {5}. The condition is added only for string or int
        /// ids, and any rows that come back are discarded.
        /// </summary>
        public void DeleteByColumn(string columnName, object id)
        {
            lock (DataBase.SyncObject)
            {
                string query = "delete from " + typeof(T).Name + " where ";
                object[] args = new object[] { };
                if (id is string)
                {
                    query += string.Format(" [{0}] = ?", columnName);
                    args = new object[] { id };
                }
                else if (id is int)
                {
                    query += string.Format(" [{0}] = ?", columnName);
                    args = new object[] { id };
                }
                DataBase.Instance.Conn.Query<T>(query, args);
            }
        }


        /// <summary>
        /// If the lookup throws, for example when no row has that key, the exception is logged and
        /// default(T) is returned, which is null for reference types.
        /// </summary>
        public T Get(object pk)
        {
            try
            {
                lock (DataBase.SyncObject)
                {
                    return DataBase.Instance.Conn.Get<T>(pk);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                return default(T);
            }
        }

        public List<T> GetAll()
        {
            lock (DataBase.SyncObject)
            {
                // ToList runs inside the lock, so the table is fully read before other threads can
                // use the connection.
                return DataBase.Instance.Conn.Table<T>().ToList();
            }
        }

        /// <summary>
        /// Uses the same query construction as DeleteByColumn but selects rows; only string or int
        /// ids add the bound condition.
        /// </summary>
        public List<T> GetAllByColumn(string columnName, object id)
        {
            lock (DataBase.SyncObject)
            {

                string query = "select * from " + typeof(T).Name + " where ";
                object[] args = new object[] { };
                if (id is string)
                {
                    query += string.Format(" [{0}] = ?", columnName);
                    args = new object[] { id };
                }
                else if (id is int)
                {
                    query += string.Format(" [{0}] = ?", columnName);
                    args = new object[] { id };
                }
                return DataBase.Instance.Conn.Query<T>(query, args);
            }
        }

        public void Delete(object objectToDelete)
        {
            lock (DataBase.SyncObject)
            {
                // The argument is taken as a primary key value, not as an entity.
                DataBase.Instance.Conn.Delete<T>(objectToDelete);
            }
        }

        //simple query
        public void Delete(string query)
        {
            // Runs the given SQL text as written, with no bound arguments, and discards any
            // returned rows.
            lock (DataBase.SyncObject)
            {
                DataBase.Instance.Conn.Query<T>(query, new object[] { });
            }
        }
    }

    /// <summary>
    /// Holds the one connection used by every DataManager&lt;T&gt;, together with the table list
    /// and whole-database operations.
    /// </summary>
    public class DataBase
    {
        #region Singleton

        static volatile DataBase _instance;

        public static DataBase Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (SyncObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new DataBase();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion

        /// <summary>
        /// Each type listed here gets a table from CreateDB and is emptied by DeleteAllDbData; a
        /// model left out of the list gets neither.
        /// </summary>
        private static Type[] DatabaseTypes = new[]
        {
            typeof(ProjectModel),
            typeof(TaskModel),
            typeof(TaskTagModel),
            typeof(TaskMessageModel),
            typeof(TasksFollowerModel),
            typeof(CategoryModel),
            typeof(ContactModel),
            typeof(UserSearchModel),
            typeof(DashboardModel),
            typeof(LeadModel),
            typeof(LeadTagModel),
            typeof(LeadMessageModel),
            typeof(LeadFollowerModel),
            typeof(ContactTagModel),
            typeof(AccessModel),
            typeof(TimesheetModel),
            typeof(EmployeeModel),
            typeof(EmployeeTagModel),
            typeof(EmployeeMessageModel),
            typeof(EmployeeFollowerModel),
            typeof(LeadScheduleModel),
            typeof(OpportunityModel),
            typeof(QuotationModel),
            typeof(QuotationMessageModel),
            typeof(QuotationFollowerModel),
            typeof(OpportunityMessageModel),
            typeof(OpportunityFollowerModel),
            typeof(CountryModel),
            typeof(StateModel),
            typeof(SalePricelistModel),
            typeof(SalePersonModel),
            typeof(PaymentTermsModel),
            typeof(UserActivityModel),
            typeof(InvoiceModel),
            typeof(InvoiceMessageModel),
            typeof(InvoiceFollowerModel),
            typeof(MeetingModel),
            typeof(MeetingMessageModel),
            typeof(MeetingFollowerModel),
            typeof(MeetingTagModel),
            typeof(ReminderModel),
            typeof(LeaveModel),
            typeof(LeaveMessageModel),
            typeof(LeaveFollowerModel),
            typeof(ModuleData),
            typeof(ResIdModel),
            typeof(AllAttendeesModel),
            typeof(ActivityTypesModel),
            typeof(FiscalPositionModel),
            typeof(CustomerModel),
            typeof(ProductModel),
            typeof(OpportunityStageModel),
        };

        public SQLiteConnection Conn;
        public string DBPath
        {
            get
            {
                // The file sits in the MyDocuments special folder under a name formatted with the
                // constant 1, so every run uses the same path.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), string.Format("Sampleco_{0}.sqlite", 1));
            }
        }

        /// <summary>
        /// The lock shared by all database access in both classes; it also guards creation of both
        /// singletons.
        /// </summary>
        public static object SyncObject = new object();

        public DataBase()
        {
            try
            {
                // FullMutex opens the connection in serialized mode, and Create makes the file if
                // it doesn't exist. If opening throws, the error is logged and Conn stays null.
                Conn = new SQLiteConnection(DBPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The action runs in one SQLite transaction while the lock is held; DataManager calls made
        /// inside it on the same thread can take the lock again because C# Monitor locks are
        /// reentrant.
        /// </summary>
        public void RunInTransaction(Action action)
        {
            lock (SyncObject)
            {
                Conn.RunInTransaction(action);
            }
        }

        /// <summary>
        /// Removes all rows but keeps the tables. The try wraps the whole loop, so the first
        /// failing table is logged and the tables after it are left untouched.
        /// </summary>
        public void DeleteAllDbData()
        {
            try
            {
                lock (SyncObject)
                {
                    foreach (var type in DatabaseTypes)
                    {
                        Conn.Execute("Delete from " + type.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Creates a table for each entry in DatabaseTypes; must run before managers read or write
        /// those tables.
        /// </summary>
        public void CreateDB()
        {
            lock (SyncObject)
            {
                foreach (var type in DatabaseTypes)
                {
                    Conn.CreateTable(type);
                }
            }
        }

        public void CloseConnection()
        {
            lock (SyncObject)
            {
                Conn.Close();
                Conn.Dispose();
                Conn = null;
            }
            // Cleared outside the lock, so the next Instance read builds a new DataBase and
            // reopens the file. Managers keep working because they fetch DataBase.Instance on
            // every call.
            _instance = null;
        }
    }
}
