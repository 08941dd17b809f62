// Stand-in for BricsCAD's .NET API (Teigha.DatabaseServices: the drawing and its transactions):
// not BricsCAD, only what the plug-in calls and what example/ needs to open a drawing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Teigha.Colors;
using Teigha.Runtime;

namespace Teigha.DatabaseServices
{
    /// <summary>
    /// Holds a drawing in memory, where each transaction records what is appended, erased and
    /// opened for write, so that disposing it without Commit takes those changes back.
    /// </summary>
    public enum OpenMode { ForRead, ForWrite, ForNotify }

    public enum DxfCode { Operator = -4, Start = 0 }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = typeCode;
            Value = value;
        }

        public int TypeCode { get; }
        public object Value { get; }
    } // end TypedValue

    public struct ObjectId
    {
        internal readonly DBObject acObject;

        internal ObjectId(DBObject dbObject) { acObject = dbObject; }

        public RXClass ObjectClass => RXObject.GetClass(acObject.GetType());
    } // end ObjectId

    public class DBObject : RXObject, IDisposable
    {
        public ObjectId ObjectId { get; internal set; }
        public string Handle { get; internal set; }
        public bool IsErased { get; internal set; }
        internal Database Database { get; set; }
        internal string DxfName => GetClass(GetType()).DxfName;

        /// <summary>
        /// Erase here works whatever mode the object was opened in, or none; the real API throws
        /// eNotOpenForWrite unless the object is open for write.
        /// </summary>
        public void Erase()
        {
            IsErased = true;
            Database?.TransactionManager.TopTransaction?.acErased.Add(this);
        }

        public void Dispose() { }
    } // end DBObject

    public class DBObjectCollection : Collection<DBObject> { }

    public class Database
    {
        private int acNextHandle = 1;

        public Database()
        {
            ModelSpace = new BlockTableRecord { Database = this };
            ModelSpace.ObjectId = new ObjectId(ModelSpace);
            var acBlkTbl = new BlockTable();
            acBlkTbl.acRecords[BlockTableRecord.ModelSpace] = ModelSpace.ObjectId;
            BlockTableId = new ObjectId(acBlkTbl);
        }

        public ObjectId BlockTableId { get; }
        public ObjectId CurrentSpaceId => ModelSpace.ObjectId;
        public Color Cecolor { get; set; } = new Color(256);
        public TransactionManager TransactionManager { get; } = new TransactionManager();
        internal BlockTableRecord ModelSpace { get; }

        internal string NewHandle() => (acNextHandle++).ToString("X");
    } // end Database

    public class TransactionManager
    {
        internal readonly List<Transaction> acTransactions = new List<Transaction>();

        internal Transaction TopTransaction => acTransactions.Count == 0 ? null : acTransactions[acTransactions.Count - 1];

        public int NumberOfActiveTransactions => acTransactions.Count;

        public Transaction StartTransaction()
        {
            var acTrans = new Transaction(this);
            acTransactions.Add(acTrans);
            return acTrans;
        }
    } // end TransactionManager

    public class Transaction : IDisposable
    {
        private readonly TransactionManager acManager;
        private bool committed;
        internal readonly List<(BlockTableRecord, Entity)> acAppended = new List<(BlockTableRecord, Entity)>();
        internal readonly List<DBObject> acErased = new List<DBObject>();
        private readonly List<DBObject> acAdded = new List<DBObject>();
        private readonly List<(Entity, object[])> acOpenedForWrite = new List<(Entity, object[])>();

        internal Transaction(TransactionManager manager) { acManager = manager; }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            if (mode == OpenMode.ForWrite && id.acObject is Entity acEnt) acOpenedForWrite.Add((acEnt, acEnt.acMadeFrom));
            return id.acObject;
        }

        /// <summary>
        /// openErased is ignored here, so an erased object comes back either way; the real API
        /// throws eWasErased when an erased object is opened without it.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode);

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add) acAdded.Add(obj);
        }

        // fails when an entity appended during it was not added to it: that entity is still open for write
        public void Commit()
        {
            if (acAppended.Exists(a => !acAdded.Contains(a.Item2))) throw new InvalidOperationException("eWasOpenForWrite: an entity appended was not added to the transaction.");
            committed = true;
        }

        // ended without Commit: takes back the entities appended, the changes to those opened for write and the erasures
        public void Dispose()
        {
            if (!acManager.acTransactions.Remove(this) || committed) return;
            for (int i = acOpenedForWrite.Count - 1; i >= 0; i--) acOpenedForWrite[i].Item1.MadeFrom(acOpenedForWrite[i].Item2);
            foreach ((BlockTableRecord acBlkTblRec, Entity acEnt) in acAppended) acBlkTblRec.acEntities.Remove(acEnt);
            foreach (DBObject acObj in acErased) acObj.IsErased = false;
        }
    } // end Transaction

    public class BlockTable : DBObject
    {
        internal readonly Dictionary<string, ObjectId> acRecords = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public ObjectId this[string key] => acRecords[key];
    } // end BlockTable

    public class BlockTableRecord : DBObject
    {
        public const string ModelSpace = "*Model_Space";
        internal readonly List<Entity> acEntities = new List<Entity>();

        public ObjectId AppendEntity(Entity entity)
        {
            entity.Database = Database;
            entity.ObjectId = new ObjectId(entity);
            entity.Handle = Database.NewHandle();
            acEntities.Add(entity);
            Database.TransactionManager.TopTransaction?.acAppended.Add((this, entity));
            return entity.ObjectId;
        }
    } // end BlockTableRecord
} // end namespace
