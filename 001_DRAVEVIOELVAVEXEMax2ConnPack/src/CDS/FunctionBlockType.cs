/*
 * Describes one function block type for the CDS. Setting MaxNumberOfInstances rebuilds the single
 * creation rule from the new count. Until it is first set, GetCreationRules returns an empty array
 * and no blocks are created from the type. SignalTypeDescriptors is always empty, so
 * GetSignalTypeDescriptors returns an empty array for every direction.
 */
using System;
using System.Globalization;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.CDS
{
    internal class FunctionBlockType : CDSTypeDescriptor, IFunctionBlockType
    {
        private IFBCreationRule[] _creationRules;
        private int _maxNumberOfInstances;

        public static string StructurePathSeparator { get { return StructurePathSeparatorChar.ToString(CultureInfo.InvariantCulture); } }

        public static char StructurePathSeparatorChar
        {
            // Follows the platform's directory separator, '\' on Windows, so structure paths use
            // the same character as file paths.
            get { return System.IO.Path.DirectorySeparatorChar; }
        }

        public FunctionBlockType(IPCMCDSTypeData cdsTypeData, string name): base(cdsTypeData, name)
        { }
        public string CategoryName { get; set; }
        public double ExecTimeAvgMs { get; set; }
        public double ExecTimeMaxMs { get; set; }
        public double ExecTimeMinMs { get; set; }
        public IFBCreationRule[] GetCreationRules()
        {
            return _creationRules ?? new IFBCreationRule[0];
        }
        public ISignalType[] GetSignalTypeDescriptors(Direction direction)
        {
            // InputOutput returns every signal; any other direction keeps only signals with
            // exactly that direction.
            if (direction == Direction.InputOutput) return SignalTypeDescriptors;
            return SignalTypeDescriptors.Where(signal => signal.Direction == direction).ToArray();
        }
        public bool HasParameters { get { return true; } }
        public bool IsSystemFunction { get; set; }
        public LogicType LogicType { get; set; }
        public int MaxNumberOfInstances
        {
            get { return _maxNumberOfInstances; }
            set
            {
                _maxNumberOfInstances = value;
                // Rebuilt on every set, so the rule always carries the latest count.
                _creationRules = _makeFunctionCreationRules();
            }
        }

        private IFBCreationRule[] _makeFunctionCreationRules()
        {
            return new IFBCreationRule[] { new FBCreationRule(_maxNumberOfInstances) };
        }

        public ISignalType[] SignalTypeDescriptors { get { return Enumerable.Empty<ISignalType>().ToArray(); } }

        public string StructurePath { get; set; }

        public string Version { get; set; }

        public PCMDataVisibility Visibility { get; set; }
    }
}
