// Stand-in for the Chartboost SDK's CBLocation: a named ad placement, equal to any other of the
// same name.
namespace ChartboostSDK
{
    public sealed class CBLocation
    {
        private readonly string name;

        private CBLocation(string name) { this.name = name; }

        public static CBLocation locationFromName(string name) { return new CBLocation(name); }

        public override bool Equals(object other) { return other is CBLocation location && location.name == name; }

        public override int GetHashCode() { return name.GetHashCode(); }

        public override string ToString() { return name; }
    }
}
