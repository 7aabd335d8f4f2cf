// Stand-in for the nHapi library (HL7 v2), written for this project: the pipe-delimited (ER7)
// parser and encoder. Segments end with \r; MSH-1 is the field separator and MSH-2 the
// component, repetition, escape and subcomponent characters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NHapi.Base.Model;
using NHapi.Model.V27.Message;

namespace NHapi.Base.Parser
{
    public class PipeParser
    {
        private class Delimiters
        {
            public char Field = '|';
            public char Component = '^';
            public char Repetition = '~';
            public char Escape = '\\';
            public char Subcomponent = '&';
        }

        private class Frame
        {
            public AbstractGroup Group;
            public int Index = -1;
        }

        /// <summary>
        /// Only these five structures can be parsed here, and any other message type throws.
        /// nHapi's v2.7 model has a class for each message structure of the version.
        /// </summary>
        private static readonly Dictionary<string, Func<AbstractMessage>> Structures = new Dictionary<string, Func<AbstractMessage>>
        {
            { "ACK", () => new ACK() },
            { "ADT_A01", () => new ADT_A01() },
            { "OMI_O23", () => new OMI_O23() },
            { "ORI_O24", () => new ORI_O24() },
            { "ORU_R01", () => new ORU_R01() },
        };

        // ADT events that share the ADT_A01 structure.
        private static readonly string[] AdtA01Events = { "A01", "A04", "A08", "A13" };

        public IMessage Parse(string message)
        {
            return Parse(message, null);
        }

