/*
 * Reports SCL capabilities through one shared instance. SCL editions "1" and "2" and IEC 61850
 * editions 1 and 2 are supported. The report-client and sampled-value limits are null, meaning
 * unknown, for every access point.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.SCL
{
    internal class SCLCapabilityTypeData : ISCLCapabilityTypeData
    {
        private const string SCL_EDITION_1 = "1";
        private const string SCL_EDITION_2 = "2";

        private static readonly SCLCapabilityTypeData _instance;

        public static SCLCapabilityTypeData Instance => _instance;

        /// <summary>
        /// Each list is built on first request, and the same list object is then returned to every
        /// caller, so a caller that changes it changes what later callers see.
        /// </summary>
        private readonly Lazy<List<string>> _supportedSCLVersions = new Lazy<List<string>>(() =>
            new List<string> { SCL_EDITION_1, SCL_EDITION_2 });

        private readonly Lazy<List<IEC61850Version>> _supportedIEC61850Versions = new Lazy<List<IEC61850Version>>(() =>
            new List<IEC61850Version>
            {
                IEC61850Version.Edition1,
                IEC61850Version.Edition2
            });

        static SCLCapabilityTypeData()
        {
            // The static constructor runs once, before first use, so every caller gets this same
            // instance.
            _instance = new SCLCapabilityTypeData();
        }

        private SCLCapabilityTypeData()
        {
        }

        public uint? GetMaxReportClients(string accessPoint) => null;
        public uint? GetMaxSmvIdLength(string accessPoint) => null;
        public uint? GetMinSmvIdLength(string accessPoint) => null;
        public ServerClientCapability? GetSmvCapability(string accessPoint) => null;

        public List<string> GetSupportedSCLEditions(IPCMNavigatorStructureObject iedNso)
            => _supportedSCLVersions.Value;

        public List<IEC61850Version> GetSupportedIEC61850Editions(IPCMNavigatorStructureObject iedNso)
            => _supportedIEC61850Versions.Value;
    }
}
