// Stand-in for the node interfaces of the camera library ArenaNET: the node types the parts read
// and write, each keeping its own state and refusing what its access mode or range forbids.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ArenaNET
{
    public enum EAccessMode
    {
        NI,
        NA,
        WO,
        RO,
        RW
    }

    public enum EInterfaceType
    {
        intfIInteger,
        intfIBoolean,
        intfICommand,
        intfIFloat,
        intfIString,
        intfIRegister,
        intfICategory,
        intfIEnumeration,
        intfIEnumEntry
    }

    public interface INode
    {
        string Name { get; }
        EAccessMode AccessMode { get; }
        EInterfaceType PrincipalInterfaceType { get; }
        bool IsReadable { get; }
    }

    public interface IValue : INode
    {
        void FromString(string value);
    }

    public interface ICategory : IValue
    {
        List<IValue> Features { get; }
    }

    public interface IBoolean : IValue
    {
        bool Value { get; set; }
    }

    public interface IFloat : IValue
    {
        double Value { get; set; }
        double Min { get; }
        double Max { get; }
    }

    public interface IInteger : IValue
    {
        long Value { get; set; }
        long Min { get; }
        long Max { get; }
        long Inc { get; }
    }

    public interface IString : IValue
    {
        string Value { get; set; }
    }

    public interface ICommand : IValue
    {
        void Execute();
    }

    public interface IRegister : IValue
    {
    }

    public interface IEnumEntry : IValue
    {
        bool IsAvailable { get; }
        string Symbolic { get; }
    }

    public interface IEnumeration : IValue
    {
        List<IEnumEntry> Entries { get; }
        IEnumEntry Entry { get; }
        string Symbolic { get; set; }
        List<string> Symbolics { get; }
    }

    public interface INodeMap
    {
        INode GetNode(string name);
    }

    abstract class Node : IValue
    {
        protected Node(string name, EInterfaceType type, EAccessMode mode)
        {
            Name = name;
            PrincipalInterfaceType = type;
            AccessMode = mode;
        }

        public string Name { get; }
        public EAccessMode AccessMode { get; set; }
        public EInterfaceType PrincipalInterfaceType { get; }
        public bool IsReadable => AccessMode == EAccessMode.RO || AccessMode == EAccessMode.RW;

        public abstract void FromString(string value);

        protected void CheckRead()
        {
            if (!IsReadable)
                throw Refused("read");
        }

        protected void CheckWrite()
        {
            if (AccessMode != EAccessMode.RW && AccessMode != EAccessMode.WO)
                throw Refused("written");
        }

        // A node the camera lacks says so in the words 003 looks for.
        private Exception Refused(string action)
        {
            if (AccessMode == EAccessMode.NI)
                return new InvalidOperationException(String.Format("Node {0} is not implemented", Name));
            return new InvalidOperationException(String.Format("Node {0} cannot be {1} (access mode {2})", Name, action, AccessMode));
        }
    }

    class CategoryNode : Node, ICategory
    {
        private readonly List<IValue> m_features;

        public CategoryNode(string name, params IValue[] features) : base(name, EInterfaceType.intfICategory, EAccessMode.RO)
        {
            m_features = new List<IValue>(features);
        }

        // Nodes the camera does not implement are left out of the tree.
        public List<IValue> Features => m_features.FindAll(f => f.AccessMode != EAccessMode.NI);

        public override void FromString(string value) => throw new InvalidOperationException("A category has no value");
    }

    class BooleanNode : Node, IBoolean
    {
        private bool m_value;

        public BooleanNode(string name, bool value, EAccessMode mode = EAccessMode.RW) : base(name, EInterfaceType.intfIBoolean, mode)
        {
            m_value = value;
        }

        public bool Value
        {
            get { CheckRead(); return m_value; }
            set { CheckWrite(); m_value = value; }
        }

        public override void FromString(string value) => Value = Boolean.Parse(value);
    }

    class FloatNode : Node, IFloat
    {
        private double m_value;

        public FloatNode(string name, double value, double min, double max, EAccessMode mode = EAccessMode.RW) : base(name, EInterfaceType.intfIFloat, mode)
        {
            m_value = value;
            Min = min;
            Max = max;
        }

        public double Min { get; }
        public double Max { get; }

        public double Value
        {
            get { CheckRead(); return m_value; }
            set
            {
                CheckWrite();
                if (value < Min || value > Max)
                    throw new ArgumentOutOfRangeException(Name, value, String.Format("{0} takes {1} to {2}", Name, Min, Max));
                m_value = value;
            }
        }

        public override void FromString(string value) => Value = Double.Parse(value, CultureInfo.InvariantCulture);
    }

    class IntegerNode : Node, IInteger
    {
        private long m_value;

        public IntegerNode(string name, long value, long min, long max, long inc = 1, EAccessMode mode = EAccessMode.RW) : base(name, EInterfaceType.intfIInteger, mode)
        {
            m_value = value;
            Min = min;
            Max = max;
            Inc = inc;
        }

        public long Min { get; }
        public long Max { get; }
        public long Inc { get; }

        public long Value
        {
            get { CheckRead(); return m_value; }
            set
            {
                CheckWrite();
                if (value < Min || value > Max || (value - Min) % Inc != 0)
                    throw new ArgumentOutOfRangeException(Name, value, String.Format("{0} takes {1} to {2} in steps of {3}", Name, Min, Max, Inc));
                m_value = value;
            }
        }

        // Latched and read-only values are written by the camera itself.
        internal void Update(long value) => m_value = value;

        public override void FromString(string value) => Value = Int64.Parse(value, CultureInfo.InvariantCulture);
    }

    class StringNode : Node, IString
    {
        private string m_value;

        public StringNode(string name, string value, EAccessMode mode = EAccessMode.RW) : base(name, EInterfaceType.intfIString, mode)
        {
            m_value = value;
        }

        public string Value
        {
            get { CheckRead(); return m_value; }
            set { CheckWrite(); m_value = value; }
        }

        public override void FromString(string value) => Value = value;
    }

    class CommandNode : Node, ICommand
    {
        private readonly Action m_action;

        public CommandNode(string name, Action action) : base(name, EInterfaceType.intfICommand, EAccessMode.WO)
        {
            m_action = action;
        }

        public void Execute()
        {
            CheckWrite();
            m_action();
        }

        public override void FromString(string value) => Execute();
    }

    class EnumEntryNode : Node, IEnumEntry
    {
        public EnumEntryNode(string symbolic, bool available) : base(symbolic, EInterfaceType.intfIEnumEntry, available ? EAccessMode.RO : EAccessMode.NA)
        {
            Symbolic = symbolic;
        }

        public string Symbolic { get; }
        public bool IsAvailable => AccessMode == EAccessMode.RO;

        public override void FromString(string value) => throw new InvalidOperationException("An enumeration entry is read-only");
        public override string ToString() => Symbolic;
    }

    class EnumerationNode : Node, IEnumeration
    {
        private EnumEntryNode m_entry;

        public EnumerationNode(string name, string current, params EnumEntryNode[] entries) : base(name, EInterfaceType.intfIEnumeration, EAccessMode.RW)
        {
            Entries = new List<IEnumEntry>(entries);
            m_entry = (EnumEntryNode)Entries.Find(e => e.Symbolic == current);
        }

        public List<IEnumEntry> Entries { get; }

        public IEnumEntry Entry
        {
            get { CheckRead(); return m_entry; }
        }

        public string Symbolic
        {
            get => Entry.Symbolic;
            set
            {
                CheckWrite();
                IEnumEntry entry = Entries.Find(e => e.Symbolic == value);
                if (entry == null || !entry.IsAvailable)
                    throw new ArgumentException(String.Format("{0} has no available entry {1}", Name, value));
                m_entry = (EnumEntryNode)entry;
            }
        }

        public List<string> Symbolics => Entries.FindAll(e => e.IsAvailable).ConvertAll(e => e.Symbolic);

        public override void FromString(string value) => Symbolic = value;
        public override string ToString() => Symbolic;
    }

    class NodeMap : INodeMap
    {
        private readonly Dictionary<string, Node> m_nodes = new Dictionary<string, Node>();

        public T Add<T>(T node) where T : Node
        {
            m_nodes.Add(node.Name, node);
            return node;
        }

        public INode GetNode(string name)
        {
            if (!m_nodes.TryGetValue(name, out Node node))
                throw new ArgumentException(String.Format("Node {0} not found", name));
            return node;
        }
    }
}
