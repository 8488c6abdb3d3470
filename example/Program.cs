/*
 * Runs one round trip through each encryption helper and prints the NT hash of one password from
 * both hash helpers. It then fills the in-memory directory with one controller and two accounts,
 * and calls DesktopSSPR.AD to look up, change the password of and sign in as one of them. The
 * directory is filled before any AD call, and every lookup passes the admin account's name and
 * password.
 */
using System;
using System.DirectoryServices;
using System.Security.Cryptography;
using DesktopSSPR;
using EncryptionLibrary;
using ObvoVo;

namespace Security.Example
{
    class Program
    {
        static void Main()
        {
            var encDec = new LANLALOREncDec();
            byte[] cipher = encDec.EncryptStringToBytes("Reset my password", "passphrase");
            Console.WriteLine("LANLALOREncDec:    " + encDec.DecryptStringFromBytes(cipher, "passphrase"));

            // Settings is assigned before the Encrypt/Decrypt round trip, so both calls run with
            // the same key and IV.
            Settings.GlobalKey = RandomNumberGenerator.GetBytes(32);
            Settings.DefaultIV = RandomNumberGenerator.GetBytes(16);
            cipher = Encrypt.StringToBytes("Reset my password");
            Console.WriteLine("EncryptionLibrary: " + Decrypt.StringFromBytes(cipher));

            Console.WriteLine("NT hash of \"password\": " + encDec.CreateADHash("password") + " / " + Hash.CreateADHash("password"));

            // The in-memory stand-in domain (stubs/DirectoryServices): one controller, an admin and a user.
            InMemoryDomain.ControllerNames.Add("dc1.example.local");
            var admin = new DirectoryUser { Password = "Admin#1" };
            admin.Attributes["samaccountname"] = "admin";
            var user = new DirectoryUser { Password = "Old#Pass1" };
            user.Attributes["samaccountname"] = "jdoe";
            user.Attributes["userprincipalname"] = "jdoe@example.local";
            user.Attributes["mail"] = "john.doe@example.com";
            InMemoryDomain.Users.Add(admin);
            InMemoryDomain.Users.Add(user);

            Console.WriteLine("Domain controller: " + AD.GetCurrentDomain());
            string upn = AD.GetUpn("jdoe", "admin", "Admin#1");
            Console.WriteLine("UPN:  " + upn);
            Console.WriteLine("Mail: " + AD.GetMail("jdoe", "admin", "Admin#1"));
            // The UPN read back above is what selects the account whose password is changed here.
            AD.SetPasswordByUpn(upn, "New#Pass2", "admin", "Admin#1");
            Console.WriteLine("Authenticated with the new password: " + AD.Authenticate("jdoe", "New#Pass2"));
        }
    }
}
