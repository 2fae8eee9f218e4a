using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using System;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.CDS
{
    /// <summary>
    /// Base of all descriptors. Identity comes from the subclass's full name together with the
    /// internal name, so two subclasses can reuse a name without their ids clashing.
    /// </summary>
    internal abstract class CDSTypeDescriptor : ICDSTypeDescriptor
    {
        private readonly IPCMCDSTypeData _cdsTypeData;
        
        private Guid? _typeObjectId;

        /// <summary>
        /// Parameter constructor for the PCM CDS targets provided via IDS.
        /// </summary>
        /// <param name="cdsTypeData">IPCMCDSTypeData object linked to the IDS containing the standard enumeration lists.</param>
        /// <param name="name">Internal PCM CDS name. Not to be confused with the name visible in PCM CDS.</param>
        protected CDSTypeDescriptor(IPCMCDSTypeData cdsTypeData, string name)
        {
            cdsTypeData.ThrowIfNull("cdsTypeData");
            name.ThrowIfNull("name");

            _cdsTypeData = cdsTypeData;
            EnumElement = CDSUtils.MakeEnumElement(GetType(), name);
            Description = string.Empty;
        }

        public EnumElement EnumElement { get; private set; }
        /// <summary>
        /// The index is string.GetHashCode of the tag. On .NET Framework that value can vary
        /// between 32-bit and 64-bit processes, so it should not be stored where it must stay the
        /// same across processes.
        /// </summary>
        public int Type { get { return EnumElement.Index; } }
        public string Description { get; set; }
        public string InternalTypeName { get; set; }
        public bool IsNameEditable { get; set; }
        public string Name { get { return EnumElement.Value; } }
        public IPCMCDSTypeData TypeData { get { return _cdsTypeData; } }
        
        /// <summary>
        /// Type guid = Type.id.
        /// However, we want to be allowed to change the guid sometimes, in which case the setter is used.
        /// </summary>
        public Guid TypeObjectId
        {
            // Uses the derived Guid until a value is set. After that the set value is kept, and
            // the enum element's id stays as it was.
            get { return _typeObjectId != null ? _typeObjectId.Value : EnumElement.Id; }
            set { _typeObjectId = value; }
        }

        public override string ToString()
        {
            // Example: name "Fb" with internal name "file:path" gives "Fb [file:path]".
            return string.IsNullOrEmpty(InternalTypeName) ? Name : string.Format("{0} [{1}]", Name, InternalTypeName);
        }
    }
}
