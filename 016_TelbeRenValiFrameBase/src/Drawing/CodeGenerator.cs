/*
 * Builds C# source text that recreates a drawing object graph, starting from the
 * VFDrawingObjectList passed to the constructor. Each CodeWriteable gets a generated variable name
 * and moves through the states declared, created and written. Objects emit their own code by
 * calling back into the public Append and Require methods from WriteCode. Declarations and
 * instructions go to separate buffers, and the current field chooses which one Append writes to.
 * Generate writes the root, then wraps the result in the caller's header and footer, which are
 * built from the condition variable names collected along the way.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using System.Globalization;
using System.Threading;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class CodeGenerator
    {
        /// <summary>
        /// Header and footer builders receive the condition variable names, without true and false.
        /// </summary>
        public delegate string Strings2String(string[] input);

        /// <summary>
        /// Per-object bookkeeping; both flags only go from false to true and are never reset.
        /// </summary>
        private class ObjectState
        {
            public string Name { get; private set; }
            public bool Created { get; private set; }
            public bool Written { get; private set; }
            public ObjectState(string name)
            {
                Name = name;
                Created = Written = false;
            }
            public void created()
            {
                Created = true;
            }
            public void wrote()
            {
                Written = true;
            }
        }

        private readonly Strings2String m_Header;
        private readonly IList<string> m_Variables;
        private readonly StringBuilder m_Declarations;
        private readonly StringBuilder m_Instructions;
        private readonly Strings2String m_Footer;
        /// <summary>
        /// The buffer that Append writes to. declare, create and write point it at the right buffer
        /// and restore the previous one afterwards; outside them it is null until Generate sets it.
        /// </summary>
        private StringBuilder current;

        /// <summary>
        /// Membership here means the object has a name; the root is entered first as
        /// "drawingObjects".
        /// </summary>
        private readonly IDictionary<CodeWriteable, ObjectState> objects = new Dictionary<CodeWriteable, ObjectState>();
        private readonly IDictionary<VFDrawingObject, IBooleanExpression> m_Conditions;
        private readonly VFDrawingObjectList initial;
        private readonly IDictionary<VFDrawingInstrument, string> m_Files;

        private string m_DeclarationIndent;
        private string m_InstructionIndent;

        /// <summary>
        /// Actions to run right after a given object's WriteCode, in the order they were
        /// registered.
        /// </summary>
        private IDictionary<CodeWriteable, IList<Action>> m_AfterWrittenHooks
            = new Dictionary<CodeWriteable, IList<Action>>();

        public CodeGenerator(VFDrawingObjectList initial,
            IDictionary<VFDrawingObject, IBooleanExpression> conditions,
            Strings2String header,
            Strings2String footer,
            string indent = "\t\t\t",
            IDictionary<VFDrawingInstrument, string> files = null)
        {
            m_Header = header;
            m_Footer = footer;
            m_Variables = new List<string>();
            m_Declarations = new StringBuilder();
            m_Instructions = new StringBuilder();
            m_Conditions = conditions;
            m_DeclarationIndent = indent;
            m_InstructionIndent = indent;
            this.initial = initial;
            m_Files = files ?? new Dictionary<VFDrawingInstrument, string>();
            // The root is registered before declare, because declare only emits a declaration and
            // does not add an entry.
            objects.Add(initial, new ObjectState("drawingObjects"));
            declare(initial);
        }

        /// <summary>
        /// Writing the root emits the instruction code. The final "drawingObjects.Editing = false;"
        /// line is then appended, and the output is assembled as header, declarations,
        /// instructions, footer.
        /// </summary>
        public string Generate()
        {
            RequireWritten(initial);
            current = m_Instructions;
            BeginStatement((CodeWriteable)initial);
            Append("Editing = false");
            EndStatement();
            // Condition parsing treats true and false as names, so they are dropped and not passed
            // on as variables.
            m_Variables.Remove("true");
            m_Variables.Remove("false");
            var variables = new string[m_Variables.Count];
            m_Variables.CopyTo(variables, 0);
            var header = m_Header(variables);
            var footer = m_Footer(variables);
            var finalCode =
                new StringBuilder(header.Length + m_Declarations.Length + m_Instructions.Length + footer.Length);
            finalCode.Append(header);
            finalCode.Append(m_Declarations);
            finalCode.Append(m_Instructions);
            finalCode.Append(footer);
            return finalCode.ToString();
        }

        public void Append(string text)
        {
            current.Append(text);
        }

        public void AppendLine(string text = "")
        {
            Append(text);
            Append(Environment.NewLine);
        }

        public void Append(char c)
        {
            current.Append(c);
        }

        /// <summary>
        /// Each params overload reads element 0 before looping, so it needs at least one value;
        /// values are comma-separated.
        /// </summary>
        public void Append(params int[] ints)
        {
            Append(ints[0].ToString());
            for (var i = 1; i < ints.Length; i++)
            {
                Append(", ");
                Append(ints[i].ToString());
            }
        }

        /// <summary>
        /// Formats with the invariant culture and adds the F suffix, so 1.5 becomes "1.5F" whatever
        /// the thread culture is.
        /// </summary>
        public void Append(params float[] floats)
        {
            Append(floats[0].ToString(CultureInfo.InvariantCulture));
            Append("F");
            for (var i = 1; i < floats.Length; i++)
            {
                Append(", ");
                Append(floats[i].ToString(CultureInfo.InvariantCulture));
                Append("F");
            }
        }

        public void Append(params bool[] bools)
        {
            Append(bools[0] ? "true" : "false");
            for (var i = 1; i < bools.Length; i++)
            {
                Append(", ");
                Append(bools[i] ? "true" : "false");
            }
        }

        public void AppendName(CodeWriteable obj)
        {
            Append(obj == null ? "null" : NameOf(obj));
        }

        public void AppendNameAndPeriod(CodeWriteable obj)
        {
            AppendName(obj);
            Append('.');
        }

        public void AppendString(params string[] strs)
        {
            Append(stringLiteral(strs[0]));
            for (var i = 1; i < strs.Length; i++)
            {
                Append(", ");
                Append(stringLiteral(strs[i]));
            }
        }

        /// <summary>
        /// Non-empty strings become verbatim literals with doubled quotes: He said "hi" becomes
        /// @"He said ""hi""".
        /// </summary>
        private string stringLiteral(string str)
        {
            return str.Length == 0 ? "\"\"" : "@\"" + verbatimize(str) + '"';
        }

        private static string verbatimize(string str)
        {
            return str.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Declarations always use the fixed indent; instructions use an indent that grows inside
        /// condition blocks.
        /// </summary>
        public void BeginStatement()
        {
            Append(current == m_Declarations ? m_DeclarationIndent : m_InstructionIndent);
        }

        public void BeginStatement(CodeWriteable obj)
        {
            BeginStatement();
            AppendNameAndPeriod(obj);
        }

        public void EndStatement()
        {
            AppendLine(";");
        }

        /// <summary>
        /// A name is assigned on first use from the dictionary size, so the first object after the
        /// root becomes "obj2". Calling this also makes isDeclared true without emitting a
        /// declaration.
        /// </summary>
        public string NameOf(CodeWriteable obj)
        {
            if (!objects.ContainsKey(obj))
                objects.Add(obj, new ObjectState("obj" + (objects.Count + 1)));
            return objects[obj].Name;
        }

        private void declare(CodeWriteable obj)
        {
            var backup = current;
            current = m_Declarations;
            BeginStatement();
            Append(obj.GetType().FullName);
            Append(" ");
            Append(NameOf(obj));
            EndStatement();
            current = backup;
        }

        /// <summary>
        /// An unnamed object gets a declaration with initializer in the declaration buffer; an
        /// already named one gets an assignment in the instruction buffer.
        /// </summary>
        private void create(CodeWriteable obj)
        {
            if (!isDeclared(obj))
            {
                var backup = current;
                current = m_Declarations;
                BeginStatement();
                Append(obj.GetType().FullName);
                Append(" ");
                Append(NameOf(obj));
                Append(" = new ");
                Append(obj.GetType().FullName);
                Append("()");
                EndStatement();
                current = backup;
            }
            else
            {
                var backup = current;
                current = m_Instructions;
                BeginStatement();
                AppendName(obj);
                Append(" = new ");
                Append(obj.GetType().FullName);
                Append("()");
                EndStatement();
                current = backup;
            }
            objects[obj].created();
        }

        /// <summary>
        /// Creation is ensured first. Drawing objects and non-empty lists are wrapped in #region,
        /// and a conditioned object goes inside an if block.
        /// </summary>
        private void write(CodeWriteable obj)
        {
            RequireCreated(obj);
            var backup = current;
            current = m_Instructions;
            var isDrawing = obj is VFDrawingObject ||
                            (obj is VFDrawingObjectList && (obj as VFDrawingObjectList).Count > 0);
            if (isDrawing)
            {
                BeginStatement();
                Append("#region ");
                if (obj is VFDrawingObject)
                {
                    Append((obj as VFDrawingObject).Name);
                }
                else if (obj is VFDrawingObjectList)
                {
                    Append("DrawingObjects");
                    if ((obj as VFDrawingObjectList).Owner != null)
                    {
                        Append(" for ");
                        Append((obj as VFDrawingObjectList).Owner.Name);
                    }
                }
                AppendLine("");
            }
            if (obj is VFDrawingObject && m_Conditions.ContainsKey((VFDrawingObject)obj))
            {
                IBooleanExpression conditionExpression = m_Conditions[(VFDrawingObject) obj];
                // A condition whose text is exactly "true" is skipped and emits no if block.
                if (conditionExpression.ToString("C#") != "true")
                {
                    BeginStatement();
                    Append("if(");
                    foreach (var name in conditionExpression.GetNames())
                        if (!m_Variables.Contains(name))
                            m_Variables.Add(name);
                    Append(conditionExpression.ToString("C#"));
                    AppendLine(")");
                    BeginStatement();
                    AppendLine("{");
                    // One extra tab for the block body, removed again after the body is written.
                    m_InstructionIndent += '\t';
                    writeWritable(obj);
                    m_InstructionIndent = m_InstructionIndent.Remove(m_InstructionIndent.Length - 1);
                    BeginStatement();
                    AppendLine("}");
                }
                else
                    writeWritable(obj);
            }
            else
                writeWritable(obj);
            // Written is set only after WriteCode and the hooks have run, so during its own
            // WriteCode the object still counts as unwritten.
            objects[obj].wrote();
            if (isDrawing)
            {
                BeginStatement();
                AppendLine("#endregion");
            }
            // Thread.Sleep(0) gives up the rest of the thread's time slice after each object.
            Thread.Sleep(0);
            current = backup;
        }

        private void writeWritable(CodeWriteable writable)
        {
            // Instruments that have an entry in the files map use the WriteCode overload that also
            // takes that file string.
            if (writable is VFDrawingInstrument && m_Files.ContainsKey((VFDrawingInstrument)writable))
            {
                var instrument = (VFDrawingInstrument) writable;
                instrument.WriteCode(this, m_Files[instrument]);
            }
            else
                writable.WriteCode(this);

            // Hooks run inside any condition block and region of the object; hooks added after the
            // object is written never run.
            var hooks = m_AfterWrittenHooks.ContainsKey(writable) ? m_AfterWrittenHooks[writable] : new List<Action>();
            foreach (var hook in hooks)
                hook.Invoke();
        }

        /// <summary>
        /// True once the object has a name, whether or not a declaration line was emitted.
        /// </summary>
        private bool isDeclared(CodeWriteable obj)
        {
            return objects.ContainsKey(obj);
        }

        private bool isCreated(CodeWriteable obj)
        {
            return isDeclared(obj) && objects[obj].Created;
        }

        private bool isWritten(CodeWriteable obj)
        {
            return isCreated(obj) && objects[obj].Written;
        }

        public void RequireDeclared(params CodeWriteable[] objs)
        {
            foreach (var o in objs)
                if (o != null && !isDeclared(o))
                    declare(o);
        }

        public void RequireCreated(params CodeWriteable[] objs)
        {
            foreach (var o in objs)
                if (o != null && !isCreated(o))
                    create(o);
        }

        /// <summary>
        /// Emits "name = expression;" into the current buffer and marks the object created, so
        /// RequireCreated will not emit another new for it.
        /// </summary>
        public void Create(CodeWriteable obj, string expression)
        {
            RequireDeclared(obj);
            BeginStatement();
            AppendName(obj);
            Append(" = ");
            Append(expression);
            EndStatement();
            objects[obj].created();
        }

        public void RequireWritten(params CodeWriteable[] objs)
        {
            foreach (var o in objs)
                if (o != null && !isWritten(o))
                    write(o);
        }

        /// <summary>
        /// Appends to any list already registered for the object, so several actions can queue for
        /// one object.
        /// </summary>
        public void AfterWritten(CodeWriteable obj, Action func)
        {
            var funcs = m_AfterWrittenHooks.ContainsKey(obj) ? m_AfterWrittenHooks[obj] : new List<Action>();
            funcs.Add(func);
            m_AfterWrittenHooks[obj] = funcs;
        }
    }
}
