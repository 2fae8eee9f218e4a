/*
 * Supplies the CDS type data for one IED. After InitializeTypeData runs, FunctionBlockTypes holds
 * the function block table, and the function category and function type enum lists are derived
 * from it. Housing and IED descriptors are built anew on every read. Their enum elements are
 * hashed from the class name and a fixed name, so repeated reads give equal Guids. Most other enum
 * lists and tables are empty. FunctionBlockTypes stays null until InitializeTypeData sets it, so
 * FunctionCatEnums and FunctionTypeEnums must not be read before that call.
 */
using DRAVEVIO.ELVAVEX.EMax2ConnPack.ConfigurationWizard;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.TypeData;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.IEC61850Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.CDS
{
    internal class CDSTypeData: CancellableTypeDataWithIEDNso, IPCMCDSTypeData_v4
    {
        #region typeNames
        private const string CONNECTION = "Connection";
        #endregion

        /// <summary>
        /// Every empty table property returns this one shared instance, and it is also assigned on
        /// failure, so anything added to it would show up in all of them.
        /// </summary>
        private static readonly Hashtable EMPTY_HASHTABLE = new Hashtable();

        public CDSTypeData(IPCMNavigatorStructureObject iedNso, IProgress<int> progress = null):base(iedNso, progress)
		{
        }

        /// <summary>
        /// Returns true on success and also on cancellation, and false only on other exceptions. On
        /// cancellation or failure FunctionBlockTypes becomes the empty table instead of staying
        /// null, so the enum properties built from it still work.
        /// </summary>
        public bool InitializeTypeData(IPCMNavigatorStructureObject iedNso)
        {
			try
            {
                // The version check runs first, so if it throws, no status is shown and no table
                // is built; the catches below handle its exception.
                ThrowIfUnknownIEC61850Version();
                Wizard.UpdateStatus("Initializing configuration data.");
                FunctionBlockTypes = _createFunctionBlocks();
				return true;
            }
            catch (OperationCanceledException)
            {
                PCMUtils.LogDebug(IEDNso, "CDSTypeData: Cancellation requested.");
                FunctionBlockTypes = EMPTY_HASHTABLE;
                return true;
            }
            catch (Exception e)
            {
                PCMUtils.LogError(IEDNso, e, "Failed to initialize CDS type data.");
                FunctionBlockTypes = EMPTY_HASHTABLE;
				return false;
            }
        }

        /// <summary>
        /// Builds the table from an empty list, so the result has no entries and the function
        /// category and function type enum lists come out empty.
        /// </summary>
        private Hashtable _createFunctionBlocks()
        {
            var fbList = new List<IFunctionBlockType>();
            return _makeTypesHashtable(fbList.ToArray());
        }

        #region IPCMCDSTypeData_v4 Members
        public ITypeEnumList AnalogInputTypeEnums
        {
            get { return TypeEnumList.Empty; }
        }

        public ITypeEnumList ChannelTypeEnums
        {
            get { return TypeEnumList.Empty; }
        }

        public ITypeEnumList ColourTypeEnums
        {
            get { return TypeEnumList.Empty; }
        }

        public ITypeEnumList ConnectionTypeEnums
        {
            // A new list holding one element, hashed from this class's full name plus
            // "Connection".
            get { return new TypeEnumList(CDSUtils.MakeEnumElement(GetType(), CONNECTION)); }
        }

        public ITypeEnumList DataTypeEnums
        {
            get { return TypeEnumList.Empty; }
        }

        public ITypeEnumList DeviceTypeEnums
        {
            // The cast works because IEDType derives from CDSTypeDescriptor; each read builds a
            // new IEDType and wraps its enum element.
            get { return new TypeEnumList(((CDSTypeDescriptor)IEDTypeDescriptor).EnumElement); }
        }

        public ITypeEnumList DisplayFontTypeEnums
        {
            get { return TypeEnumList.Empty; }
        }

        public ITypeEnumList DisplayNodeTypeEnums
        {
            get { return TypeEnumList.Empty; }
        }

        public Hashtable DisplayNodeTypes
        {
            get { return EMPTY_HASHTABLE; }
        }

        public ITypeEnumList DisplayPageTypeEnums
        {
            get { return TypeEnumList.Empty; }
        }

        public ITypeEnumList DisplayTypeEnums
        {
            get { return TypeEnumList.Empty; }
        }

        public Hashtable DisplayTypes
        {
            get { return EMPTY_HASHTABLE; }
        }

        public int ExecutionOrderCapability
        {
            // The namespace prefix is needed because inside this class the bare name
            // ExecutionOrderCapability resolves to this int property.
            get { return CDS.ExecutionOrderCapability.Automatic; }
        }

        public ITypeEnumList FontSizeEnums
        {
            get { return TypeEnumList.Empty; }
        }

        public Hashtable FunctionBlockTypes
        {
            get; 
            private set;
        }

        public ITypeEnumList FunctionCatEnums
        {
			get
            {
                // Distinct removes repeated category names before each becomes an enum element, so
                // two function block types sharing a category yield one entry.
                return new TypeEnumList((from fb in FunctionBlockTypes.Values.Cast<IFunctionBlockType>()
                    select fb.CategoryName).Distinct()
                    .Select(s => CDSUtils.MakeEnumElement(GetType(), s)));
            }
        }

        public ITypeEnumList FunctionTypeEnums
        {
            get { return _getEnumsForTypes(FunctionBlockTypes); }
        }

        public Guid GetSymbolGuid(IFunctionBlockType fbt, ACTSymbolStandard s)
        {
            // Always throws, so callers get NotSupportedException for any type and symbol
            // standard.
            throw new NotSupportedException();
        }

        public Hashtable HardwareModuleTypes
        {
            get { return EMPTY_HASHTABLE; }
        }

        public ITypeEnumList HousingTypeEnums
        {
            get { return _getEnumsForTypes(HousingTypes); }
        }

        public Hashtable HousingTypes
        {
            // A new HousingType and a new one-entry table are built on each read, keyed by the
            // housing's TypeObjectId.
            get { return _makeTypesHashtable(new HousingType(this)); }
        }

        public ITypeEnumList HwModuleGroupEnums
        {
            get { return TypeEnumList.Empty; }
        }

        public ITypeEnumList HwModuleTypeEnums
        {
            get { return TypeEnumList.Empty; }
        }

        public IIEDType IEDTypeDescriptor
        {
            // Returns a new descriptor each time, so setting properties on the result does not
            // change later reads.
            get { return new IEDType(this) {Description = "Example IED", InternalTypeName = "Example IED"}; }
        }

        public ITypeEnumList LEDModeEnums
        {
            get { return TypeEnumList.Empty; }
        }

        public ITypeEnumList LabelPositionTypeEnums
        {
            get { return TypeEnumList.Empty; }
        }

        public ITypeEnumList SignalTypeEnums
        {
            get { return TypeEnumList.Empty; }
        }

        public ITypeEnumList TransformerTypeEnums
        {
            get { return TypeEnumList.Empty; }
        }

        public IEC61850DataType[] TranslateAFLDatatypeTo61850(int AFLDatatype)
        {
            // Returns an empty array whatever AFLDatatype is passed.
            return new IEC61850DataType[] {};
        }

        public ITypeEnumList UnitTypeEnums
        {
            get { return TypeEnumList.Empty; }
        }

        public ITypeEnumList VariableTypeEnums
        {
            get { return TypeEnumList.Empty; }
        }

        public Hashtable VariableTypes
        {
            get { return EMPTY_HASHTABLE; }
        }

        public Hashtable UserDefinedNameTypes
        {
            get { return EMPTY_HASHTABLE; }
        }

        public int ExtendedExecutionOrderCapability
        {
            get { return CDS.ExtendedExecutionOrderCapability.None; }
        }

        public ITypeEnumList ChannelSymbolTypeEnums
        {
            get { return TypeEnumList.Empty; }
        }

        #endregion

        #region private methods

        /// <summary>
        /// ToDictionary throws ArgumentException if two descriptors share a TypeObjectId; the
        /// Hashtable copies the entries, with each descriptor as the value.
        /// </summary>
        static private Hashtable _makeTypesHashtable<CDSDescriptor>(params CDSDescriptor[] types)
            where CDSDescriptor: ICDSTypeDescriptor
        {
            // Guid as the key
            return new Hashtable(types.ToDictionary(t => t.TypeObjectId));
        }

        static private ITypeEnumList _getEnumsForTypes(Hashtable types)
        {
            // The typed range variable casts each value to CDSTypeDescriptor, so a value of any
            // other type throws InvalidCastException while the list is built.
            return new TypeEnumList(from CDSTypeDescriptor t in types.Values select t.EnumElement);
        }

        #endregion
    }
}
