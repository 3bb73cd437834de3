// Stand-in for Google Play Games for Unity (GooglePlayGames), as this game calls it: signs in the machine's user.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();
        readonly LocalUser user = new LocalUser();

        public static PlayGamesPlatform Instance { get { return instance; } }
        public ILocalUser localUser { get { return user; } }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = instance;
            return instance;
        }

        public void SignOut() { user.SignOut(); }
    }
}
