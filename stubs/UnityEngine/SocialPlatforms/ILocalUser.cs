// Stands in for UnityEngine.SocialPlatforms (ILocalUser, IUserProfile, UserState): the signed-in player's profile.
namespace UnityEngine.SocialPlatforms
{
    public enum UserState
    {
        Online,
        OnlineAndAway,
        OnlineAndBusy,
        Offline,
        Playing,
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        UserState state { get; }
    }

    public interface ILocalUser : IUserProfile
    {
    }
}
