/*
 * Forwards sign-in and sign-out to SocialManager and holds the current User, which AuthFacebook
 * replaces with one built from the fields it is given.
 */
using WelbeVel.SocialPlatforms;

public class AuthenticateUser : WelbeVel.Singleton<AuthenticateUser> {
    public PluginFacebook Facebook;
    public User user;

    protected override void Ini() {
        Facebook = new PluginFacebook();
    }

    public void LoginIn() {
        SocialManager.SignIn();
    }

    public void SignOut() {
        SocialManager.SignOut();
    }

    public void AuthFacebook(string uid,
        string firstName, string lastName, string avatar) {

        user = new User(uid, firstName, lastName, avatar);

        // Each of the four fields is also stored in SecurePlayerPrefs under its own key.
        SecurePlayerPrefs.SetString("FB_id", uid);
        SecurePlayerPrefs.SetString("FB_name", firstName);
        SecurePlayerPrefs.SetString("FB_surname", lastName);
        SecurePlayerPrefs.SetString("FB_avatarUrl", avatar);
    }
}
