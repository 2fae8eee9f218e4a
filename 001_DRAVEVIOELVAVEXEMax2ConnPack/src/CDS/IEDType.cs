/*
 * Describes the IED type named "Example IED". Its picture is loaded from emax2.ico only when
 * IedBitmap is first read, and each IEDType instance loads its own copy.
 */
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using System;
using System.Drawing;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.CDS
{
    internal class IEDType : CDSTypeDescriptor, IIEDType
    {
        private readonly Lazy<Bitmap> _pic = new Lazy<Bitmap>(() => new Bitmap(PCMUtils.GetFileLocation("emax2.ico")));
        
        private const string IED_TYPE_NAME = "Example IED";

        public IEDType(IPCMCDSTypeData cdsTypeData): base(cdsTypeData, IED_TYPE_NAME)
        {
        }

        public Bitmap IedBitmap { get { return _pic.Value; } }
    }
}
