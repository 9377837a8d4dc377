/*
 * An explanation is a composite format string with {n} placeholders plus the objects that fill
 * them. Each output method formats the same description with the objects rendered for its target:
 * plain text, MathML, solver markup with '#', or colored LaTeX. MakeFromSolver turns solver text
 * with '#'-delimited expressions into this form, and ToSolverFormat writes it back. When
 * GetCallingMethod is set, each constructor call records the type and method that called it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using Solver2.Parser;

namespace Solver2
{
    public class Explanation
    {
        private readonly string description;
        private readonly List<Object> objects;

        static Explanation()
        {
            GetCallingMethod = false;
        }

        /// <summary>
        /// A static switch for every instance, off by default. Turning it on costs one stack-frame
        /// lookup per explanation.
        /// </summary>
        public static bool GetCallingMethod;

        public readonly string CallingMethod="";

        public Explanation(string description, params Object[] objects)
        {
            this.description = description;
            if (GetCallingMethod)
            {
                // Frame 1 is the constructor's direct caller. For explanations made through the
                // implicit string conversion or MakeFromSolver, that caller is the conversion
                // method.
                var method = new StackFrame(1, true).GetMethod();
                CallingMethod = method.DeclaringType.Name + "." + method.Name;
            }
            this.objects = objects.ToList();
        }

        public static implicit operator Explanation(string s)
        {
            return new Explanation(s);
        }

        /// <summary>
        /// Splitting on '#' alternates between plain text and expressions. "Add #2# and #x#."
        /// becomes "Add {0} and {1}." with the parsed nodes for 2 and x. An expression that fails
        /// to parse is kept as its raw string.
        /// </summary>
        public static Explanation MakeFromSolver(string explanation)
        {
            var newObjects = new List<object>();
            int section = 0;
            int count = 0;
            string newDescription = "";
            foreach (var s in explanation.Split('#'))
            {
                if (section == 0)
                {
                    newDescription += s;
                    //Not type
                    section = 1;
                }
                else
                {
                    //Type
                    Node node;
                    if (SolverParser.TryMakeNode(s, out node))
                    {
                        newObjects.Add(node);
                    }
                    else
                    {
                        newObjects.Add(s);
                    }

                    newDescription += "{" + count + "}";
                    count++;
                    section = 0;
                }
            }

            return new Explanation(newDescription, newObjects.ToArray());
        }

        public override string ToString()
        {
            // Each object fills its placeholder through its own ToString.
            return String.Format(description, objects.ToArray());
        }

        public string ToMathML()
        {
            List<string> nodesConverted = new List<string>();
            // Nodes are rendered as wrapped MathML and other objects as text. A null object is
            // skipped, so the objects after it move down one placeholder index.
            foreach (var o in objects)
            {
                Node n = o as Node;
                if (n != null)
                {
                    nodesConverted.Add(n.WrapMathML(false));
                }
                else if (o != null)
                {
                    nodesConverted.Add(""+o);
                }
            }
            return (String.Format(description, nodesConverted.ToArray()));
        }

        public string ToSolverFormat()
        {
            List<string> nodesConverted = new List<string>();
            foreach (var o in objects)
            {
                Node n = o as Node;
                if (n != null)
                {
                    // Each argument is wrapped in '#' again, which is the form MakeFromSolver
                    // splits on.
                    nodesConverted.Add("#" +n.ToSolverFormat()+ "#");
                }
                else if (o != null)
                {
                    nodesConverted.Add("#" + o + "#");
                }
            }
            return (String.Format(description, nodesConverted.ToArray()));
        }

        public string ToLatex()
        {
            List<string> formatted = new List<string>();
            foreach (var o in objects)
            {
                Node n = o as Node;
                if (n != null)
                {
                    // Each argument becomes an inline math span in a fixed color.
                    formatted.Add("$\\color{#16387C}{"+n.ToLatex() + "}$");
                }
                else if (o != null)
                {
                    formatted.Add("$\\color{#16387C}{"+o + "}$");
                }
            }
            return (String.Format(description, formatted.ToArray()));
        }
    }
}
