// A stand-in for the MongoDBMigrations package: the version a migration is ordered and recorded by.
using System;

namespace MongoDBMigrations
{
    public class Version : IComparable<Version>
    {
        public int Major { get; }
        public int Minor { get; }
        public int Revision { get; }

        public Version(int major, int minor, int revision)
        {
            Major = major;
            Minor = minor;
            Revision = revision;
        }

        public int CompareTo(Version other)
        {
            int result = Major.CompareTo(other.Major);
            if (result == 0)
                result = Minor.CompareTo(other.Minor);
            if (result == 0)
                result = Revision.CompareTo(other.Revision);
            return result;
        }

        public override string ToString()
        {
            return $"{Major}.{Minor}.{Revision}";
        }
    }
}
