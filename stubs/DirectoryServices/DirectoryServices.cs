// Stand-in for Windows' System.DirectoryServices and the Active Directory domain it talks to,
// which can't run on Linux. It holds one in-memory domain: the caller fills InMemoryDomain's
// controller names and users. Only the members that DesktopSSPR.AD calls are here.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace System.DirectoryServices
{
    public static class InMemoryDomain
    {
        public static List<string> ControllerNames = new List<string>();

        public static List<DirectoryUser> Users = new List<DirectoryUser>();
    }

    public class DirectoryUser
    {
        public Dictionary<string, string> Attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string Password;

        internal bool Has(string attribute, string value)
        {
            string own;
            return value != null && Attributes.TryGetValue(attribute, out own)
                && string.Equals(own, value, StringComparison.OrdinalIgnoreCase);
        }
    }

    public class DirectoryEntry : IDisposable
    {
        private readonly DirectoryUser user;

        public DirectoryEntry(string path, string username, string password)
        {
            Path = path;
            Username = username;
            Password = password;
        }

        internal DirectoryEntry(DirectoryUser user)
        {
            this.user = user;
            Properties = new PropertyCollection(user.Attributes);
        }

        internal string Path { get; private set; }

        internal string Username { get; private set; }

        internal string Password { get; private set; }

        public PropertyCollection Properties { get; private set; }

        public static bool Exists(string path)
        {
            return InMemoryDomain.ControllerNames.Exists(name => "LDAP://" + name == path);
        }

        public object Invoke(string methodName, params object[] args)
        {
            // Only SetPassword is handled, and only on entries that come from a search result; the
            // real Invoke calls any ADSI method by name.
            if (methodName != "SetPassword" || user == null)
                throw new NotSupportedException(methodName);
            user.Password = (string)args[0];
            return null;
        }

        /// <summary>
        /// Close and Dispose do nothing here, while the real class releases its underlying
        /// directory object.
        /// </summary>
        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }

    public class PropertyCollection
    {
        private readonly Dictionary<string, string> attributes;

        internal PropertyCollection(Dictionary<string, string> attributes)
        {
            this.attributes = attributes;
        }

        public PropertyValueCollection this[string propertyName]
        {
            get
            {
                string value;
                attributes.TryGetValue(propertyName, out value);
                return new PropertyValueCollection(value);
            }
        }
    }

    public class PropertyValueCollection
    {
        internal PropertyValueCollection(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    public class DirectorySearcher : IDisposable
    {
        private readonly DirectoryEntry searchRoot;

        public DirectorySearcher(DirectoryEntry searchRoot)
        {
            this.searchRoot = searchRoot;
        }

        public string Filter { get; set; }

        public SearchResult FindOne()
        {
            if (!DirectoryEntry.Exists(searchRoot.Path))
                throw new COMException("The server is not operational.");
            bool bound = InMemoryDomain.Users.Exists(user => user.Password == searchRoot.Password
                && (user.Has("samaccountname", searchRoot.Username) || user.Has("userprincipalname", searchRoot.Username)));
            if (!bound)
                throw new COMException("The user name or password is incorrect.");

            // The filter reads (&(attribute=value)).
            string condition = Filter.Substring(3, Filter.Length - 5);
            // Only a single equality condition is parsed here, while the real searcher sends the
            // whole LDAP filter to the server.
            int equals = condition.IndexOf('=');
            string attribute = condition.Substring(0, equals);
            string value = Unescape(condition.Substring(equals + 1));
            DirectoryUser found = InMemoryDomain.Users.Find(user => user.Has(attribute, value));
            return found == null ? null : new SearchResult(found);
        }

        private static string Unescape(string value)
        {
            var text = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\')
                {
                    text.Append((char)Convert.ToInt32(value.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                {
                    text.Append(value[i]);
                }
            }
            return text.ToString();
        }

        public void Dispose()
        {
        }
    }

    public class SearchResult
    {
        private readonly DirectoryUser user;

        internal SearchResult(DirectoryUser user)
        {
            this.user = user;
        }

        public DirectoryEntry GetDirectoryEntry()
        {
            return new DirectoryEntry(user);
        }
    }
}

namespace System.DirectoryServices.ActiveDirectory
{
    public class Domain
    {
        private Domain()
        {
            DomainControllers = new DomainControllerCollection();
        }

        public DomainControllerCollection DomainControllers { get; private set; }

        /// <summary>
        /// The domain is built from InMemoryDomain.ControllerNames, and no exception is thrown even
        /// when that list is empty; the real method throws ActiveDirectoryObjectNotFoundException
        /// when the machine is not in a domain.
        /// </summary>
        public static Domain GetCurrentDomain()
        {
            var domain = new Domain();
            foreach (string name in InMemoryDomain.ControllerNames)
                domain.DomainControllers.Add(new DomainController(name));
            return domain;
        }
    }

    public class DomainControllerCollection : List<DomainController>
    {
    }

    public class DomainController
    {
        internal DomainController(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class ActiveDirectoryObjectNotFoundException : Exception
    {
        public ActiveDirectoryObjectNotFoundException(string message) : base(message)
        {
        }
    }
}