        /// <summary>Parses a message; version is accepted for the caller's sake, the model is v2.7.</summary>
        public IMessage Parse(string message, string version)
        {
            var lines = (message ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(l => l.Trim().Length > 0).ToList();
            if (lines.Count == 0 || !lines[0].TrimStart('\uFEFF', ' ', '\t').StartsWith("MSH") || lines[0].TrimStart('\uFEFF', ' ', '\t').Length < 8)
            {
                throw new HL7Exception("The message does not begin with an MSH segment");
            }
            lines[0] = lines[0].TrimStart('\uFEFF', ' ', '\t');

            var d = new Delimiters { Field = lines[0][3] };
            string[] mshParts = lines[0].Split(d.Field);
            string encodingChars = mshParts[1];
            if (encodingChars.Length > 0) d.Component = encodingChars[0];
            if (encodingChars.Length > 1) d.Repetition = encodingChars[1];
            if (encodingChars.Length > 2) d.Escape = encodingChars[2];
            if (encodingChars.Length > 3) d.Subcomponent = encodingChars[3];

            // MSH-9 (mshParts[8]): message code ^ trigger event ^ message structure.
            string[] type = mshParts.Length > 8 ? mshParts[8].Split(d.Component) : new string[0];
            string code = type.Length > 0 ? type[0] : "";
            string trigger = type.Length > 1 ? type[1] : "";
            string structure = type.Length > 2 ? type[2] : "";
            if (!Structures.ContainsKey(structure))
            {
                structure = code + "_" + trigger;
                if (code == "ACK")
                {
                    structure = "ACK";
                }
                else if (code == "ADT" && AdtA01Events.Contains(trigger))
                {
                    structure = "ADT_A01";
                }
            }
            if (!Structures.TryGetValue(structure, out var make))
            {
                throw new HL7Exception("Unsupported message type: " + code + "^" + trigger);
            }

            var result = make();
            var stack = new List<Frame> { new Frame { Group = result } };
            foreach (var line in lines)
            {
                int end = line.IndexOf(d.Field);
                string name = end < 0 ? line : line.Substring(0, end);
                var segment = Place(stack, name);
                string[] parts = line.Split(d.Field);
                if (name == "MSH")
                {
                    segment.Reps(1).Clear();
                    segment.Reps(1).Add(new DataNode { Value = d.Field.ToString() });
                    segment.Reps(2).Clear();
                    segment.Reps(2).Add(new DataNode { Value = parts[1] });
                    for (int k = 2; k < parts.Length; k++)
                    {
                        segment.Reps(k + 1).AddRange(ParseField(parts[k], d));
                    }
                }
                else
                {
                    for (int k = 1; k < parts.Length; k++)
                    {
                        segment.Reps(k).AddRange(ParseField(parts[k], d));
                    }
                }
            }
            return result;
        }

        public string Encode(IMessage message)
        {
            var segments = ((AbstractGroup)message).Segments().ToList();
            var d = new Delimiters();
            var msh = segments.FirstOrDefault(s => s.Name == "MSH");
            string encodingChars = "^~\\&";
            if (msh != null)
            {
                string fs = msh.GetField<GenericPrimitive>(1).Value;
                if (!string.IsNullOrEmpty(fs)) d.Field = fs[0];
                encodingChars = msh.GetField<GenericPrimitive>(2).Value ?? encodingChars;
                if (encodingChars.Length > 0) d.Component = encodingChars[0];
                if (encodingChars.Length > 1) d.Repetition = encodingChars[1];
                if (encodingChars.Length > 2) d.Escape = encodingChars[2];
                if (encodingChars.Length > 3) d.Subcomponent = encodingChars[3];
            }

            var sb = new StringBuilder();
            foreach (var segment in segments)
            {
                bool isMsh = segment.Name == "MSH";
                if (!isMsh && segment.IsEmpty)
                {
                    continue;
                }
                var fields = new List<string>();
                if (isMsh)
                {
                    fields.Add(encodingChars);
                }
                for (int f = isMsh ? 3 : 1; f <= segment.Fields.Count; f++)
                {
                    string rep = d.Repetition.ToString();
                    fields.Add(string.Join(rep, segment.Fields[f - 1].Select(n => EncodeNode(n, d, 0))).TrimEnd(d.Repetition));
                }
                while (fields.Count > 0 && fields[fields.Count - 1].Length == 0)
                {
                    fields.RemoveAt(fields.Count - 1);
                }
                sb.Append(segment.Name);
                foreach (var field in fields)
                {
                    sb.Append(d.Field).Append(field);
                }
                sb.Append('\r');
            }
            return sb.ToString();
        }

        // Finds where a segment goes: deeper groups first, then up the stack; a child is taken
        // only at or after the current position, a filled non-repeating one is passed over.
        private static AbstractSegment Place(List<Frame> stack, string name)
        {
            for (int level = stack.Count - 1; level >= 0; level--)
            {
                int index = FindChild(stack[level].Group, name, stack[level].Index);
                if (index >= 0)
                {
                    stack.RemoveRange(level + 1, stack.Count - level - 1);
                    return Descend(stack, name, index);
                }
            }
            // Not in the structure at this point: kept in place as an extra segment.
            var top = stack[stack.Count - 1];
            string key = name;
            for (int n = 2; top.Group.Defs.Any(x => x.Name == key); n++)
            {
                key = name + n;
            }
            var def = new AbstractGroup.ChildDef { Name = key, SegmentName = name, Make = () => new GenericSegment(name), Repeating = true };
            top.Group.Defs.Insert(top.Index + 1, def);
            return Descend(stack, name, top.Index + 1);
        }

        private static int FindChild(AbstractGroup group, string name, int current)
        {
            for (int i = Math.Max(current, 0); i < group.Defs.Count; i++)
            {
                var def = group.Defs[i];
                bool free = def.Repeating || def.Items.Count == 0;
                if (free && (def.IsGroup ? StartNames((AbstractGroup)def.Make()).Contains(name) : def.SegmentName == name))
                {
                    return i;
                }
            }
            return -1;
        }

        private static AbstractSegment Descend(List<Frame> stack, string name, int index)
        {
            var top = stack[stack.Count - 1];
            top.Index = index;
            var def = top.Group.Defs[index];
            var item = def.Make();
            def.Items.Add(item);
            if (!def.IsGroup)
            {
                return (AbstractSegment)item;
            }
            var group = (AbstractGroup)item;
            stack.Add(new Frame { Group = group });
            return Descend(stack, name, FindChild(group, name, -1));
        }

        // The segments a group can begin with: its children up to the first required one.
        private static HashSet<string> StartNames(AbstractGroup group)
        {
            var names = new HashSet<string>();
            foreach (var def in group.Defs)
            {
                if (def.IsGroup)
                {
                    names.UnionWith(StartNames((AbstractGroup)def.Make()));
                }
                else
                {
                    names.Add(def.SegmentName);
                }
                if (def.Required)
                {
                    break;
                }
            }
            return names;
        }

        private static IEnumerable<DataNode> ParseField(string text, Delimiters d)
        {
            if (text.Length == 0)
            {
                return Enumerable.Empty<DataNode>();
            }
            return text.Split(d.Repetition).Select(rep => Split(rep, d, 0));
        }

        private static DataNode Split(string text, Delimiters d, int depth)
        {
            if (depth < 2)
            {
                string[] parts = text.Split(depth == 0 ? d.Component : d.Subcomponent);
                if (parts.Length > 1)
                {
                    return new DataNode { Children = parts.Select(p => Split(p, d, depth + 1)).ToList() };
                }
            }
            return new DataNode { Value = Unescape(text, d) };
        }

        private static string EncodeNode(DataNode node, Delimiters d, int depth)
        {
            if (node.Children == null)
            {
                return Escape(node.Value, d);
            }
            if (depth >= 2)
            {
                return node.Children.Count > 0 ? EncodeNode(node.Children[0], d, depth) : "";
            }
            char separator = depth == 0 ? d.Component : d.Subcomponent;
            return string.Join(separator.ToString(), node.Children.Select(c => EncodeNode(c, d, depth + 1))).TrimEnd(separator);
        }

        private static string Escape(string value, Delimiters d)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            var sb = new StringBuilder();
            foreach (char c in value)
            {
                string code = c == d.Escape ? "E" : c == d.Field ? "F" : c == d.Component ? "S"
                    : c == d.Subcomponent ? "T" : c == d.Repetition ? "R" : null;
                if (code == null)
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append(d.Escape).Append(code).Append(d.Escape);
                }
            }
            return sb.ToString();
        }

        private static string Unescape(string text, Delimiters d)
        {
            if (text.IndexOf(d.Escape) < 0)
            {
                return text;
            }
            var sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == d.Escape)
                {
                    int end = text.IndexOf(d.Escape, i + 1);
                    if (end > i + 1)
                    {
                        char? c = null;
                        switch (text.Substring(i + 1, end - i - 1))
                        {
                            case "F": c = d.Field; break;
                            case "S": c = d.Component; break;
                            case "T": c = d.Subcomponent; break;
                            case "R": c = d.Repetition; break;
                            case "E": c = d.Escape; break;
                        }
                        if (c.HasValue)
                        {
                            sb.Append(c.Value);
                            i = end;
                            continue;
                        }
                    }
                }
                sb.Append(text[i]);
            }
            return sb.ToString();
        }
    }
}
