/*
 * Tests the AD helper against an in-memory directory of two controllers and two users. It covers
 * controller choice with and without DcName, UPN and mail lookup, resets by UPN or mail followed
 * by a login, and how failures surface. The constructor rebuilds that state before each test, so
 * no test sees another's reset password.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using DesktopSSPR;
using Xunit;

namespace Security.Tests
{
    // Every test of this class sets AD.DcName and the stand-in domain, which are static: they stay in one class.
    public class ADTests
    {
        /// <summary>
        /// admin supplies the credentials passed to every lookup and reset; only jdoe carries a UPN
        /// and mail, so those calls resolve to it.
        /// </summary>
        public ADTests()
        {
            AD.DcName = null;
            InMemoryDomain.ControllerNames.Clear();
            InMemoryDomain.ControllerNames.Add("dc1.example.local");
            InMemoryDomain.ControllerNames.Add("dc2.example.local");
            InMemoryDomain.Users.Clear();
            var admin = new DirectoryUser { Password = "Admin#1" };
            admin.Attributes["samaccountname"] = "admin";
            var user = new DirectoryUser { Password = "Old#Pass1" };
            user.Attributes["samaccountname"] = "jdoe";
            user.Attributes["userprincipalname"] = "jdoe@example.local";
            user.Attributes["mail"] = "john.doe@example.com";
            InMemoryDomain.Users.Add(admin);
            InMemoryDomain.Users.Add(user);
        }

        [Fact]
        public void FindsAControllerOrUsesDcName()
        {
            // With DcName null the first listed controller is expected; an empty list must throw
            // rather than return null.
            Assert.Equal("dc1.example.local", AD.GetCurrentDomain());

            AD.DcName = "dc2.example.local";
            Assert.Equal("dc2.example.local", AD.GetCurrentDomain());

            AD.DcName = null;
            InMemoryDomain.ControllerNames.Clear();
            Assert.Throws<ActiveDirectoryObjectNotFoundException>(() => AD.GetCurrentDomain());
        }

        [Fact]
        public void GetsUpnAndMail()
        {
            // The account is given as JDOE, so samaccountname must match regardless of case.
            Assert.Equal("jdoe@example.local", AD.GetUpn("JDOE", "admin", "Admin#1"));
            Assert.Equal("john.doe@example.com", AD.GetMail("jdoe", "admin", "Admin#1"));
        }

        [Fact]
        public void ResetsByUpnThenAuthenticates()
        {
            AD.SetPasswordByUpn("jdoe@example.local", "New#Pass2", "admin", "Admin#1");

            Assert.True(AD.Authenticate("jdoe", "New#Pass2"));
        }

        [Fact]
        public void ResetsByMailThenAuthenticates()
        {
            AD.SetPasswordByMail("john.doe@example.com", "New#Pass3", "admin", "Admin#1");

            Assert.True(AD.Authenticate("jdoe", "New#Pass3"));
        }

        [Fact]
        public void AuthenticateWithAWrongPasswordThrows()
        {
            // A rejected password is reported by a COMException, not by returning false.
            Assert.Throws<COMException>(() => AD.Authenticate("jdoe", "Wrong#1"));
        }

        [Fact]
        public void ResetOfAnUnknownUserIsLogged()
        {
            // Record.Exception swallows whatever the reset throws, so only the last line SimpleLog
            // appended beside the test binary is checked.
            Record.Exception(() => AD.SetPasswordByUpn("nobody@example.local", "New#Pass2", "admin", "Admin#1"));

            string log = Path.Combine(AppContext.BaseDirectory, "SimpleLog.log");
            Assert.EndsWith("upn:nobody@example.local user not found!", File.ReadAllLines(log).Last());
        }
    }
}
