/*
 * Builds parameter type descriptions for the parameter data server from a fixed table keyed by
 * function block name, and gives each description a random test value on request. GetParameters
 * yields parameters only for device function objects. For those, _makeFunctionParameters picks
 * three parameters by the block's name, built by three factory methods. Each factory fills a
 * mutable PSTTypeData through an object initializer and takes its per-category access and
 * visibility from _makeParamLayers. Clone copies an instance with fresh Access and ValueChoice
 * arrays, and GetRandomParamValue draws a value according to Type.
 */
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using System;
using System.Linq;
using System.Text;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.PST
{
    class PSTTypeData :  IParameterTypeData
        , IParameterTypeData_v11
        , IParameterTypeData_v12
        , IParameterTypeData_v13
        , IParameterTypeData_v14
        , IParameterTypeData_v15
    {
        #region Constants/Static
        private const string DEFAULT_FORMAT = "G";

        private const string DEFAULT_UNIT = "";

        private const string DEFAULT_NATIVE_NAME = "";

        private const double DEFAULT_MAX_VALUE = Double.MaxValue;

        private const double DEFAULT_MIN_VALUE = Double.MinValue;

        private const double DEFAULT_STR_MIN_VALUE = 0;

        private const double DEFAULT_STEP_VALUE = 0;

        private const ParameterType DEFAULT_PARAM_TYPE = ParameterType.ptUInt32;

        private const ParameterFunction DEFAULT_PARAM_CATEGORY = ParameterFunction.pfNone;

        private const IEDAccess DEFAULT_IED_ACCESS = IEDAccess.NA;

        private const string DEFAULT_STR_VALUE = "";

        private static readonly object DEFAULT_VALUE = new object();

        /// <summary>
        /// Shared by the constructor and by the unknown-layer fallback, so every instance still
        /// holding the default refers to the same array and the same ParameterAccess objects, each
        /// read-write and visible.
        /// </summary>
        private static readonly ParameterAccess[] _defaultAccesses = new[] { new ParameterAccess(ParameterCategory.DelayTime, IEDAccess.RW, true), new ParameterAccess(ParameterCategory.BasicSetting, IEDAccess.RW, true), new ParameterAccess(ParameterCategory.LibraryFunction, IEDAccess.RW, true) };

        /// <summary>
        /// One empty array shared as the default choice list, so instances compare equal by
        /// reference until they are given their own choices.
        /// </summary>
        private static readonly ListElement[] _defaultChoices = new ListElement[0];
        #endregion

        #region PST to Parameter Data Server Mapping

        public const ParameterTypeDataInterfaceVersion InterfaceVersion = ParameterTypeDataInterfaceVersion.LatestVersion;


        /// <summary>
        /// Non-function objects get an empty array, but a function object can get null, either from
        /// an unmatched block name or from a failure while building.
        /// </summary>
        public static IParameterTypeData[] GetParameters(IPCMNavigatorStructureObject nso)
        {
            switch(nso.GetDSOType())
            {
                case ParameterDataServerObjectType.DeviceFunction:
                    return _makeFunctionParameters(nso);

                default:
                    return Enumerable.Empty<IParameterTypeData>().ToArray();
            }
        }

        private static IParameterTypeData[] _makeFunctionParameters(IPCMNavigatorStructureObject functionNso)
        {
            // Fetched outside the try so that the catch block can log through the IED; if this
            // call throws, the exception goes to the caller and is not logged.
            var iedNso = functionNso.GetParentIED();

            try
            {
                var functionInstance = functionNso.GetCDSInstance<IFunctionBlock>();
                // Stays null when the block name matches no case below, so unknown blocks return
                // null rather than an empty array.
                IParameterTypeData[] parameters = null;

                // C# string switches compare ordinally, so the names must match exactly, including
                // case and spaces.
                switch (functionInstance.Name)
                {
                    // Each entry pairs a native name with the same name plus a '|' suffix as its
                    // IEC 61850 name, and gives it a fixed TypeId so the type keeps one identity
                    // across runs.
                    case "FB1":
                        parameters = new IParameterTypeData[] { _makeAdvancedStepNumericParameter("LD0.SFB1CSWI1.Pos.sboTimeout|CF", "LD0.SFB1CSWI1.Pos.sboTimeout", new Guid("C18399C9-06DB-47D8-8919-A73C1A8C9AB4")),
                                                                _makeBasicSingleChoiceParameter("LD0.SFB1CSWI1.AutoPls.setVal|SP", "LD0.SFB1CSWI1.AutoPls.setVal", new Guid("94AE3B55-09A9-474A-B6D1-32658B38EC36")),
                                                                _makeBasicReadOnlyNumericalParameter("LD0.SFB1CILO1.EnaOpn.stVal|SP", "LD0.SFB1CILO1.EnaOpn.stVal", new Guid("32658B38-09A9-474A-B6D1-32658B38EC36"))};
                        break;
                    case "Appl FB1":
                        parameters = new IParameterTypeData[] { _makeAdvancedStepNumericParameter("LD0.AFB1CSWI1.Pos.sboTimeout|CF", "LD0.AFB1CSWI1.Pos.sboTimeout", new Guid("4d1dd241-06DB-47D8-8919-A73C1A8C9AB4")),
                                                                _makeBasicSingleChoiceParameter("LD0.AFB1CSWI1.AutoPls.setVal|SP", "LD0.AFB1CSWI1.AutoPls.setVal", new Guid("0230f88a-09A9-474A-B6D1-32658B38EC36")),
                                                                _makeBasicReadOnlyNumericalParameter("LD0.AFB1CILO1.EnaOpn.stVal|SP", "LD0.AFB1CILO1.EnaOpn.stVal", new Guid("031db480-09A9-474A-B6D1-32658B38EC36"))};
                        break;
                    case "Appl FB2":
                        parameters = new IParameterTypeData[] { _makeAdvancedStepNumericParameter("LD0.AFB2CSWI1.Pos.sboTimeout|CF", "LD0.AFB2CSWI1.Pos.sboTimeout", new Guid("50c44fb4-06DB-47D8-8919-A73C1A8C9AB4")),
                                                                _makeBasicSingleChoiceParameter("LD0.AFB2CSWI1.AutoPls.setVal|SP", "LD0.AFB2CSWI1.AutoPls.setVal", new Guid("10cffe0a-09A9-474A-B6D1-32658B38EC36")),
                                                                _makeBasicReadOnlyNumericalParameter("LD0.AFB2CILO1.EnaOpn.stVal|SP", "LD0.AFB2CILO1.EnaOpn.stVal", new Guid("af00ac3c-09A9-474A-B6D1-32658B38EC36"))};
                        break;
                }

                return parameters;
            }
            catch (Exception e)
            {
                // The error is logged against the parent IED with the function's caption, and null
                // is returned in place of the array.
                iedNso.LogError(e, "Failed to create parameters for '{0}'.", functionNso.Caption);

                return null;
            }
        }

        /// <summary>
        /// Read-only for every category and visible in each, ranging from 10 to 60000 with default
        /// 100; a step of 0 sets no increment.
        /// </summary>
        private static PSTTypeData _makeBasicReadOnlyNumericalParameter(string iec61850Name, string nativeName, Guid guid)
            =>new PSTTypeData
            {
                Access                     = _makeParamLayers("basic", IEDAccess.RO),
                Caption                    = "ReadOnlyBacicParameter",
                Category                   = ParameterFunction.pfNone,
                DefaultValue               = 100,
                Description                = "ReadOnlyBacicParameter",
                Format                     = "####0",
                IEC61850Name               = iec61850Name,
                Lockable                   = false,
                MaximumValue               = 60000d,
                NativeName                 = nativeName,
                MinimumValue               = 10d,
                Step                       = 0,
                Type                       = ParameterType.ptUInt32,
                TypeId                     = guid,
                Unit                       = "",
                ValueChoice                = _defaultChoices,
            };

        /// <summary>
        /// The choices map "false" to 0 and "true" to 1, while MinimumValue and MaximumValue say 1
        /// to 2; GetRandomParamValue draws from the choice values, so it returns 0 or 1.
        /// </summary>
        private static PSTTypeData _makeBasicSingleChoiceParameter(string iec61850Name, string nativeName, Guid guid)
            => new PSTTypeData
            {
                Access                     = _makeParamLayers("basic", IEDAccess.RW),
                Caption                    = "SingleChoiceParameter",
                Category                   = ParameterFunction.pfNone,
                DefaultValue               = 1,
                Description                = "SingleChoiceParameter",
                Format                     = "####0",
                IEC61850Name               = iec61850Name,
                Lockable                   = false,
                MaximumValue               = 2d,
                NativeName                 = nativeName,
                MinimumValue               = 1d,
                Step                       = 0,
                Type                       = ParameterType.ptSingleChoice,
                TypeId                     = guid,
                Unit                       = "",
                ValueChoice                = new ListElement[] { new ListElement("false", 0L),
                                                                 new ListElement("true" , 1L) },
            };

        /// <summary>
        /// Ranges from 10000 to 60000 in steps of 1000, with the default set to the maximum; the
        /// advanced layer hides it from the BasicSetting category.
        /// </summary>
        private static PSTTypeData _makeAdvancedStepNumericParameter(string iec61850Name, string nativeName, Guid guid)
            =>new PSTTypeData
            {
                Access                     = _makeParamLayers("advanced", IEDAccess.RW),
                Caption                    = "AdvancedStepNumericParameter",
                Category                   = ParameterFunction.pfNone,
                DefaultValue               = 60000,
                Description                = "AdvancedStepNumericParameter",
                Format                     = "####0",
                IEC61850Name               = iec61850Name,
                Lockable                   = false,
                MaximumValue               = 60000d,
                NativeName                 = nativeName,
                MinimumValue               = 10000d,
                Step                       = 1000d,
                Type                       = ParameterType.ptUInt32,
                TypeId                     = guid,
                Unit                       = "",
                ValueChoice                = _defaultChoices,
            };

        /// <summary>
        /// Each known layer gets a new array with all three categories at the given access, and
        /// visibility narrows from basic to advanced to expert. For example, ("Advanced", RO) is
        /// lowercased to "advanced" and gives three RO entries with BasicSetting hidden. An
        /// unrecognised name is logged and gets the shared default array, which is read-write
        /// whatever iedAccess was passed.
        /// </summary>
        private static ParameterAccess[] _makeParamLayers(string paramLayer, IEDAccess iedAccess)
        {
            // Lowercasing makes the layer match without regard to case.
            var layer = paramLayer.ToStringOrNull().ToLowerInvariant();

            switch(layer)
            {
                case "basic":
                    return new[] { new ParameterAccess(category: ParameterCategory.BasicSetting      , iedAccess: iedAccess, visibleInPST: true)
                                 , new ParameterAccess(category: ParameterCategory.DelayTime         , iedAccess: iedAccess, visibleInPST: true)
                                 , new ParameterAccess(category: ParameterCategory.LibraryFunction   , iedAccess: iedAccess, visibleInPST: true)
                                 };
                case "advanced":
                    return new[] { new ParameterAccess(category: ParameterCategory.BasicSetting      , iedAccess: iedAccess, visibleInPST: false)
                                 , new ParameterAccess(category: ParameterCategory.DelayTime         , iedAccess: iedAccess, visibleInPST: true)
                                 , new ParameterAccess(category: ParameterCategory.LibraryFunction   , iedAccess: iedAccess, visibleInPST: true)
                                 };
                case "expert":
                    return new[] { new ParameterAccess(category: ParameterCategory.BasicSetting      , iedAccess: iedAccess, visibleInPST: false)
                                 , new ParameterAccess(category: ParameterCategory.DelayTime         , iedAccess: iedAccess, visibleInPST: false)
                                 , new ParameterAccess(category: ParameterCategory.LibraryFunction   , iedAccess: iedAccess, visibleInPST: true)
                                 };
            }

            PCMUtils.LogDebug("Unknown access layer category '{0}'.", layer);
            return _defaultAccesses;
        }
        #endregion

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check.
        /// </summary>
        public event TypeDataEventHandler typeDataChanged = (_, __) => { };

        #region Constructor
        /// <summary>
        /// Object initializers run after this constructor, so the factories and Clone replace these
        /// defaults; any property not set keeps its type default, such as null strings and zero
        /// ranges.
        /// </summary>
        public PSTTypeData()
        {
            IsParameterVisibleInFunction = true;
            Access = _defaultAccesses;
            ValueChoice = _defaultChoices;
        }
        #endregion

        #region Implementation of IParameterTypeData
        /// <inheritdoc/>
        public ParameterAccess[] Access { get; set; }

        /// <inheritdoc/>
        public string Caption { get; set; }

        /// <inheritdoc/>
        public object DefaultValue { get; set; }

        /// <inheritdoc/>
        public string Description { get; set; }

        /// <inheritdoc/>
        public string Format { get; set; }

        /// <inheritdoc/>
        public string IEC61850Name { get; set; }

        /// <inheritdoc/>
        public double MaximumValue { get; set; }

        /// <inheritdoc/>
        public double MinimumValue { get; set; }

        /// <inheritdoc/>
        public string NativeName { get; set; }

        /// <inheritdoc/>
        public PresentationFormat NativeReperesentation { get; set; }

        /// <inheritdoc/>
        public IParameter Parameter { get; set; }

        /// <inheritdoc/>
        public ParameterType Type { get; set; }

        /// <inheritdoc/>
        public string Unit { get; set; }

        /// <inheritdoc/>
        public ListElement[] ValueChoice { get; set; }
        #endregion

        #region Implementation of IParameterTypeData_v11
        public ParameterFunction Category { get; set; }
        #endregion

        #region Implementation of IParameterTypeData_v12
        /// <summary>
        /// Always returns an empty string; no help reference is kept.
        /// </summary>
        public string OnlineHelpReference => string.Empty;
        #endregion

        #region Implementation of IParameterTypeData_v13
        public bool PassWordProtected { get; set; }
        #endregion

        #region Implementation of IParameterTypeData_v14
        public double Step { get; set; }

        public string OwnerSettingGroup { get; set; }

        /// <summary>
        /// Always null; there is no backing value to set.
        /// </summary>
        public string SpaAddress => null;

        public UnitConversionType UnitConversion { get; set; }
        #endregion

        #region Implementation of IParameterTypeData_v15
        public bool Lockable { get; set; }
        public ParameterMultiplier ParameterMultiplier { get; set; }

        public Guid TypeId { get; set; }

        public bool IsParameterVisibleInFunction { get; set; }
        #endregion

        #region Clone
        /// <summary>
        /// Access and ValueChoice get new arrays of cloned elements, so changing them leaves the
        /// source untouched. DefaultValue is copied as the same object reference. Parameter,
        /// OwnerSettingGroup and event subscribers are not carried over. Select throws
        /// ArgumentNullException if either array has been set to null.
        /// </summary>
        public PSTTypeData Clone()
            => new PSTTypeData
            {
                Access                      = Access.Select(a => a.Clone()).ToArray(),
                Caption                     = Caption,
                Category                    = Category,
                DefaultValue                = DefaultValue,
                Description                 = Description,
                Format                      = Format,
                IEC61850Name                = IEC61850Name,
                IsParameterVisibleInFunction= IsParameterVisibleInFunction,
                Lockable                    = Lockable,
                MaximumValue                = MaximumValue,
                MinimumValue                = MinimumValue,
                NativeName                  = NativeName,
                NativeReperesentation       = NativeReperesentation,
                ParameterMultiplier         = ParameterMultiplier,
                PassWordProtected           = PassWordProtected,
                Step                        = Step,
                TypeId                      = TypeId,
                Type                        = Type,
                Unit                        = Unit,
                UnitConversion              = UnitConversion,
                ValueChoice                 = ValueChoice.Select(v => v.Clone()).ToArray(),
            };
        #endregion

        #region Overrides of Object
        /// <summary>
        /// Appends the native name in brackets when one exists, so a caption
        /// "SingleChoiceParameter" with native name "LD0.SFB1CSWI1.AutoPls.setVal" prints as
        /// "SingleChoiceParameter [LD0.SFB1CSWI1.AutoPls.setVal]".
        /// </summary>
        public override string ToString()
        {
            if(string.IsNullOrEmpty(NativeName))
            {
                return Caption;
            }
            return string.Format("{0} [{1}]", Caption, NativeName);
        }
        #endregion

        #region Random
        /// <summary>
        /// Returns a boxed value whose runtime type depends on Type: double, string, int or
        /// DateTime. Any other type throws.
        /// </summary>
        public object GetRandomParamValue()
        {
            // Seeded from a new Guid, so calls made within the same clock tick still differ.
            var prng = new Random(Guid.NewGuid().GetHashCode());

            switch (Type)
            {
                case ParameterType.ptUInt32:
                    // NextDouble lies in [0, 1), so the result is a double in [Min, Max) and is
                    // not rounded to an integer; for the read-only parameter that is 10 plus r
                    // times 59990.
                    return MinimumValue + (prng.NextDouble() * (MaximumValue - MinimumValue));

                case ParameterType.ptVisString32:
                    var result = new StringBuilder();

                    // MaximumValue is used as the string length, so a maximum of 32 gives 32
                    // characters, and a fractional maximum rounds the length up.
                    for (var i = 0; i < MaximumValue; i++)
                    {
                        // Math.Floor(26 * r + 65) falls between 65 and 90, which Convert.ToChar
                        // turns into an uppercase letter from 'A' to 'Z'.
                        var ch = Convert.ToChar(Convert.ToInt32(Math.Floor((26 * prng.NextDouble()) + 65)));
                        result.Append(ch);
                    }

                    return result.ToString();

                case ParameterType.ptSingleChoice:
                case ParameterType.ptInt32:
                    // The bounds come from the choice values, not from MinimumValue or
                    // MaximumValue. An empty ValueChoice makes Min throw
                    // InvalidOperationException, and values beyond int range are truncated by the
                    // cast.
                    var minIntValue = (int)ValueChoice.Min(val => val.Value);
                    var maxIntValue = (int)ValueChoice.Max(val => val.Value);
                    // Random.Next's upper bound is exclusive, so it is one past the largest choice.
                    return prng.Next(minIntValue, maxIntValue + 1);

                case ParameterType.ptDate:
                    // Days counts whole days from the fixed start to today, and Next is exclusive,
                    // so the result falls between the start and yesterday. A count of zero returns
                    // the start itself.
                    var dateTypeMinValue = new DateTime(2012, 2, 25);
                    var numDays = (DateTime.Today - dateTypeMinValue).Days;
                    return dateTypeMinValue.AddDays(prng.Next(numDays));

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion
    }
}
