/// <summary>
/// Holds a user's id, name, surname and avatar address as settable strings, all set through the
/// constructor.
/// </summary>
public class User
{
    public User(string id, string name, string surname, string avatarUrl) {
        Id = id;
        Name = name;
        Surname = surname;
        AvatarUrl = avatarUrl;
    }

    public string Id { get; set; }
    public string Name { get; set; }
    public string Surname { get; set; }
    public string AvatarUrl { get; set; }
}
