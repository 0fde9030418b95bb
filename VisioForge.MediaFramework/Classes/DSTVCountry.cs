/*
 * Pairs a country name with an integer code; ToString returns the name, so lists of these objects
 * display it.
 */
namespace VisioForge.MediaFramework.Classes
{
    public class DSTVCountry
    {
        public DSTVCountry(string name, int code)
        {
            Name = name;
            Code = code;
        }

        public string Name { get; }

        public int Code { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
