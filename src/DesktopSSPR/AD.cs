/*
 * Resets Active Directory passwords and reads user attributes over LDAP. Each public operation
 * first calls GetCurrentDomain, which picks a reachable domain controller and caches its name in
 * DcName, so later calls skip discovery. The operation then binds to that controller with the
 * supplied credentials. It searches with an equality filter whose value goes through
 * EscapeLdapValue, and acts on the first match: it either invokes SetPassword on it or reads its
 * userprincipalname or mail attribute.
 */
using System.DirectoryServices;
using System.Linq;

namespace DesktopSSPR
{
    class AD
    {
        /// <summary>
        /// Cached controller host name, shared by all calls in the process. GetCurrentDomain fills
        /// it on first success. A non-empty value set from outside is used as-is, and discovery is
        /// skipped.
        /// </summary>
        public static string DcName;
        /// <summary>
        /// Looks up the user by userprincipalname under the admin credentials, then resets the
        /// password through the ADSI SetPassword method, which needs no old password.
        /// </summary>
        public static void SetPasswordByUpn(string upn, string newPassword, string adminUsername, string adminPassword)
        {
            var dn = GetCurrentDomain();
            using (var dirEntry = new DirectoryEntry($"LDAP://{dn}",
                              adminUsername,
                              adminPassword))
            {
                using (var searcher = new DirectorySearcher(dirEntry))
                {
                    // For example, an upn of "a*b@x" becomes the filter
                    // "(&(userprincipalname=a\2ab@x))", so the star is matched literally rather
                    // than as a wildcard.
                    searcher.Filter = $"(&(userprincipalname={EscapeLdapValue(upn)}))";
                    var result = searcher.FindOne();
                    if (result == null)
                        SimpleLog.Write($"upn:{upn} user not found!", null);

                    var userEntry = result.GetDirectoryEntry();
                    // Invoke calls the native ADSI method by name, passing the new password as its
                    // single argument.
                    userEntry.Invoke("SetPassword", new object[] { newPassword });
                    userEntry.Close();
                }
            }

        }


        /// <summary>
        /// Same reset flow as SetPasswordByUpn, but the user is matched on the mail attribute.
        /// </summary>
        public static void SetPasswordByMail(string mail, string newPassword, string adminUsername, string adminPassword)
        {
            var dn = GetCurrentDomain();
            using (var dirEntry = new DirectoryEntry($"LDAP://{dn}",
              adminUsername,
              adminPassword))
            {

                using (var searcher = new DirectorySearcher(dirEntry))
                {
                    searcher.Filter = $"(&(mail={EscapeLdapValue(mail)}))";
                    var result = searcher.FindOne();
                    if (result == null)
                        SimpleLog.Write($"mail:{mail} user not found!", null);

                    var userEntry = result?.GetDirectoryEntry();
                    if (userEntry == null)
                        SimpleLog.Write($"DirectoryEntry user not found!");
                    userEntry.Invoke("SetPassword", new object[] { newPassword });
                    userEntry.Close();
                }
            }
        }


        public static string GetCurrentDomain()
        {



            if (!string.IsNullOrEmpty(DcName))
                return DcName;



            // Controllers are enumerated from the domain of the current process's security
            // context, not from any credentials passed to the other methods.
            System.DirectoryServices.ActiveDirectory.Domain domain = System.DirectoryServices.ActiveDirectory.Domain.GetCurrentDomain();
            System.DirectoryServices.ActiveDirectory.DomainControllerCollection dcs = domain.DomainControllers;
            foreach (System.DirectoryServices.ActiveDirectory.DomainController dc in dcs)
            {
                bool directoryExists = false;
                // Exists can throw for an unreachable or refusing controller; the empty catch
                // treats that as absent so the loop moves on to the next one.
                try
                {

                    directoryExists = System.DirectoryServices.DirectoryEntry.Exists("LDAP://" + dc.Name);

                }
                catch
                {

                }

                if (directoryExists)
                {
                    // The first controller that answers wins, in the order the collection yields
                    // them, and it stays cached for later calls.
                    DcName = dc.Name;
                    SimpleLog.Write("CurrentDomain:" + DcName);
                    return DcName;
                }

            }
            // Reached when the collection is empty or no controller answered.
            throw new System.DirectoryServices.ActiveDirectory.ActiveDirectoryObjectNotFoundException(
                       "No domain controller found!");
        }

        /// <summary>
        /// The filter parameter names the attribute to match. For example, filter "mail" with value
        /// "j@x" searches "(&amp;(mail=j@x))". The result is null when nothing matches or the
        /// attribute is unset.
        /// </summary>
        public static string GetUpn(string samAccountName, string adminUsername, string adminPassword, string filter = "samaccountname")
        {
            var dn = GetCurrentDomain();
            using (var dirEntry = new DirectoryEntry($"LDAP://{dn}", adminUsername, adminPassword))
            {

                using (var searcher = new DirectorySearcher(dirEntry))
                {
                    searcher.Filter = $"(&({filter}={EscapeLdapValue(samAccountName)}))";
                    var result = searcher.FindOne();
                    return result?.GetDirectoryEntry()?.Properties?["userprincipalname"]?.Value?.ToString();
                }
            }
        }

        /// <summary>
        /// Mirrors GetUpn but returns the mail attribute of the first match.
        /// </summary>
        public static string GetMail(string samAccountName, string adminUsername, string adminPassword, string filter = "samaccountname")
        {
            var dn = GetCurrentDomain();
            using (var dirEntry = new DirectoryEntry($"LDAP://{dn}", adminUsername, adminPassword))
            {

                using (var searcher = new DirectorySearcher(dirEntry))
                {
                    searcher.Filter = $"(&({filter}={EscapeLdapValue(samAccountName)}))";
                    var result = searcher.FindOne();
                    return result?.GetDirectoryEntry()?.Properties?["mail"]?.Value?.ToString();
                }
            }
        }

        /// <summary>
        /// Binds with the user's own credentials; the bind happens lazily, so a rejected login
        /// surfaces as an exception from FindOne rather than as a return value.
        /// </summary>
        public static bool Authenticate(string username, string password)
        {
            var dn = GetCurrentDomain();

            using (var dirEntry = new DirectoryEntry($"LDAP://{dn}",
                              username,
                              password))
            {


                using (var searcher = new DirectorySearcher(dirEntry))
                {
                    searcher.Filter = $"(&(samaccountname={EscapeLdapValue(username)}))";
                    var result = searcher.FindOne();

                    return true;
                }
            }
        }

        /// <summary>
        /// Replaces backslash, star, parentheses and NUL with a backslash plus two hex digits. For
        /// example, "a(b)" becomes "a\28b\29". Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeLdapValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            var escaped = new System.Text.StringBuilder(value.Length);
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '\\':
                        escaped.Append(@"\5c");
                        break;
                    case '*':
                        escaped.Append(@"\2a");
                        break;
                    case '(':
                        escaped.Append(@"\28");
                        break;
                    case ')':
                        escaped.Append(@"\29");
                        break;
                    case '\0':
                        escaped.Append(@"\00");
                        break;
                    default:
                        escaped.Append(ch);
                        break;
                }
            }
            return escaped.ToString();
        }



    }
}
