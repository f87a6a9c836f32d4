// Stand-in for System.Management (WMI), which Mono does not implement. It answers WMI queries from a
// repository XML file of hosts: the path comes from the environment variable WMI_REPOSITORY, or is
// SampleRepository.xml beside this assembly. Only the members the add-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace System.Management
{
    public enum ImpersonationLevel { Default = 0, Anonymous = 1, Identify = 2, Impersonate = 3, Delegate = 4 }
    public enum AuthenticationLevel { Default = 0, None = 1, Connect = 2, Call = 3, Packet = 4, PacketIntegrity = 5, PacketPrivacy = 6, Unchanged = -1 }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ConnectionOptions
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public ImpersonationLevel Impersonation { get; set; }
        public AuthenticationLevel Authentication { get; set; }
        public bool EnablePrivileges { get; set; }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string query) { QueryString = query; }
        public string QueryString { get; set; }
    }

    public class ManagementScope
    {
        internal XmlElement Host;

        public ManagementScope(string path, ConnectionOptions options)
        {
            Path = path;
            Options = options ?? new ConnectionOptions();
        }

        public string Path { get; private set; }
        public ConnectionOptions Options { get; set; }

        public void Connect()
        {
            // Only \ROOT\CIMV2 counts as local; a path naming . or localhost is handled as a
            // remote host of that name and must be in the repository, whereas WMI connects locally
            // for both.
            Match remote = Regex.Match(Path, @"^\\\\([^\\]+)\\root\\cimv2$", RegexOptions.IgnoreCase);
            bool local = string.Compare(Path, @"\ROOT\CIMV2", StringComparison.OrdinalIgnoreCase) == 0;
            if (!remote.Success && !local)
                throw new ManagementException("Invalid namespace ");
            string hostName = local ? Environment.MachineName : remote.Groups[1].Value;
            XmlDocument repository = new XmlDocument();
            string file = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
            if (string.IsNullOrEmpty(file))
                file = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(ManagementScope).Assembly.Location), "SampleRepository.xml");
            repository.Load(file);
            XmlElement host = null;
            foreach (XmlElement candidate in repository.DocumentElement.SelectNodes("Host"))
                if (string.Compare(candidate.GetAttribute("Name"), hostName, StringComparison.OrdinalIgnoreCase) == 0)
                    host = candidate;
            if (host == null)
                throw new ManagementException("The RPC server is unavailable. (Exception from HRESULT: 0x800706BA)");
            // Credentials are checked only for remote hosts whose entry has a User; WMI refuses
            // credentials on local connections, while this stub ignores them.
            if (!local && host.HasAttribute("User") &&
                (Options.Username != host.GetAttribute("User") || Options.Password != host.GetAttribute("Password")))
                throw new UnauthorizedAccessException("Access is denied. (Exception from HRESULT: 0x80070005 (E_ACCESSDENIED))");
            Host = host;
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly ManagementScope scope;
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.scope = scope;
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            if (scope == null || scope.Host == null)
                throw new ManagementException("Not connected");
            // Only SELECT … FROM class [WHERE …] parses; ASSOCIATORS OF and REFERENCES OF queries,
            // which WMI accepts, give Invalid query.
            Match m = Regex.Match(query.QueryString, @"^\s*select\s+(.+?)\s+from\s+(\w+)\s*(?:where\s+(.*))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success)
                throw new ManagementException("Invalid query ");
            List<string> columns = new List<string>();
            foreach (string column in m.Groups[1].Value.Split(','))
                columns.Add(column.Trim());
            WqlCondition condition = m.Groups[3].Success ? new WqlCondition(m.Groups[3].Value) : null;
            List<ManagementObject> result = new List<ManagementObject>();
            foreach (XmlElement instance in scope.Host.SelectNodes("Instance"))
            {
                // Only instances whose Class equals the queried name match; WMI also returns
                // instances of derived classes.
                if (string.Compare(instance.GetAttribute("Class"), m.Groups[2].Value, StringComparison.OrdinalIgnoreCase) != 0)
                    continue;
                Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (XmlElement property in instance.SelectNodes("Property"))
                    values[property.GetAttribute("Name")] = ReadValue(property);
                if (condition != null && !condition.Evaluate(values))
                    continue;
                List<PropertyData> selected = new List<PropertyData>();
                foreach (string column in columns.Contains("*") ? new List<string>(values.Keys) : columns)
                {
                    object value;
                    values.TryGetValue(column, out value);
                    selected.Add(new PropertyData(column, value));
                }
                result.Add(new ManagementObject(selected));
            }
            return new ManagementObjectCollection(result);
        }

        public void Dispose() { }

        private static object ReadValue(XmlElement property)
        {
            string text = property.GetAttribute("Value");
            switch (property.GetAttribute("Type"))
            {
                case "String[]":
                    List<string> items = new List<string>();
                    foreach (XmlElement item in property.SelectNodes("Item"))
                        items.Add(item.InnerText);
                    return items.ToArray();
                case "UInt64": return ulong.Parse(text, CultureInfo.InvariantCulture);
                case "UInt32": return uint.Parse(text, CultureInfo.InvariantCulture);
                case "UInt16": return ushort.Parse(text, CultureInfo.InvariantCulture);
                case "Boolean": return bool.Parse(text);
                default: return text;
            }
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> items;
        internal ManagementObjectCollection(List<ManagementObject> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public void Dispose() { }
    }

    public class ManagementObject : IDisposable
    {
        internal ManagementObject(List<PropertyData> properties) { Properties = new PropertyDataCollection(properties); }
        public PropertyDataCollection Properties { get; private set; }
        public void Dispose() { }
    }

    public class PropertyDataCollection : IEnumerable
    {
        private readonly List<PropertyData> items;
        internal PropertyDataCollection(List<PropertyData> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value) { Name = name; Value = value; }
        public string Name { get; private set; }
        public object Value { get; private set; }
    }

    /// <summary>
    /// A WQL where clause: comparisons with =, &lt;&gt;, != and LIKE joined by NOT, AND and OR
    /// (AND binding tighter than OR), with quoted strings, numbers, True and False.
    /// </summary>
    internal class WqlCondition
    {
        private readonly List<string> tokens = new List<string>();
        private int pos;
        private IDictionary<string, object> row;

        public WqlCondition(string text)
        {
            Regex token = new Regex(@"\s*('(?:\\.|[^'\\])*'|<>|!=|<=|>=|[=<>()]|[\w.]+)");
            int at = 0;
            while (at < text.Length)
            {
                Match m = token.Match(text, at);
                if (!m.Success || m.Index != at)
                {
                    if (text.Substring(at).Trim().Length == 0) break;
                    throw new ManagementException("Invalid query ");
                }
                tokens.Add(m.Groups[1].Value);
                at = m.Index + m.Length;
            }
        }

        public bool Evaluate(IDictionary<string, object> values)
        {
            row = values;
            pos = 0;
            bool result = Or();
            if (pos != tokens.Count)
                throw new ManagementException("Invalid query ");
            return result;
        }

        private bool Is(string word)
        {
            return pos < tokens.Count && string.Compare(tokens[pos], word, StringComparison.OrdinalIgnoreCase) == 0;
        }

        private bool Or()
        {
            bool value = And();
            while (Is("OR")) { pos++; value = And() | value; }
            return value;
        }

        private bool And()
        {
            bool value = Not();
            while (Is("AND")) { pos++; value = Not() & value; }
            return value;
        }

        private bool Not()
        {
            if (Is("NOT")) { pos++; return !Not(); }
            if (Is("("))
            {
                pos++;
                bool inner = Or();
                if (!Is(")")) throw new ManagementException("Invalid query ");
                pos++;
                return inner;
            }
            if (pos + 3 > tokens.Count)
                throw new ManagementException("Invalid query ");
            string name = tokens[pos++];
            string op = tokens[pos++].ToUpperInvariant();
            string literal = tokens[pos++];
            object actual;
            row.TryGetValue(name, out actual);
            string left = actual == null ? null : Convert.ToString(actual, CultureInfo.InvariantCulture);
            string right = literal.StartsWith("'") ? Regex.Replace(literal.Substring(1, literal.Length - 2), @"\\(.)", "$1") : literal;
            // The tokenizer accepts <, >, <= and >=, but only =, <>, != and LIKE are evaluated;
            // the others, and IS NULL, end in Invalid query, where WQL supports them.
            switch (op)
            {
                case "=": return left != null && string.Compare(left, right, StringComparison.OrdinalIgnoreCase) == 0;
                case "<>": case "!=": return left != null && string.Compare(left, right, StringComparison.OrdinalIgnoreCase) != 0;
                case "LIKE":
                    // WQL's [ ] character ranges are escaped here, so they match only themselves.
                    string pattern = "^" + Regex.Escape(right).Replace("%", ".*").Replace("_", ".") + "$";
                    return left != null && Regex.IsMatch(left, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                default: throw new ManagementException("Invalid query ");
            }
        }
    }
}
