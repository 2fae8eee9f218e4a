/*
 * Describes a housing type named "Example housing". It lists no module types, so NumberOfSlots is
 * 0, and ValidHousingConfigurations is a new empty list on each read.
 */
using System.Collections;
using System.Drawing;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using System;
using System.Linq;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.CDS
{
    /// <summary>
    /// For simplicity only one housing type for Protection, Measurement and Communication
    /// </summary>
    internal class HousingType : CDSTypeDescriptor, IHousingType
    {
        /// <summary>
        /// The icon file is read only on the first read of FrontBitmap or RearBitmap, and both
        /// return that same Bitmap. A failure while loading is cached by Lazy and rethrown on later
        /// reads.
        /// </summary>
        private readonly Lazy<Bitmap> _pic = new Lazy<Bitmap>(() => new Bitmap(PCMUtils.GetFileLocation("emax2.ico")));
        private const string HOUSING_TYPE_NAME = "Example housing";
        public HousingType(IPCMCDSTypeData cdsTypeData): base(cdsTypeData, HOUSING_TYPE_NAME)
        {
        }

        public Bitmap FrontBitmap
        {
            get { return _pic.Value; }
        }

        public bool IsContiguous { get { return false; } }
        public IHardwareModuleType[] ModuleTypes { get { return Enumerable.Empty<IHardwareModuleType>().ToArray(); } }
        public int NumberOfSlots { get { return ModuleTypes.Length; } }

        public Bitmap RearBitmap
        {
            get { return _pic.Value; }
        }

        public ArrayList ValidHousingConfigurations { get { return new ArrayList(); } }
    }
}
