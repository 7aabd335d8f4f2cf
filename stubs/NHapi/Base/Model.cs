// Stand-in for the nHapi library (HL7 v2), written for this project: generic model machinery.
// Data lives in an untyped tree (field repetition -> components -> subcomponents); the typed
// datatypes, segments and groups are thin named views over it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NHapi.Base
{
    public class HL7Exception : Exception
    {
        public HL7Exception(string message) : base(message)
        {
        }
    }
}

namespace NHapi.Base.Model
{
    public interface IStructure
    {
        string Name { get; }
    }

    public interface ISegment : IStructure
    {
    }

    public interface IGroup : IStructure
    {
    }

    public interface IMessage : IGroup
    {
    }

    public interface IType
    {
        string TypeName { get; }
    }

    /// <summary>One value: a leaf (Value) or a list of components / subcomponents (Children).</summary>
    internal class DataNode
    {
        public string Value;
        public List<DataNode> Children;

        public DataNode Child(int index)
        {
            if (Children == null)
            {
                Children = new List<DataNode> { new DataNode { Value = Value } };
                Value = null;
            }
            while (Children.Count <= index)
            {
                Children.Add(new DataNode());
            }
            return Children[index];
        }

        public string FirstValue
        {
            get
            {
                var v = Children == null ? Value : (Children.Count > 0 ? Children[0].FirstValue : null);
                return string.IsNullOrEmpty(v) ? null : v;
            }
        }

        public void SetFirst(string value)
        {
            if (Children == null)
            {
                Value = value;
            }
            else
            {
                Child(0).SetFirst(value);
            }
        }

        public bool IsEmpty => Children == null ? string.IsNullOrEmpty(Value) : Children.All(c => c.IsEmpty);

        public void CopyFrom(DataNode other)
        {
            Value = other.Value;
            Children = other.Children?.Select(c => { var n = new DataNode(); n.CopyFrom(c); return n; }).ToList();
        }
    }

    public abstract class AbstractType : IType
    {
        internal DataNode Node = new DataNode();

        public virtual string TypeName => GetType().Name;

        internal static T View<T>(DataNode node) where T : AbstractType, new()
        {
            return new T { Node = node };
        }
    }

    public abstract class AbstractPrimitive : AbstractType
    {
        public string Value
        {
            get { return Node.FirstValue; }
            // The value is stored here with no check. nHapi validates a primitive when it is set,
            // using its default validation rules. For a malformed value, such as a non-number set
            // on NM, it throws a DataTypeException.
            set { Node.SetFirst(value); }
        }

        public override string ToString()
        {
            return Value;
        }
    }

    public abstract class AbstractComposite : AbstractType
    {
        protected T Component<T>(int index) where T : AbstractType, new()
        {
            return View<T>(Node.Child(index));
        }
    }

    /// <summary>A field whose type is given elsewhere (OBX-5 by OBX-2).</summary>
    public class Varies : AbstractType
    {
        internal Func<DataNode, IType> Resolve;

        public IType Data
        {
            get { return Resolve != null ? Resolve(Node) : View<GenericPrimitive>(Node); }
            set
            {
                var source = (AbstractType)value;
                Node.CopyFrom(source.Node);
                Resolve = n => { var t = (AbstractType)Activator.CreateInstance(source.GetType()); t.Node = n; return t; };
            }
        }
    }

    public class GenericPrimitive : AbstractPrimitive
    {
    }

    public abstract class AbstractSegment : ISegment
    {
        internal readonly List<List<DataNode>> Fields = new List<List<DataNode>>();

        public virtual string Name => GetType().Name;

        internal List<DataNode> Reps(int field)
        {
            while (Fields.Count < field)
            {
                Fields.Add(new List<DataNode>());
            }
            return Fields[field - 1];
        }

        /// <summary>Field (1-based, HL7 numbering) repetition rep, created if absent.</summary>
        public T GetField<T>(int field, int rep = 0) where T : AbstractType, new()
        {
            // Here a field number past the current count is padded with empty fields, and every
            // missing repetition up to rep is created. nHapi's GetField instead throws an
            // HL7Exception in two cases: when the number is outside the segment's defined fields,
            // and when rep is more than one past the repetitions present.
            var reps = Reps(field);
            while (reps.Count <= rep)
            {
                reps.Add(new DataNode());
            }
            return AbstractType.View<T>(reps[rep]);
        }

