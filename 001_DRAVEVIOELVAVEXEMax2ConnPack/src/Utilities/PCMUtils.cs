using DRAVEVIO.PCM.Communication.ICommunicationManager;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.SCLHandlerCommon;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities
{
    /// <summary>
    /// Helper class collecting features that simplify interactions with the PCM, particularly NSOs and DSOs.
    /// </summary>
    /// <remarks>
    /// <para>
    /// An NSO is a node in the PCM Navigator structure, a tree-like collection of objects that holds the contents
    /// of a PCM project.
    /// </para>
    /// <para>
    /// A DSO contains the properties of an NSO (which are on a property table somewhere in its DSO)
    /// </para>
    /// <para>
    /// Much of what we need to use is hidden away deep inside the PCM DLLs. Once found, the PCM API can still be
    /// cumbersome to use, so this class collects the functions that we need into general helper functions we can easily
    /// re-use.
    /// </para>
    /// <para>
    /// Making this class into a static class instead of simply a DLL means allows us to directly utilise its extension
    /// methods from the inside of our project. This may become annoying at some point and we may wish to use a
    /// conventional static class instead.
    /// </para>
    /// </remarks>
    internal static class PCMUtils
    {
        #region Constants

        //1. Registry Keys
        // These registry paths are independent of the PSD version, they only depend on the SACP version.

        /// <summary>
        /// Registry (sub-key) path to the SACP path for the 32-bit version of yMax Connectivity Package.
        /// </summary>
        /// <remarks>
        /// Typical value, on a 32-bit machine is
        ///
        /// [HKEY_LOCAL_MACHINE\SOFTWARE\DRAVEVIO\Products\SA Connectivity Packages\yMaxv228]
        ///
        /// However, on a 64-bit machine, if the package is 32-bit, it (by default)
        /// could be found here
        ///
        /// [HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\DRAVEVIO\Products\SA Connectivity Packages\yMaxv228]
        ///
        /// this mess of different paths is why we check two paths (leaving it up to the uninstaller to call it a day and
        /// only ever delete the first path).
        /// </remarks>
        private const string CONNPACK_REG_PATH_32BIT = @"SOFTWARE\DRAVEVIO\Products\SA Connectivity Packages\EMax2";

        /// <summary>
        /// Registry (sub-key) path to the SACP path for the 64-bit version of xMax Connectivity Package.
        /// </summary>
        /// <remarks>
        /// Typical value on a 64-bit machine is:
        /// [HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\DRAVEVIO\Products\SA Connectivity Packages\yMaxv228]
        ///
        /// However, on a 64 bit machine, if the package is 64-bit, it (by default)
        /// could be found here
        ///
        /// [HKEY_LOCAL_MACHINE\SOFTWARE\DRAVEVIO\Products\SA Connectivity Packages\xMaxv228]
        ///
        /// this mess of different paths is why we check two paths (leaving it up to the uninstaller to call it a day and
        /// only ever delete the first path).
        /// </remarks>
        private const string CONNPACK_REG_PATH_64BIT = @"SOFTWARE\Wow6432Node\DRAVEVIO\Products\SA Connectivity Packages\EMax2";

        /// <summary>
        /// The key that points to the installation path always has this name within a connpack registry key.
        /// </summary>
        private const string PATH_REG_KEY = "Path";

        private const string MANUAL_LOCATION_REG_KEY = "ManualLocation";

        //2. PCM constants

        /// <summary>
        /// A PCM project instance has a "product family code".
        /// </summary>
        /// <remarks>
        /// It determines how a project can use SACP
        /// </remarks>
        private const string PCM600_PRODUCT_FAMILY_CODE = "PCM600";

        #region "Service tool Identifiers"
        /// <summary>
        /// A PSD has one every service tool in it that is identifiable by this id.
        /// </summary>
        public const string ParameterDataServerID = "ParameterDataServer";

        /// <summary>
        /// A PSD has one every service tool in it that is identifiable by this id.
        /// </summary>
        public const string UserManagementServiceID = "UMS";

        /// <summary>
        /// A PSD has one every service tool in it that is identifiable by this id.
        /// </summary>
        public const string ConfigurationDataServerID = "ConfigurationDataServer";

        /// <summary>
        /// A PSD has one every service tool in it that is identifiable by this id.
        /// </summary>
        public const string SCLHandlerID = "SCLHandler";

        /// <summary>
        /// A PSD has one every service tool in it that is identifiable by this id.
        /// </summary>
        public const string CommunicationManagerID = "CommunicationManager";

        /// <summary>
        /// A PSD has one every service tool in it that is identifiable by this id.
        /// </summary>
        public const string SCLDataServerID = "SCLDataServer";

        /// <summary>
        /// A PSD has one every service tool in it that is identifiable by this id.
        /// </summary>
        public const string TemplateHandlerID = "TemplateHandler";

        /// <summary>
        /// A PSD has one every service tool in it that is identifiable by this id.
        /// </summary>
        private const string IEDUserManagementServiceID = "IEDUMServiceTool";

        #endregion



        private const string DEFAULT_PROPERTY_TABLE = "General";

        /// <summary>
        /// These are the stored "SclVersion" values; both 2007 values read as Edition 2.
        /// </summary>
        private const string SCL_EDITION_1_PROPERTY_VALUE = "2003A";
        private const string SCL_EDITION_2_PROPERTY_VALUE_A = "2007A";
        private const string SCL_EDITION_2_PROPERTY_VALUE_B = "2007B";
        #endregion

        #region CDS

        /// <summary>
        /// Gets a CDS instance for the given NSO, which must be an NSO for a CDS instance.
        /// </summary>
        /// <typeparam name="T">The type of CDS instance.</typeparam>
        /// <param name="nso">An NSO for an object in the CDS.</param>
        /// <returns>The CDS instance for the given NSO.</returns>
        public static T GetCDSInstance<T>(this IPCMNavigatorStructureObject nso)
            where T : ICDSObject
        {
            // Look up the CDS object in the CDS that corresponds to the given NSO
            var cds = nso.Kernel.GetCDS();
            // GetParentIED throws ArgumentException when the NSO has no IED ancestor, so this only
            // works below an IED.
            var parentIED = nso.GetParentIED();
            var cdsObject = cds.LookupCDSObject(parentIED, nso.GuidValue);
            // The cast through object throws InvalidCastException when the CDS object is not a T;
            // use the overload taking a DataStructureObjectType to get default(T) instead.
            return (T)(object)cdsObject;
        }

        #endregion // CDS
        #region CDS FBD hacks
        /// <summary>
        /// Gets a CDS instance for the given NSO, which must be an NSO for a CDS instance and of the desired type.
        /// </summary>
        /// <typeparam name="T">The type of CDS instance.</typeparam>
        /// <param name="nso">An NSO for an object in the CDS.</param>
        /// <param name="objectType">The type of CDS NSO to check for.</param>
        /// <returns>The CDS instance for the given NSO, or the default value.</returns>
        public static T GetCDSInstance<T>(this IPCMNavigatorStructureObject nso, DataStructureObjectType objectType)
            where T : ICDSObject
        {
            // Only the NSO's type is compared; a matching type whose CDS object is not a T still
            // throws in the cast.
            if (nso.GetDSOType() == objectType)
            {
                return nso.GetCDSInstance<T>();
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// Gets the Worksheet object that a PLCTemplateFunctionblock is connected to.
        /// </summary>
        /// <param name="fb">The PLCTemplateFunctionblock/FB_eMax2_v1 object whose Worksheet object to get.</param>
        /// <returns>The Worksheet object, or null.</returns>
        public static IWorksheet GetWorksheet(this IFunctionBlock fb)
        {
             // SingleOrDefault gives null when no worksheet is connected, and throws
             // InvalidOperationException when more than one is.
             return ((IConnectableObject)fb).GetSourceObjects().OfType<IWorksheet>().SingleOrDefault();
        }

        /// <summary>
        /// Lists all function blocks in a given IED NSO.
        /// </summary>
        /// <param name="iedNso">NSO of the IED that we want to look at (commercial name is ANSI code, like "P12A").</param>
        /// <returns>Has all of the function blocks in this IED with their position as a worksheet index.</returns>
        public static IEnumerable<IFunctionBlock> GetFunctions(this IPCMNavigatorStructureObject iedNso)
        {
            Utils.ThrowIfNull(iedNso, nameof(iedNso));
            // Only an IED NSO itself is accepted; a child of an IED is rejected even though GetIED
            // could resolve it.
            if (iedNso.GetDSOType() != DataStructureObjectType.CdsIedObject)
                throw new ArgumentException("The given NSO is not an IED NSO.");

            var ied = GetIED(iedNso);

            var applications = ied.Applications;
            // The result is lazy and flattens applications, then tasks, then POUs, so function
            // blocks come out grouped in that order.
            var tasks = applications.SelectMany(a => a.Tasks);
            var programOrgUnits = tasks.SelectMany(t => t.POUs);
            var functionBlocks = programOrgUnits.SelectMany(p => p.FunctionBlocks);

            return functionBlocks;
        }

        #endregion // CDS FBD hacks

        #region CDS Helper Utilities

        /// <summary>
        /// Gets the IED which is now loaded and available for extracting data as a base nso passed
        /// </summary>
        /// <param name="nso">base object to fetch IED</param>
        /// <returns>IED object of type IIED</returns>
        public static IIED GetIED(IPCMNavigatorStructureObject nso)
        {
            var cds = nso.Kernel.GetCDS();
            return cds.GetRootIEDObject(nso);
        }

        /// <summary>
        /// Store any modifications done in IED to project data
        /// </summary>
        /// <param name="nso"></param>
        public static void StoreCDS(IPCMNavigatorStructureObject nso)
        {
            var cds = nso.Kernel.GetCDS();
            // Stores through the CDS of the NSO's kernel; a null second argument is passed as is
            // to the CDS.
            cds.Store(nso, null);
        }

        /// <summary>
        /// Returns the functionID for any NSO object 
        /// </summary>
        /// <param name="functionNso"></param>
        /// <returns>FunctionId</returns>
        public static string GetFunctionId(IPCMNavigatorStructureObject functionNso)
        {
            // Returns null when the NSO has no "FunctionID" property.
            return functionNso.GetDSOProperty<string>(PCMProperty.FunctionId);
        }

        #endregion  // CDS HELPERS

        #region Logging

        /// <summary>
        /// Log an informational message
        /// </summary>
        /// <param name="format">Format string for the message</param>
        /// <param name="args">Values used in the format string</param>
        public static void LogInfo(string format, params object[] args)
        {
            _log(Category.Info, format, args);
        }

        /// <summary>
        /// Log an informational message
        /// </summary>
        /// <param name="nso">NSO that the message is about</param>
        /// <param name="format">Format string for the message</param>
        /// <param name="args">Values used in the format string</param>
        public static void LogInfo(this IPCMNavigatorStructureObject nso, string format, params object[] args)
        {
            _log(Category.Info, nso, format, args);
        }

        /// <summary>
        /// Log a debug message
        /// </summary>
        /// <param name="format">Format string for the message</param>
        /// <param name="args">Values used in the format string</param>
        public static void LogDebug(string format, params object[] args)
        {
            _log(Category.Debug, format, args);
        }

        /// <summary>
        /// Log a debug message
        /// </summary>
        /// <param name="nso">NSO that the message is about</param>
        /// <param name="format">Format string for the message</param>
        /// <param name="args">Values used in the format string</param>
        public static void LogDebug(this IPCMNavigatorStructureObject nso, string format, params object[] args)
        {
            _log(Category.Debug, nso, format, args);
        }

        /// <summary>
        /// Log a debug message of an exception.
        /// </summary>
        /// <param name="ex">The exception that occurred</param>
        /// <param name="format">Format string for the message</param>
        /// <param name="args">Values used in the format string</param>
        public static void LogDebug(Exception ex, string format, params object[] args)
        {
            _log(Category.Debug, ex, format, args);
        }

        /// <summary>
        /// Log a debug message of an exception.
        /// </summary>
        /// <param name="nso">NSO that the message is about</param>
        /// <param name="ex">The exception that occurred</param>
        /// <param name="format">Format string for the message</param>
        /// <param name="args">Values used in the format string</param>
        public static void LogDebug(this IPCMNavigatorStructureObject nso, Exception ex, string format, params object[] args)
        {
            _log(Category.Debug, nso, ex, format, args);
        }

        /// <summary>
        /// Log a warning
        /// </summary>
        /// <param name="format">Format string for the message</param>
        /// <param name="args">Values used in the format string</param>
        public static void LogWarning(string format, params object[] args)
        {
            _log(Category.Warning, format, args);
        }

        /// <summary>
        /// Log a warning
        /// </summary>
        /// <param name="nso">NSO that the message is about</param>
        /// <param name="format">Format string for the message</param>
        /// <param name="args">Values used in the format string</param>
        public static void LogWarning(this IPCMNavigatorStructureObject nso, string format, params object[] args)
        {
            _log(Category.Warning, nso, format, args);
        }

        /// <summary>
        /// Log a warning with an exception
        /// </summary>
        /// <param name="ex">The exception that occurred</param>
        /// <param name="format">Format string for the message</param>
        /// <param name="args">Values used in the format string</param>
        public static void LogWarning(Exception ex, string format, params object[] args)
        {
            // Exception overloads log twice: a debug entry with the full exception text, then the
            // warning with only the exception message.
            LogDebug(ex, format, args);
            _log(Category.Warning, ex, format, args);
        }

        /// <summary>
        /// Log a warning with an exception
        /// </summary>
        /// <param name="nso">NSO that the message is about</param>
        /// <param name="ex">The exception that occurred</param>
        /// <param name="format">Format string for the message</param>
        /// <param name="args">Values used in the format string</param>
        public static void LogWarning(this IPCMNavigatorStructureObject nso, Exception ex, string format, params object[] args)
        {
            LogDebug(nso, ex, format, args);
            _log(Category.Warning, nso, ex, format, args);
        }

        /// <summary>
        /// Log an error
        /// </summary>
        /// <param name="format">Format string for the message</param>
        /// <param name="args">Values used in the format string</param>
        public static void LogError(string format, params object[] args)
        {
            _log(Category.Error, format, args);
        }

        /// <summary>
        /// Log an error
        /// </summary>
        /// <param name="nso">NSO that the message is about</param>
        /// <param name="format">Format string for the message</param>
        /// <param name="args">Values used in the format string</param>
        public static void LogError(this IPCMNavigatorStructureObject nso, string format, params object[] args)
        {
            _log(Category.Error, nso, format, args);
        }

        /// <summary>
        /// Log an error with an exception
        /// </summary>
        /// <param name="ex">The exception that occurred</param>
        /// <param name="format">Format string for the message</param>
        /// <param name="args">Values used in the format string</param>
        public static void LogError(Exception ex, string format, params object[] args)
        {
            // The debug entry goes first so the full details sit just before the shorter error
            // entry in the log.
            LogDebug(ex, format, args);
            _log(Category.Error, ex, format, args);
        }

        /// <summary>
        /// Log an error with an exception
        /// </summary>
        /// <param name="nso">NSO that the message is about</param>
        /// <param name="ex">The exception that occurred</param>
        /// <param name="format">Format string for the message</param>
        /// <param name="args">Values used in the format string</param>
        public static void LogError(this IPCMNavigatorStructureObject nso, Exception ex, string format, params object[] args)
        {
            LogDebug(nso, ex, format, args);
            _log(Category.Error, nso, ex, format, args);
        }

        private static void _log(Category logCategory, string format, params object[] args)
        {
            try
            {
                // Building the PCMToolMessage is what posts it; if that fails, for example outside
                // a running PCM, the text falls back to Utils.Trace so it is never lost silently.
                new PCMToolMessage(_makeLogMessage(logCategory, format, args), logCategory);
            }
            catch
            {
                Utils.Trace(format, args);
            }
        }

        private static void _log(Category logCategory, IPCMNavigatorStructureObject nso, string format, params object[] args)
        {
            try
            {
                // A null NSO is logged without a caption, going through the plain overload,
                // instead of failing on nso.Caption.
                if (nso == null)
                {
                    _log(logCategory, format, args);
                    return;
                }
                new PCMToolMessage(_makeLogMessage(logCategory, format, args), logCategory, null, nso.Caption);
            }
            catch
            {
                Utils.Trace(format, args);
            }
        }

        private static void _log(Category logCategory, Exception ex, string format, params object[] args)
        {
            try
            {
                new PCMToolMessage(_makeLogMessage(logCategory, ex, format, args), logCategory);
            }
            catch
            {
                Utils.Trace(ex, format, args);
            }
        }

        private static void _log(Category logCategory, IPCMNavigatorStructureObject nso, Exception ex, string format, params object[] args)
        {
            try
            {
                if (nso == null)
                {
                    _log(logCategory, ex, format, args);
                    return;
                }
                new PCMToolMessage(_makeLogMessage(logCategory, ex, format, args), logCategory, null, nso.Caption);
            }
            catch
            {
                // Unlike the overload without an NSO, this fallback traces only the format and
                // arguments, so the exception is left out of the trace.
                Utils.Trace(format, args);
            }
        }

        private static string _makeLogMessage(Category logCategory, Exception ex, string format, params object[] args)
        {
            string message = _makeLogMessage(logCategory, format, args);

            if (ex != null)
            {
                // Debug messages carry the exception's full ToString, including stack and inner
                // exceptions; other categories get only ex.Message.
                message = logCategory == Category.Debug
                    ? message + " " + ex // full exception details for debug messages
                    : message + " " + ex.Message; // basic use of exceptions
            }

            return message;
        }

        /// <summary>
        /// Given a category of log message, and arguments for a format string, makes a log message.
        /// </summary>
        private static string _makeLogMessage(Category logCategory, string format, params object[] args)
        {
            // Creates the actual message out of the format and its arguments.
            return Utils.SafeFormat(format, args);
        }

        #endregion // Logging

        #region NSO Helpers

        /// <summary>
        /// Shared by the tree walks and DeleteObject so a disposed NSO fails with
        /// ObjectDisposedException rather than an error from the PCM.
        /// </summary>
        private static void _checkNsoArgument(IPCMNavigatorStructureObject nso)
        {
            Utils.ThrowIfNull(nso, nameof(nso));
            if (nso.IsDisposed)
            {
                // Some other thread may have started the disposal process while this one is running.
                throw new ObjectDisposedException(nameof(nso));
            }
        }

        private static bool _isMatch(IPCMNavigatorStructureObject nso, DataStructureObjectType requiredDSOType)
        {
            return requiredDSOType == nso.GetDSOType();
        }

        /// <summary>
        /// Finds an NSO by its GUID value.
        /// </summary>
        /// <param name="anyNso">Using any NSO.</param>
        /// <param name="nsoGuid">Find an NSO with this GUID.</param>
        /// <returns>The found NSO, or null.</returns>
        public static IPCMNavigatorStructureObject FindNSO(this IPCMNavigatorStructureObject anyNso, Guid nsoGuid)
        {
            // Searches the Product structure only, so NSOs held in other structures are not found
            // and null is returned.
            return anyNso.Kernel.Navigator.GetStructure(DataStructureType.Product).GetObject(nsoGuid);
        }

        /// <summary>
        /// Gets the root of an NSO's tree structure.
        /// </summary>
        /// <param name="nso">The NSO.</param>
        /// <returns>The root NSO, or the NSO itself if it has no parent. Never null.</returns>
        public static IPCMNavigatorStructureObject GetRoot(this IPCMNavigatorStructureObject nso)
        {
            // AncestorsAndSelf always yields at least the NSO itself, so Last never throws on an
            // existing NSO; a null or disposed NSO throws from the argument check instead.
            return nso.AncestorsAndSelf().Last();
        }

        /// <summary>
        /// Gets the parent IED NSO of a daughter NSO.
        /// </summary>
        /// <param name="nso">An NSO that is a daughter of an IED NSO.</param>
        /// <returns>The parent NSO.</returns>
        /// <exception cref="System.ArgumentException">
        /// The given NSO is not already a daughter NSO of an IED NSO.
        /// </exception>
        public static IPCMNavigatorStructureObject GetParentIED(this IPCMNavigatorStructureObject nso)
        {
            // The nearest IED ancestor is used; the NSO itself is never counted, so calling this
            // on an IED NSO throws unless it sits under another IED.
            var result = nso.GetParent(DataStructureObjectType.CdsIedObject);
            if (result == null)
                throw Utils.Make<ArgumentException>(
                    "Given NSO '{0}' does not have a parent IED NSO.",
                    nso.Caption);
            return result;
        }

        /// <summary>
        /// Gets the closest parent NSO of a given type.
        /// </summary>
        /// <param name="nso">The NSO whose parent to get.</param>
        /// <param name="type">The parent's type.</param>
        /// <returns>The parent, or null if there's no parent of that type.</returns>
        public static IPCMNavigatorStructureObject GetParent(this IPCMNavigatorStructureObject nso, DataStructureObjectType type)
        {
            // Ancestors run nearest first, so FirstOrDefault gives the closest match, or null when
            // no ancestor has that type.
            return nso.Ancestors(type).FirstOrDefault();
        }

        /// <summary>
        /// Gets all of the ancestors of a given NSO, ordered
        /// from closest to the target (first) to furthest from the target (last).
        /// </summary>
        /// <param name="nso">The NSO whose ancestors to get.</param>
        /// <returns>The ancestors.</returns>
        public static IEnumerable<IPCMNavigatorStructureObject> Ancestors(this IPCMNavigatorStructureObject nso)
        {
            return nso.AncestorsAndSelf().Skip(1);
        }

        /// <summary>
        /// Gets all of the ancestors of a given NSO that are of a given type, ordered
        /// from closest to the target (first) to furthest from the target (last).
        /// </summary>
        /// <param name="nso">The NSO whose ancestors to get.</param>
        /// <param name="type">The type of ancestors to get.</param>
        /// <returns>The ancestors.</returns>
        public static IEnumerable<IPCMNavigatorStructureObject> Ancestors(this IPCMNavigatorStructureObject nso, DataStructureObjectType type)
        {
            return nso.Ancestors().Where(ancestor => _isMatch(ancestor, type));
        }

        /// <summary>
        /// Gets a given NSO's ancestors, starting with the NSO itself, continuing with its parent,
        /// then that NSO's parent, and so on until the root NSO is reached.
        /// </summary>
        /// <param name="nso">The NSO whose ancestors to get.</param>
        /// <returns>The ancestors found.</returns>
        public static IEnumerable<IPCMNavigatorStructureObject> AncestorsAndSelf(this IPCMNavigatorStructureObject nso)
        {
            // The check runs when this method is called, before the lazy walk starts, so a null or
            // disposed NSO fails at once rather than on first enumeration.
            _checkNsoArgument(nso);
            return TreeUtils.AncestorsAndSelf(nso, _getParent);
        }

        /// <summary>
        /// Gets a given NSO and all its ancestors that match some type.
        /// </summary>
        /// <param name="nso">The NSO whose ancestors to get.</param>
        /// <param name="type">The type of ancestors to get and also check for.</param>
        /// <returns>The ancestors found.</returns>
        public static IEnumerable<IPCMNavigatorStructureObject> AncestorsAndSelf(this IPCMNavigatorStructureObject nso, DataStructureObjectType type)
        {
            return nso.AncestorsAndSelf().Where(ancestor => _isMatch(ancestor, type));
        }

        private static IPCMNavigatorStructureObject _getParent(IPCMNavigatorStructureObject nso)
        {
            return nso.GetParent();
        }

        #region Siblings

        private static IEnumerable<IPCMNavigatorStructureObject> _getSiblings(IPCMNavigatorStructureObject nso, bool beforeSelf)
        {
            // Get immediate parent
            var parentObject = nso.GetParent();

            // A root NSO has no siblings, so both sibling queries yield nothing for it.
            if (parentObject == null)
            {
                // The NSO does not have a parent!
                yield break;
            }

            // Get all child objects
            var childObjects = parentObject.GetAllNodesOnObject();

            // Find the index of the matching objects
            var indexOfSelf = Array.IndexOf(childObjects, nso);

            if (beforeSelf)
            {
                for (int i = 0; i < indexOfSelf; ++i)
                {
                    yield return childObjects[i];
                }
            }
            else
            {
                for (int i = indexOfSelf + 1; i < childObjects.Length; ++i)
                {
                    yield return childObjects[i];
                }
            }
        }

        /// <summary>
        /// Gets every object from an NSO's parent which comes after said NSO. The NSO that is called on is not included.
        /// </summary>
        /// <param name="nso">The NSO whose siblings to get.</param>
        /// <returns>The siblings.</returns>
        public static IEnumerable<IPCMNavigatorStructureObject> ObjectsAfterSelf(this IPCMNavigatorStructureObject nso)
        {
            return _getSiblings(nso, false);
        }

        /// <summary>
        /// Gets every object from an NSO's parent which comes before said NSO. The NSO that is called on is not included.
        /// </summary>
        /// <param name="nso">The NSO whose siblings to get.</param>
        /// <returns>The siblings.</returns>
        public static IEnumerable<IPCMNavigatorStructureObject> ObjectsBeforeSelf(this IPCMNavigatorStructureObject nso)
        {
            return _getSiblings(nso, true);
        }
        #endregion

        /// <summary>
        /// Gets the NSO's descendants in Pre-Ordered Depth-First (POD) order, meaning the nearest descendant will appear
        /// first and the further ones appear later in the returned sequence. Order of siblings is maintained. The NSO
        /// that's called on is not included.
        /// </summary>
        /// <param name="nso">The NSO whose descendants to get.</param>
        /// <returns>The descendants found.</returns>
        public static IEnumerable<IPCMNavigatorStructureObject> Descendants(this IPCMNavigatorStructureObject nso)
        {
            return nso.DescendantsAndSelf().Skip(1);
        }

        /// <summary>
        /// Find all of an NSO's descendants with a given type.
        /// </summary>
        /// <param name="nso">The NSO whose descendants to find.</param>
        /// <param name="type">The type of descendants to find.</param>
        /// <returns>The descendants found.</returns>
        public static IEnumerable<IPCMNavigatorStructureObject> Descendants(this IPCMNavigatorStructureObject nso, DataStructureObjectType type)
        {
            return nso.Descendants().Where(descendant => _isMatch(descendant, type));
        }

        /// <summary>
        /// Finds an NSO and all its descendants.
        /// </summary>
        /// <param name="nso">The ancestor to whose descendants to find.</param>
        /// <returns>The descendants found.</returns>
        public static IEnumerable<IPCMNavigatorStructureObject> DescendantsAndSelf(this IPCMNavigatorStructureObject nso)
        {
            // As with AncestorsAndSelf, the argument is checked eagerly while the walk itself
            // stays lazy.
            _checkNsoArgument(nso);
            return TreeUtils.DescendantsAndSelf(nso, _getChildNodes);
        }

        /// <summary>
        /// Get an NSO and all its descendants of some type.
        /// </summary>
        /// <param name="nso">The NSO whose descendants to get.</param>
        /// <param name="type">The type of descendant (and self) to get.</param>
        /// <returns>The descendants found.</returns>
        public static IEnumerable<IPCMNavigatorStructureObject> DescendantsAndSelf(this IPCMNavigatorStructureObject nso, DataStructureObjectType type)
        {
            return nso.DescendantsAndSelf().Where(descendant =>_isMatch(descendant, type));
        }

        private static IEnumerable<IPCMNavigatorStructureObject> _getChildNodes(IPCMNavigatorStructureObject parent)
        {
            return parent.GetAllNodesOnObject();
        }

        /// <summary>
        /// Deletes an NSO from the common Product data structure, and thus from the project's navigator.
        /// </summary>
        /// <param name="nso">The NSO to erase.</param>
        public static void DeleteObject(this IPCMNavigatorStructureObject nso)
        {
            DeleteObject(nso, DataStructureType.Product);
        }

        /// <summary>
        /// Deletes an NSO from a given data structure
        /// </summary>
        /// <param name="nso">The NSO to erase.</param>
        /// <param name="dataStructure">The structure to erase it from.</param>
        public static void DeleteObject(this IPCMNavigatorStructureObject nso, DataStructureType dataStructure)
        {
            _checkNsoArgument(nso);

            // Deleting quietly does nothing when the kernel has no structure of the requested
            // type.
            var navigatorStructure = nso.Kernel.Navigator.GetStructure(dataStructure);
            if (navigatorStructure != null)
                navigatorStructure.DeleteObject(nso);
        }

        /// <summary>
        /// Gets the type of an NSO.
        /// </summary>
        /// <param name="nso">The NSO whose type to find.</param>
        /// <returns>The found type.</returns>
        public static DataStructureObjectType GetDSOType(this IPCMNavigatorStructureObject nso)
        {
            // Conventional stuff uses the value of this...
            if (nso.PCMObjectType != null)
                return nso.PCMObjectType.Type;

            // ...otherwise fall back to the DSO's own type.
            return nso.Dso.DataStructureObjectType;
        }

        [Conditional("DEBUG")]
        private static void _checkDSOType(IPCMNavigatorStructureObject nso)
        {
            var dsoType = nso.PCMObjectType;
        }

        #endregion // NSO Helpers

        #region File path utilities

        /// <summary>
        /// Gets the full path to a file that is just one directory away from the PCM600 Connectivity Package.
        /// </summary>
        /// <param name="fileName">The name of the file, without any path.</param>
        /// <remarks>
        /// <para>
        /// Finds the Connectivity Package, that is.
        /// </para>
        /// </remarks>
        /// <seealso cref="ConnPackPath"/>
        public static string GetFileLocation(string fileName)
        {
            return ConstructPath(fileName);
        }

        /// <summary>
        /// Gets the full path of a sub-folder, file or both relative to the PCM600 Connectivity Package.
        /// </summary>
        /// <param name="relativePath">The relative path, a path containing strings.</param>
        public static string ConstructPath(params string[] relativePath)
        {
            // The package folder is placed first in the combined parts; if a part in relativePath
            // is rooted, Path.Combine drops everything before it.
            return Path.Combine(ConnPackPath.Append(relativePath).ToArray());
        }

        /// <summary>
        /// Gets path to the Connectivity Package containing this apartment project.
        /// The value is calculated on first use and then cached. This is handled by a <see cref="Lazy{T}"/>.
        /// </summary>
        public static string ConnPackPath
        {
            get { return _connPackPath.Value; }
        }

        /// <summary>
        /// Read from the same registry key as ConnPackPath, and cached the same way after the first
        /// read.
        /// </summary>
        public static string ManualLocationPath
        {
            get { return _manualLocationPath.Value; }
        }

        private static string _getConnPackPathFromRegistry()
        {
            // The registry entry of a connpack points to its folder and thus all the files.
            // The registry path includes the version part.

            var localRegPath = Path.Combine(CONNPACK_REG_PATH_32BIT, VersionInfo.Version.ToString(2));
            var wow64RegPath = Path.Combine(CONNPACK_REG_PATH_64BIT, VersionInfo.Version.ToString(2));

            // The 32-bit path is tried first and the Wow6432Node path only when it is absent, so
            // if both exist the first one wins.
            using (var key = Registry.LocalMachine.OpenSubKey(localRegPath) ?? Registry.LocalMachine.OpenSubKey(wow64RegPath))
            {
                if (key == null) {
                    // Custom PCM "workspace" on a user's installation? Also, PCM600 might function without registry
                    return null;
                }

                // A key without a "Path" value returns null here, which the Lazy below then
                // replaces with the assembly folder.
                return (string)key.GetValue(PATH_REG_KEY);
            }
        }

        private static string _getManualLocationPathFromRegistry()
        {
            var localRegPath = Path.Combine(CONNPACK_REG_PATH_32BIT, VersionInfo.Version.ToString(2));
            var wow64RegPath = Path.Combine(CONNPACK_REG_PATH_64BIT, VersionInfo.Version.ToString(2));

            using (var key = Registry.LocalMachine.OpenSubKey(localRegPath) ?? Registry.LocalMachine.OpenSubKey(wow64RegPath))
            {
                if (key == null) // Custom PCM "workspace" on a user's installation? Also, PCM600 might function without registry
                    return null;

                return (string)key.GetValue(MANUAL_LOCATION_REG_KEY);
            }
        }

        private static string _getConnPackPathUsingReflection()
        {
            // Get and return the path to the directory this assembly is in, which we assume is the root of the connpack.

            // We assume that the assembly that this function is in is loaded from the connpack root
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Lazy caches the first result for the life of the process; if the registry has no entry,
        /// the folder of this assembly is used instead, and later registry changes are not picked
        /// up.
        /// </summary>
        private static readonly Lazy<string> _connPackPath =
            new Lazy<string>(() => _getConnPackPathFromRegistry() ?? _getConnPackPathUsingReflection());

        /// <summary>
        /// Unlike the package path, this has no fallback, so ManualLocationPath is null when
        /// neither registry key exists or the value is missing.
        /// </summary>
        private static readonly Lazy<string> _manualLocationPath =
            new Lazy<string>(() => _getManualLocationPathFromRegistry());

        #endregion // File paths

        #region IPCMObjectType

        /// <summary>
        /// Casts the <see cref="IPCMObjectType" /> to an object of the given type and returns said type.
        /// </summary>
        /// <typeparam name="T">The expected type of the Example IED <see cref="IPCMObjectType" />.</typeparam>
        /// <param name="pcmObjectType">The <see cref="IPCMObjectType" /> to cast.</param>
        /// <returns>
        ///   An object of type <c>T</c>
        /// </returns>
        /// <remarks>
        ///   <para>
        ///     It's "safe" so that it won't throw an <see cref="System.InvalidCastException" />: if something went terribly wrong, it'll return <c>default(T)</c> (e.g. <c>null</c> for reference types). The user won't be shown an ugly error, it'll work harmlessly but 'incorrectly', but at least the user can file a request to get it corrected.
        ///   </para>
        ///   <para>
        ///     We realised that <see cref="IIEDObjectType" /> isn't the actual PCM implementation of an <see cref="IPCMObjectType" /> for the Example IEDs but a <see cref="IIEDObjectType" />, and therefore a cast to the core PCM interface makes it an invalid cast.
        ///   </para>
        /// </remarks>
        public static T Cast<T>(this IPCMObjectType pcmObjectType) where T : class
        {
            // The name check runs before the cast, so calling this on any other object type throws
            // InvalidOperationException rather than returning null; a matching name whose object
            // does not implement T still gives null.
            if (pcmObjectType.Name != EMax2ConnPack.NAME)
                throw new InvalidOperationException("Cast extension method called for IPCMObjectType that is not the Example IED IPCMObjectType.");

            // 'as' statements don't throw InvalidCastException but instead return null if the cast fails.
            return pcmObjectType as T;
        }

        #endregion // IPCMObjectType

        #region Service Tools

        /// <summary>
        /// Gets the PaDS (Parameter Data Server) service tool.
        /// </summary>
        /// <param name="kernel">The PSD in which the service can be found.</param>
        /// <returns>The PaDS service tool.</returns>
        public static IParameterDataServer_v4 GetPaDS(this IPCMKernel kernel)
        {
            return kernel.GetServiceTool<IParameterDataServer_v4>(ParameterDataServerID);
        }

        /// <summary>
        /// Gets the UMS (User Management Service) service tool.
        /// </summary>
        /// <param name="kernel">The PSD in which the service can be found.</param>
        /// <returns>The UMS service tool.</returns>
        public static IPCMUserManagement_v3 GetUMS(this IPCMKernel kernel)
        {
            return kernel.GetServiceTool<IPCMUserManagement_v3>(UserManagementServiceID);
        }

        /// <summary>
        /// Gets the IEDUM(Function Programming UMS) service tool.
        /// </summary>
        /// <param name="kernel">The PSD in which the service can be found.</param>
        /// <returns> The UMS service tool specific to FBD </returns>
        public static IIEDUMServiceTool_v2 GetIEDUM(this IPCMKernel kernel)
        {
            return kernel.GetServiceTool<IIEDUMServiceTool_v2>(IEDUserManagementServiceID);
        }

        /// <summary>
        /// Gets the CDS (Configuration Data Server) service tool.
        /// </summary>
        /// <param name="kernel">The PSD in which the service can be found.</param>
        /// <returns>The CDS service tool.</returns>
        public static IPCMConfigurationDataServer_v3 GetCDS(this IPCMKernel kernel)
        {
            return kernel.GetServiceTool<IPCMConfigurationDataServer_v3>(ConfigurationDataServerID);
        }

        /// <summary>
        /// Gets the SCL Handler service tool.
        /// </summary>
        /// <param name="kernel">The PSD in which the service can be found.</param>
        /// <returns>The SCL Handler service tool.</returns>
        public static IPCMSCLHandler_v11 GetSCLHandler(this IPCMKernel kernel)
        {
            return kernel.GetServiceTool<IPCMSCLHandler_v11>(SCLHandlerID);
        }

        /// <summary>
        /// Gets the SCL Data Server service tool.
        /// </summary>
        /// <param name="kernel">The PSD in which the service can be found.</param>
        /// <returns>The SCL Data Server service tool.</returns>
        public static IPCMSCLDataServer_v4 GetSCLDS(this IPCMKernel kernel)
        {
            return kernel.GetServiceTool<IPCMSCLDataServer_v4>(SCLDataServerID);
        }

        /// <summary>
        /// Gets the Communication Manager service tool.
        /// </summary>
        /// <param name="kernel">The PSD in which the service can be found.</param>
        /// <returns>The Communication Manager service tool.</returns>
        public static ICommunicationManager GetCommunicationManager(this IPCMKernel kernel)
        {
            return kernel.GetServiceTool<ICommunicationManager>(CommunicationManagerID);
        }

        /// <summary>
        /// Gets the Template Handler service tool.
        /// </summary>
        /// <param name="kernel">The PSD in which the service can be found.</param>
        /// <returns>The Template Handler service tool.</returns>
        public static IPCMTemplateHandler GetTemplateHandler(this IPCMKernel kernel)
        {
            return kernel.GetServiceTool<IPCMTemplateHandler>(TemplateHandlerID);
        }

        /// <summary>
        /// Gets a service tool from any PSD, asserting that we are using the correct IPCMxxx service interface.
        /// </summary>
        /// <typeparam name="TServiceTool">
        /// The core assembly interface of the service tool.
        /// </typeparam>
        /// <param name="kernel">The PSD in which the service can be found.</param>
        /// <param name="serviceName">The ID of the service to get from that PSD.</param>
        /// <returns>The requested service tool, or null.</returns>
        public static TServiceTool GetServiceTool<TServiceTool>(this IPCMKernel kernel, string serviceName)
            where TServiceTool : class
        {
            // Both arguments are checked up front so a null kernel or ID fails here with the
            // parameter name, not deep inside the kernel.
            Utils.ThrowIfNull(kernel, nameof(kernel));
            Utils.ThrowIfNull(serviceName, nameof(serviceName));
            // The kernel lookup is by string ID; a wrong ID or a tool that does not implement
            // TServiceTool both come back as null, so callers must check the result.
            var tool = kernel.GetServiceTool(serviceName);
            return tool as TServiceTool;
        }

        [Conditional("DEBUG")]
        private static void _checkTool<TServiceTool>(IPCMKernel kernel, TServiceTool tool)
            where TServiceTool : class
        {
            if (kernel.ProductFamilyCode != PCM600_PRODUCT_FAMILY_CODE)
                return;
        }

        /// <summary>
        /// Sets a property on an NSO's DSO's property table
        /// </summary>
        /// <typeparam name="T">The desired value's type (for serialisation and such)</typeparam>
        /// <param name="nso">The NSO with the desired DSO to fiddle with</param>
        /// <param name="propertyName">The key to set (and create if necessary)</param>
        /// <param name="value">What to set that property to</param>
        /// <seealso cref="GetDSOProperty{T}(IPCMNavigatorStructureObject, string)"/>
        public static void SetDSOProperty<T>(this IPCMNavigatorStructureObject nso, string propertyName, T value, string category, string description)
            where T: class
        {
            var dso = nso.Dso;
            // A new property spec is only registered when the name is absent; an existing property
            // keeps the type it was first created with, even if T now differs.
            if (! dso.HasProperty(propertyName))
            {
                // If the value is null anyway and there isn't an existing property, there isn't anything to do anyway.
                if (value == null)
                    return;

                // Register a new property on the DSO's default property table
                var propertySpec = new PropertySpec(propertyName, typeof(T), category, description);
                // New properties always go on the "General" table, whatever table other properties
                // of this DSO sit on.
                dso.CreatePropertySpec(propertySpec, DEFAULT_PROPERTY_TABLE);
            }

            // When the property already exists, a null value is written through rather than
            // skipped, clearing the stored value.
            dso.SetPropertyValue(propertyName, value);
        }

        /// <summary>
        /// Sets a property on an NSO's DSO's property table
        /// </summary>
        /// <typeparam name="T">The desired value's type (for serialisation and such)</typeparam>
        /// <param name="nso">The NSO with the desired DSO to fiddle with</param>
        /// <param name="propertyName">The key to set (and create if necessary)</param>
        /// <param name="value">What to set that property to</param>
        /// <seealso cref="GetDSOProperty{T}(IPCMNavigatorStructureObject, string)"/>
        public static void SetDSOProperty<T>(this IPCMNavigatorStructureObject nso, string propertyName, T value)
            where T : class
        {
            // Category and description are only used when the property is first created, so
            // passing null here leaves them empty for good.
            SetDSOProperty<T>(nso, propertyName, value, null, null);
        }

        /// <summary>
        /// Gets a property from an NSO's DSO's property table
        /// </summary>
        /// <typeparam name="T">The expected value's type (for de-serialisation and such)</typeparam>
        /// <param name="nso">The NSO with the desired DSO to fiddle with</param>
        /// <param name="propertyName">The key to get</param>
        /// <returns>The property value, or <c>default(T)</c> if it does not exist</returns>
        /// <seealso cref="SetDSOProperty{T}(IPCMNavigatorStructureObject, string, T)"/>
        public static T GetDSOProperty<T>(this IPCMNavigatorStructureObject nso, string propertyName) where T : class
        {
            var dso = nso.Dso;
            // The cast to T throws InvalidCastException when the stored value has another type; a
            // missing property returns null instead.
            if (dso.HasProperty(propertyName))
                return (T) dso.GetPropertyValue(propertyName);

            return default(T);
        }

        /// <summary>
        /// Sets a custom data type as a DSO property table entry.
        /// </summary>
        /// <remarks>
        ///
        /// <para>
        /// Not all data types can be used as DSO property table entries. This will for example let us store anything we
        /// need to attach to a port: a reference to a connector, a draft connection, an enum with which protocol we're
        /// using on it, and so on.
        /// </para>
        /// <para>
        /// The exact definition of "data type" used in this case is anything that can be serialised, since we are storing
        /// the serialised form in the DSO.
        /// </para>
        /// </remarks>
        /// <typeparam name="T">The type of property value we're passing in.</typeparam>
        /// <param name="nso">The NSO of which the DSO's property table to add the property to.</param>
        /// <param name="propertyName">The name to use for the property.</param>
        /// <param name="value">The value to store in the property.</param>
        public static void SetCustomTypeDSOProperty<T>(this IPCMNavigatorStructureObject nso, string propertyName, T value)
            where T : class
        {
            // A null value skips serialisation so that SetDSOProperty sees null and, when the
            // property does not exist yet, creates nothing.
            var storageValue = value == null
                ? null
                : Utils.SerializeToXml(value);

            nso.SetDSOProperty(propertyName, storageValue);
        }

        /// <summary>
        /// Get a custom data type from a DSO property table entry
        /// </summary>
        /// <typeparam name="T">The type of property value we're expecting.</typeparam>
        /// <param name="nso">The NSO of which the DSO's property table to retrieve the property from.</param>
        /// <param name="propertyName">The name under which the data is saved.</param>
        /// <returns></returns>
        public static T GetCustomTypeDSOProperty<T>(this IPCMNavigatorStructureObject nso, string propertyName)
            where T : class
        {
            // Custom values are read back as byte arrays because SetCustomTypeDSOProperty stores
            // the output of Utils.SerializeToXml; a property written by another means under the
            // same name will fail the cast inside GetDSOProperty.
            var storageValue = nso.GetDSOProperty<byte[]>(propertyName);
            if (storageValue != null)
                return Utils.DeserializeFromXml<T>(storageValue);

            return default(T);
        }

        #endregion

        #region Various PCM related methods
        #region IEC61850 Versions

        public static IEC61850Version GetIEC61850Version(this IPCMNavigatorStructureObject iedNso)
        {
            _checkNsoArgument(iedNso);
            var rootNso = iedNso.GetRoot();
            var propertyValue = rootNso.GetDSOProperty<string>(PCMProperty.SCLVersion);

            // The SCL version lives only on the root NSO, so every IED in one project shares one
            // edition. A missing property reads as null and falls to Unknown, as does any value
            // other than the three listed.
            switch (propertyValue)
            {
                case SCL_EDITION_1_PROPERTY_VALUE:
                    return IEC61850Version.Edition1;
                case SCL_EDITION_2_PROPERTY_VALUE_A:
                case SCL_EDITION_2_PROPERTY_VALUE_B:
                    return IEC61850Version.Edition2;
                default:
                    return IEC61850Version.Unknown;
            }
        }

        public static void SetIEC61850Version(IPCMNavigatorStructureObject iedNso, IEC61850Version version)
        {
            // Unknown is rejected before the switch so it is never written to the project; reading
            // it back would give the same Unknown anyway.
            if (version == IEC61850Version.Unknown)
                throw new ArgumentException("Invalid IEC 61850 version: 'Unknown'.");
            string propertyValue;
            switch (version)
            {
                case IEC61850Version.Edition1:
                    propertyValue = SCL_EDITION_1_PROPERTY_VALUE;
                    break;
                case IEC61850Version.Edition2:
                    // Use B instead of A edition to get correct SCL schema (.hpp) that is used by default
                    propertyValue = SCL_EDITION_2_PROPERTY_VALUE_B;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(version), version, "Unknown IEC 61850 version.");
            }

            // The edition is stored on the tree root, not on the IED itself, so setting it through
            // one IED changes it for every IED under that root.
            var rootNso = iedNso.GetRoot();
            rootNso.SetDSOProperty(PCMProperty.SCLVersion, propertyValue);
        }

        #endregion
        #endregion

    }// End of Class
} // End of Namespace
