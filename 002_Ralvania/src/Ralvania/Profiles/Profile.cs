namespace Ralvania.Profiles
{
    public interface IProfile
    {
        string Id { get; }
    }

    /// <summary>
    /// A player profile: the id names its save file, the name is for display.
    /// </summary>
    public class Profile : IProfile
    {
        public Profile(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }

        public override string ToString()
        {
            return Name + " (" + Id + ")";
        }
    }
}
