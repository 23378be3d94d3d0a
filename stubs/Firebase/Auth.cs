// Stand-in for Firebase.Auth: email accounts of a local user, kept in a file under
// Application.persistentDataPath (firebase-auth.json). Creating an account gives it a generated
// UserId; signing in succeeds for a known email and password and fails otherwise. Nothing goes over
// the network. Written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace Firebase.Auth
{
    public class FirebaseUser
    {
        internal FirebaseUser(string userId) { UserId = userId; }

        public string UserId { get; private set; }
        /// <summary>
        /// Always empty in this stub; Firebase returns the name set on the user's profile.
        /// </summary>
        public string DisplayName { get { return string.Empty; } }
    }

    public class FirebaseAuth
    {
        class Account
        {
            public string password;
            public string userId;
        }

        static readonly FirebaseAuth defaultInstance = new FirebaseAuth();

        public static FirebaseAuth DefaultInstance { get { return defaultInstance; } }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "firebase-auth.json"); } }

        static Dictionary<string, Account> Load()
        {
            if (!File.Exists(FilePath)) return new Dictionary<string, Account>();
            return JsonConvert.DeserializeObject<Dictionary<string, Account>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, Account>();
        }

        public Task<FirebaseUser> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            Account account;
            if (!Load().TryGetValue(email, out account))
                return Task.FromException<FirebaseUser>(new InvalidOperationException("There is no user record corresponding to this identifier."));
            if (account.password != password)
                return Task.FromException<FirebaseUser>(new InvalidOperationException("The password is invalid."));
            return Task.FromResult(new FirebaseUser(account.userId));
        }

        /// <summary>
        /// This stub accepts any email string and any password; Firebase rejects a malformed email
        /// and a password shorter than six characters, and it reports failures as FirebaseException
        /// rather than InvalidOperationException.
        /// </summary>
        public Task<FirebaseUser> CreateUserWithEmailAndPasswordAsync(string email, string password)
        {
            Dictionary<string, Account> accounts = Load();
            if (accounts.ContainsKey(email))
                return Task.FromException<FirebaseUser>(new InvalidOperationException("The email address is already in use by another account."));
            Account account = new Account { password = password, userId = Guid.NewGuid().ToString("N").Substring(0, 28) };
            accounts[email] = account;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(accounts, Formatting.Indented));
            return Task.FromResult(new FirebaseUser(account.userId));
        }
    }
}
