/*
 * Builds behaviour trees from Node objects. A caller calls Evaluate on the root, which checks the
 * node's Precondition and then its DoEvaluate; if that returns true, the caller calls Tick, which
 * records the node's name in BTDebugger and runs DoTick. PrioritySelector keeps the child it
 * picked during Evaluate and ticks only that child, so Evaluate must come before each Tick.
 * Sequence checks only its first child when evaluated and checks the later children one by one
 * while ticking.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BehaviorTree
{
    /// <summary>A condition a node checks before it may run.</summary>
    public abstract class Precondition
    {
        public string name;
        public abstract bool Check(object input);
    }

    /// <summary>
    /// A node of a behaviour tree. Evaluate tells whether the node can run now (its
    /// precondition and its own test); Tick runs it. Composite nodes hold children.
    /// </summary>
    public class Node
    {
        protected readonly Precondition m_precondition;
        protected readonly List<Node> m_children = new List<Node>();
        public string name;

        /// <summary>
        /// Null entries among the children are dropped, so the list holds only real nodes.
        /// </summary>
        public Node(Precondition precondition, string name, params Node[] children)
        {
            m_precondition = precondition;
            this.name = name;
            if (children != null)
            {
                foreach (Node c in children)
                    if (c != null) m_children.Add(c);
            }
        }

        /// <summary>
        /// This returns the node's own list, so adding to it or removing from it changes the node's
        /// children.
        /// </summary>
        public List<Node> children { get { return m_children; } }

        public bool Evaluate(object input)
        {
            if (m_precondition != null && !m_precondition.Check(input))
                return false;
            return DoEvaluate(input);
        }

        public bool Tick(object input, object output)
        {
            BTDebugger.Record(name);
            return DoTick(input, output);
        }

        protected virtual bool DoEvaluate(object input) { return true; }
        protected virtual bool DoTick(object input, object output) { return true; }
    }

    /// <summary>Runs the first child (in order) that can run.</summary>
    public class PrioritySelector : Node
    {
        /// <summary>
        /// Set only by DoEvaluate. It stays null when no child passed, and then DoTick returns
        /// false.
        /// </summary>
        Node m_selected;

        public PrioritySelector(Precondition precondition, string name, params Node[] children)
            : base(precondition, name, children)
        {
        }

        protected override bool DoEvaluate(object input)
        {
            m_selected = null;
            for (int i = 0; i < m_children.Count; ++i)
            {
                // Earlier children win: when children A and B can both run, A is picked and B's
                // Evaluate is never called.
                if (m_children[i].Evaluate(input))
                {
                    m_selected = m_children[i];
                    return true;
                }
            }
            return false;
        }

        protected override bool DoTick(object input, object output)
        {
            return m_selected != null && m_selected.Tick(input, output);
        }
    }

    /// <summary>Runs its children one after the other while each can run.</summary>
    public class Sequence : Node
    {
        public Sequence(Precondition precondition, string name, params Node[] children)
            : base(precondition, name, children)
        {
        }

        protected override bool DoEvaluate(object input)
        {
            // An empty sequence passes this test; otherwise only the first child decides.
            return m_children.Count == 0 || m_children[0].Evaluate(input);
        }

        protected override bool DoTick(object input, object output)
        {
            for (int i = 0; i < m_children.Count; ++i)
            {
                Node c = m_children[i];
                // The first child was already checked in DoEvaluate, so only later children are
                // checked here. The first child that fails its check or its Tick ends the run with
                // false, and the children after it are not ticked.
                if (i > 0 && !c.Evaluate(input))
                    return false;
                if (!c.Tick(input, output))
                    return false;
            }
            return true;
        }
    }

    /// <summary>Records the names of the nodes ticked between BeginSample and EndSample while enabled.</summary>
    public static class BTDebugger
    {
        public static bool enabled;
        static readonly StringBuilder s_records = new StringBuilder();

        public static void BeginSample()
        {
            // Setting Length to zero empties the buffer, which is kept between samples.
            s_records.Length = 0;
        }

        public static void Record(string nodeName)
        {
            // Names are added one per line and only while enabled is set, so EndSample returns an
            // empty string when nothing was recorded.
            if (enabled && nodeName != null)
                s_records.Append(nodeName).Append('\n');
        }

        public static string EndSample()
        {
            return s_records.ToString();
        }
    }
}
