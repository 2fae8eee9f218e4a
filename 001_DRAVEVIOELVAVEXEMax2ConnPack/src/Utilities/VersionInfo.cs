/*
 * Holds the assembly version as parts joined into "1.0.0.16288", parsed once into a Version
 * object.
 */
using System;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities
{
    public static class VersionInfo
    {
        public const string MAJOR = "1";
        public const string MINOR = "0";
        public const string BUILD = "0";
        public const string REVISION = "16288";

        public const string VERSION = MAJOR + "." + MINOR + "." + BUILD + "." + REVISION;
        public static readonly Version Version = new Version(VERSION);
    }
}
