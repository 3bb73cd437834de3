// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms), as this game calls it: signs in the machine's user.
using System;
using System.Text;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active;
        /// <summary>
        /// Unlike Unity, which picks the platform's own social service by default (Game Center on
        /// iOS), this stub always starts with the Local platform.
        /// </summary>
        public static ISocialPlatform Active { get { return active ??= new Local(); } set { active = value; } }
        public static ILocalUser localUser { get { return Active.localUser; } }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    // The account of the machine's user: name from Environment.UserName, id derived from it; Authenticate always succeeds.
    public class LocalUser : ILocalUser
    {
        volatile bool signedIn;
        public string userName { get { string n = Environment.UserName; return string.IsNullOrEmpty(n) ? "player" : n; } }
        public string id
        {
            get
            {
                ulong h = 14695981039346656037UL;
                foreach (byte b in Encoding.UTF8.GetBytes(userName)) { h ^= b; h *= 1099511628211UL; }
                return "g" + h.ToString("D20");
            }
        }
        public bool authenticated { get { return signedIn; } }
        public void Authenticate(Action<bool> callback) { signedIn = true; callback?.Invoke(true); }
        public void SignOut() { signedIn = false; }
    }

    public class Local : ISocialPlatform
    {
        readonly LocalUser user = new LocalUser();
        public ILocalUser localUser { get { return user; } }
    }
}
