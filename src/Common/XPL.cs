using System;
using System.Collections.Generic;
using System.Text;

namespace Common
{
    /// <summary>
    /// A small command interpreter for the debug console. A source holds statements separated by
    /// new lines or ';'; each starts with a function name followed by its arguments, which the
    /// function reads with the Pop methods. Run executes the loaded statements in order and stops
    /// at the first one that does not return OK.
    /// </summary>
    public class XPL
    {
        public enum Status
        {
            OK = 0,
            Error = 1,
            UnknownFunction = 2,
            BadArgument = 3,
            NotLoaded = 4,
        }

        public delegate Status Function(XPL ctx);

        public class FunctionInfo
        {
            public readonly string name;
            public readonly Function function;

            public FunctionInfo(string name, Function function)
            {
                this.name = name;
                this.function = function;
            }
        }

        private readonly Dictionary<string, FunctionInfo> m_functions;
        private readonly bool m_ignoreCase;
        private readonly XPL m_parent;
        private string m_source;
        private string m_statement = string.Empty;
        private int m_pos;
        private string m_lastError = string.Empty;

        /// <summary>
        /// ignoreCase makes function names case-insensitive; parent is asked for functions this
        /// interpreter lacks.
        /// </summary>
        public XPL(List<FunctionInfo> functions, bool ignoreCase, XPL parent)
        {
            m_ignoreCase = ignoreCase;
            m_parent = parent;
            m_functions = new Dictionary<string, FunctionInfo>(ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
            if (functions != null)
            {
                for (int i = 0; i < functions.Count; i++)
                {
                    if (functions[i] != null && !string.IsNullOrEmpty(functions[i].name))
                    {
                        m_functions[functions[i].name] = functions[i];
                    }
                }
            }
        }

        /// <summary>
        /// Why the last Run stopped, empty after success.
        /// </summary>
        public string lastError
        {
            get { return m_lastError; }
        }

        public void Load(string source)
        {
            m_source = source;
        }

        public void Unload()
        {
            m_source = null;
            m_statement = string.Empty;
            m_pos = 0;
        }

        /// <summary>
        /// Forgets the source and the state of a previous run.
        /// </summary>
        public void Reload()
        {
            Unload();
            m_lastError = string.Empty;
        }

        private FunctionInfo Find(string name)
        {
            FunctionInfo info;
            if (m_functions.TryGetValue(name, out info))
            {
                return info;
            }
            return m_parent != null ? m_parent.Find(name) : null;
        }

        public Status Run()
        {
            m_lastError = string.Empty;
            if (m_source == null)
            {
                m_lastError = "nothing loaded";
                return Status.NotLoaded;
            }
            string[] statements = m_source.Split(new char[] { '\n', ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < statements.Length; i++)
            {
                m_statement = statements[i].Trim();
                m_pos = 0;
                if (m_statement.Length == 0)
                {
                    continue;
                }
                string name;
                PopString(out name);
                FunctionInfo info = Find(name);
                if (info == null || info.function == null)
                {
                    m_lastError = "unknown function: " + name;
                    return Status.UnknownFunction;
                }
                Status status = info.function(this);
                if (status != Status.OK)
                {
                    m_lastError = name + ": " + status;
                    return status;
                }
            }
            return Status.OK;
        }

        /// <summary>
        /// Skips blanks before the next argument.
        /// </summary>
        public void SkipMeaningless()
        {
            while (m_pos < m_statement.Length && char.IsWhiteSpace(m_statement[m_pos]))
            {
                m_pos++;
            }
        }

        /// <summary>
        /// The next word (empty at the end); a double-quoted word may hold blanks.
        /// </summary>
        public bool PopString(out string value)
        {
            SkipMeaningless();
            if (m_pos >= m_statement.Length)
            {
                value = string.Empty;
                return false;
            }
            StringBuilder sb = new StringBuilder();
            if (m_statement[m_pos] == '"')
            {
                m_pos++;
                while (m_pos < m_statement.Length && m_statement[m_pos] != '"')
                {
                    sb.Append(m_statement[m_pos++]);
                }
                if (m_pos < m_statement.Length)
                {
                    m_pos++;
                }
            }
            else
            {
                while (m_pos < m_statement.Length && !char.IsWhiteSpace(m_statement[m_pos]))
                {
                    sb.Append(m_statement[m_pos++]);
                }
            }
            value = sb.ToString();
            return true;
        }

        /// <summary>
        /// The rest of the statement, trimmed.
        /// </summary>
        public string PopText()
        {
            SkipMeaningless();
            string text = m_pos < m_statement.Length ? m_statement.Substring(m_pos).Trim() : string.Empty;
            m_pos = m_statement.Length;
            return text;
        }

        /// <summary>
        /// The next word as an integer; value is left unchanged when it is missing or not a number.
        /// </summary>
        public bool PopInteger(ref int value)
        {
            int start = m_pos;
            string word;
            int parsed;
            if (PopString(out word) && int.TryParse(word, out parsed))
            {
                value = parsed;
                return true;
            }
            m_pos = start;
            return false;
        }

        /// <summary>
        /// The next word as an unsigned number, 0 when missing or not a number.
        /// </summary>
        public bool PopUnsigned(out uint value)
        {
            int start = m_pos;
            string word;
            if (PopString(out word) && uint.TryParse(word, out value))
            {
                return true;
            }
            m_pos = start;
            value = 0;
            return false;
        }
    }
}