        /// <summary>All repetitions present in a field.</summary>
        public T[] GetFieldReps<T>(int field) where T : AbstractType, new()
        {
            return Reps(field).Select(AbstractType.View<T>).ToArray();
        }

        public int RepetitionsUsed(int field)
        {
            return field <= Fields.Count ? Fields[field - 1].Count : 0;
        }

        internal bool IsEmpty => Fields.All(f => f.All(n => n.IsEmpty));
    }

    public class GenericSegment : AbstractSegment
    {
        private readonly string _name;

        public GenericSegment(string name)
        {
            _name = name;
        }

        public override string Name => _name;
    }

    public abstract class AbstractGroup : IGroup
    {
        internal class ChildDef
        {
            public string Name;
            public string SegmentName;
            public Func<IStructure> Make;
            public bool Required;
            public bool Repeating;
            public bool IsGroup => SegmentName == null;
            public readonly List<IStructure> Items = new List<IStructure>();
        }

        internal readonly List<ChildDef> Defs = new List<ChildDef>();

        public virtual string Name => GetType().Name;

        protected void Add<T>(string name, bool required, bool repeating) where T : IStructure, new()
        {
            bool isGroup = typeof(IGroup).IsAssignableFrom(typeof(T));
            Defs.Add(new ChildDef { Name = name, SegmentName = isGroup ? null : name, Make = () => new T(), Required = required, Repeating = repeating });
        }

        /// <summary>A segment of the structure that the project does not read: kept as generic fields.</summary>
        protected void AddGeneric(string segment, bool repeating, string name = null)
        {
            Defs.Add(new ChildDef { Name = name ?? segment, SegmentName = segment, Make = () => new GenericSegment(segment), Repeating = repeating });
        }

        /// <summary>A group of the structure that the project does not read; its first segment is required.</summary>
        protected void AddGenericGroup(string name, bool required, bool repeating, params string[] segments)
        {
            Defs.Add(new ChildDef { Name = name, Make = () => new GenericGroup(name, segments), Required = required, Repeating = repeating });
        }

        internal ChildDef Def(string name)
        {
            var def = Defs.FirstOrDefault(d => d.Name == name);
            if (def == null)
            {
                throw new HL7Exception("No structure " + name + " in " + Name);
            }
            return def;
        }

        /// <summary>Repetition rep of a child, created (with any before it) if absent.</summary>
        protected T Get<T>(string name, int rep = 0) where T : IStructure
        {
            // Here every missing repetition up to rep is created, even for a child defined as
            // non-repeating. nHapi throws an HL7Exception in two cases: when rep is beyond the
            // next new repetition, and when rep is above 0 on a non-repeating structure.
            var def = Def(name);
            while (def.Items.Count <= rep)
            {
                def.Items.Add(def.Make());
            }
            return (T)def.Items[rep];
        }

        protected IEnumerable<T> All<T>(string name) where T : IStructure
        {
            return Def(name).Items.Cast<T>().ToList();
        }

        protected int Count(string name)
        {
            return Def(name).Items.Count;
        }

        protected T AddNew<T>(string name) where T : IStructure
        {
            var def = Def(name);
            var item = def.Make();
            def.Items.Add(item);
            return (T)item;
        }

        /// <summary>The segments in message order.</summary>
        internal IEnumerable<AbstractSegment> Segments()
        {
            foreach (var def in Defs)
            {
                foreach (var item in def.Items)
                {
                    if (item is AbstractGroup g)
                    {
                        foreach (var s in g.Segments())
                        {
                            yield return s;
                        }
                    }
                    else
                    {
                        yield return (AbstractSegment)item;
                    }
                }
            }
        }
    }

    public class GenericGroup : AbstractGroup
    {
        private readonly string _name;

        public GenericGroup(string name, params string[] segments)
        {
            _name = name;
            foreach (var segment in segments)
            {
                AddGeneric(segment, segment != segments[0]);
            }
            Defs[0].Required = true;
        }

        public override string Name => _name;
    }

    public abstract class AbstractMessage : AbstractGroup, IMessage
    {
    }
}
