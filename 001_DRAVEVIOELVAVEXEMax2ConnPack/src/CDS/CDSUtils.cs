/*
 * Helper routines for the CDS layer. An internal type name joins a type data file name and an IEC
 * 61850 path with ':', and the GetTypeDataFileName and GetIEC61850Path extensions split it back.
 * Enum elements get a Guid from the MD5 of type name plus element name, and an index from the
 * string hash code. InitIED fills a new IED: housings with their modules, then an application
 * holding one default task and POU with function blocks made from each type's creation rules, and
 * it stores the CDS last.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.CDS
{
    static class CDSUtils
    {
        #region fields
        private const char INTERNAL_TYPE_NAME_SEPARATOR_CHAR = ':';
        private const string INTERNAL_TYPE_NAME_SEPARATOR = ":";
        private const string TOKEN_MISSING_STRING = " ";
        private const double DEFAULT_TASK_TIME = 1.0;
        private const string DEFAULT_TASK_NAME = "Example Task";
        private const string DEFAULT_POU_NAME = "Example POU";
        private const string DEFAULT_VERSION = "A";

        /// <summary>
        /// One MD5 instance is shared by every call; its 16-byte digest is exactly the length a
        /// Guid needs.
        /// </summary>
        private static readonly HashAlgorithm _16byteHash = MD5.Create();
        #endregion

        #region public methods & accessors

        public static double DefaultTaskTime { get { return DEFAULT_TASK_TIME; } }
        public static string DefaultTaskName { get { return DEFAULT_TASK_NAME; } }
        public static string DefaultPOUName { get { return DEFAULT_POU_NAME; } }
        public static string DefaultFunctionBlockVersion { get { return DEFAULT_VERSION; } }

        public static string MakeInternalTypeName(string typeDataFileName, string IEC61850Path = null)
        {
            // Path.GetFileNameWithoutExtension drops folder and extension, so "C:\data\types.xml"
            // with path "LD0/LLN0" gives "types:LD0/LLN0". A null token becomes a single space, so
            // a null path gives "types: ".
            if (typeDataFileName == null) typeDataFileName = TOKEN_MISSING_STRING;
            else typeDataFileName = Path.GetFileNameWithoutExtension(typeDataFileName);
            if (IEC61850Path == null) IEC61850Path = TOKEN_MISSING_STRING;
            var tokens = new[] { typeDataFileName, IEC61850Path };
            return string.Join(INTERNAL_TYPE_NAME_SEPARATOR, tokens);
        }

        public static string GetTypeDataFileName(this IFunctionBlock functionBlock)
        {
            return GetTypeDataFileName(functionBlock.GetTypeDescriptor());
        }

        public static string GetTypeDataFileName(this ICDSTypeDescriptor typeDescriptor)
        {
            return _tokenizeInternalTypeName(typeDescriptor.InternalTypeName)[0];
        }

        /// <summary>
        /// Reads token 1, so an internal name with no ':' throws IndexOutOfRangeException, and a
        /// path that itself contains ':' comes back cut at that character.
        /// </summary>
        public static string GetIEC61850Path(this ICDSTypeDescriptor typeDescriptor)
        {
            return _tokenizeInternalTypeName(typeDescriptor.InternalTypeName)[1];
        }

        public static string GetIEC61850Path(this IFunctionBlock fb)
        {
            return GetIEC61850Path(fb.GetTypeDescriptor());
        }

        /// <summary>
        /// User-defined naming available? Simple token patching.
        /// </summary>
        public static string PatchFunctionName(string token, IFunctionBlock fb)
        {
            if (string.IsNullOrEmpty(token))
                return token;
            // fb.Name is put into the pattern without escaping, so regex characters in it change
            // what matches. Only the first match is used to find the number; every occurrence of
            // that name and number, and not a longer number that starts with it, is swapped out.
            var re = string.Format(@"{0}\d+", fb.Name); //FB name + FB-Nr
            var match = Regex.Match(token, re, RegexOptions.CultureInvariant);
            if (!match.Success)
                return token;

            // Example: fb.Name "PTOC", InstanceNumber 3, token "PTOC1.Op PTOC12". The first match
            // is "PTOC1", so the result is "PTOC3.Op PTOC12".
            return Regex.Replace(token, Regex.Escape(match.Value) + @"(?!\d)", m => fb.Name + fb.InstanceNumber.ToString(CultureInfo.InvariantCulture)); //pre4 typical: [FBName][Nr]
        }

        public static string UnpatchFunctionName(IFunctionBlock fb)
        {
            // Uses the type name, not fb.Name, plus the initial number, so type "PTOC" gives
            // "PTOC1", the form that PatchFunctionName rewrites.
            return string.Concat(fb.GetTypeDescriptor().Name, InitialInstanceNumber);
        }

        //try not to hardcode these anywhere
        public const int InitialInstanceNumber = 1;

        /// <summary>
        /// Creates the housings, hardware modules and the initial application of the IED and stores the CDS.
        /// </summary>
        public static void InitIED(this IPCMNavigatorStructureObject iedNso)
        {
            var ied = PCMUtils.GetIED(iedNso);
            var typeData = ied.GetTypeDescriptor().TypeData;
            // Each housing type yields one housing, and every hardware module type is created in
            // every housing; with CDSTypeData as the type data, that is one housing and no
            // modules.
            foreach (IHousingType housingType in typeData.HousingTypes.Values)
            {
                var housing = ied.CreateHousing(housingType);
                foreach (IHardwareModuleType moduleType in typeData.HardwareModuleTypes.Values)
                {
                    housing.CreateHardwareModule(moduleType);
                }
            }
            var app = ied.CreateApplication(Guid.NewGuid());
            app.CreationTimestamp = DateTime.Now;
            SetCDSApplication(app);
            // Storing comes last so the saved CDS includes the housings, application, task, POU
            // and function blocks created above.
            PCMUtils.StoreCDS(iedNso);
        }

        /// <summary>
        /// Adds the inital FB config that is part of an empty application by default.
        /// </summary>
        public static void SetCDSApplication(IApplication emptyApp)
        {
            // The task and POU are created before any function block, since every block is placed
            // in this POU; the cycle time is 1.0 ms.
            var task = emptyApp.CreateTask(DefaultTaskName);
            task.CycleTimeMs = DefaultTaskTime;
            var pou = task.CreatePOU(DefaultPOUName);
            // Cast and ToList turn the untyped Hashtable values into a List so ForEach can run; a
            // value that is not an IFunctionBlockType throws InvalidCastException.
            emptyApp.IED.GetTypeDescriptor().TypeData.FunctionBlockTypes.Values.Cast<IFunctionBlockType>().ToList().ForEach(fb => _createFunctionBlocks(fb, pou));
        }

        private static void _createFunctionBlocks(IFunctionBlockType fbType, IProgramOrganizationalUnit pou)
        {
            // Creates one block per PID instance across all rules, each numbered from its
            // instance. A FunctionBlockType with MaxNumberOfInstances 3 gives blocks 1, 2 and 3; a
            // type whose limit was never set has no rules and gets no blocks.
            var pidList = fbType.GetCreationRules().SelectMany(cr => cr.GetPIDInstanceList());
            foreach (var pid in pidList)
            {
                var createdfb = pou.CreateFunctionBlock(fbType);
                createdfb.InstanceNumber = pid.InstanceNumber;
            }
        }

        /// <summary>
        /// Guid = md5(s)
        /// </summary>
        static Guid _getHashGuid(string s)
        {
            // Encoding.ASCII turns each non-ASCII character into '?', so strings that differ only
            // in such characters give the same Guid.
            var b = Encoding.ASCII.GetBytes(s);
            return new Guid(_16byteHash.ComputeHash(b));
        }

        /// <summary>
        /// Int = string.GetHashCode()
        /// </summary>
        static int _getHashInt(string s)
        {
            // Unlike the MD5 Guid, string.GetHashCode is only guaranteed consistent within one
            // process.
            return s.GetHashCode();
        }
        #endregion

        #region public methods


        public static EnumElement MakeEnumElement(string type, string name)
        {
            // The tag is a plain concatenation: type "A.B" and name "Connection" hash
            // "A.BConnection", and a null name adds nothing to the tag.
            var tag = type + name;
            return new EnumElement(_getHashGuid(tag), _getHashInt(tag), name);
        }

        public static EnumElement MakeEnumElement(Type type, string name)
        {
            return MakeEnumElement(type.FullName, name);
        }

        public static int MakeDataType(Type type)
        {
            return _getHashInt(type.FullName);
        }

        #endregion

        #region private methods

        static private string[] _tokenizeInternalTypeName(string internalTypeName)
        {
            // A null internal type name throws NullReferenceException here.
            return internalTypeName.Split(INTERNAL_TYPE_NAME_SEPARATOR_CHAR);
        }

        #endregion
    }
}
