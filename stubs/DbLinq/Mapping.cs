// Stand-in for System.Data.Linq and System.Data.Linq.Mapping, written for this program: the mapping attributes
// and the few types the entity classes and their callers name.
using System;

namespace System.Data.Linq.Mapping
{
    /// <summary>When a database-generated value is copied back into the entity.</summary>
    public enum AutoSync
    {
        Default = 0,
        Always = 1,
        Never = 2,
        OnInsert = 3,
        OnUpdate = 4
    }

    /// <summary>Names the table an entity class is stored in.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class TableAttribute : Attribute
    {
        public string Name { get; set; }
    }

    /// <summary>Maps a property (through its storage field) to a column.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ColumnAttribute : Attribute
    {
        public ColumnAttribute()
        {
            CanBeNull = true;
        }

        public string Name { get; set; }
        public string Storage { get; set; }
        public string DbType { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsDbGenerated { get; set; }
        public bool CanBeNull { get; set; }
        public AutoSync AutoSync { get; set; }
    }

    /// <summary>Maps a property to the entity (EntityRef) or entities (EntitySet) that the keys join it to.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class AssociationAttribute : Attribute
    {
        public string Name { get; set; }
        public string Storage { get; set; }
        public string ThisKey { get; set; }
        public string OtherKey { get; set; }
        public bool IsForeignKey { get; set; }
    }

    /// <summary>Source of the mapping; this stand-in always reads the attributes.</summary>
    public abstract class MappingSource
    {
    }

    /// <summary>The mapping taken from the Table, Column and Association attributes.</summary>
    public sealed class AttributeMappingSource : MappingSource
    {
    }
}

namespace System.Data.Linq
{
    /// <summary>How SubmitChanges treats a conflict; this stand-in checks no concurrency columns.</summary>
    public enum ConflictMode
    {
        FailOnFirstConflict = 0,
        ContinueOnConflict = 1
    }

    /// <summary>Thrown when a foreign key is set while its association already holds an entity.</summary>
    public class ForeignKeyReferenceAlreadyHasValueException : InvalidOperationException
    {
        public ForeignKeyReferenceAlreadyHasValueException()
            : base("Operation is not valid due to the current state of the object.")
        {
        }
    }
}
