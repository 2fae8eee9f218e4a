using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Globals
{
    public enum CommunicationMode
    {
        None,
        TestAndProgrammingKey,
        ProgrammingOnlyKey,
        Serial,
        Bluetooth,
        Ethernet
    }

    public enum ModuleType
    {
        Core,
        Hmi,
        ExternalModule
    }

    public enum TestKind
    {
        None,
        SingleTest,
        TestSequence,
        TripTest
    }


    /// <summary>
    /// Each Description text is the message shown for that outcome.
    /// </summary>
    public enum TestOutcome
    {
        [Description("Device tripped.")]
        Tripped,

        [Description("Device not tripped.")]
        NotTripped,

        [Description("Test stopped.")]
        Stopped,

        [Description("Trip test OK.")]
        TripTestOK,

        [Description("Trip test failed.")]
        TripTestFailed,

        [Description("Test preconditions not satisfied.")]
        PreconditionsNotSatisfied,

        [Description("Device disconnected.")]
        CommunicationError,
    }


    /// <summary>
    /// Result codes. 1 to 11 are transport errors, values from 32769 are device exceptions, and the
    /// higher values are application and status messages.
    /// </summary>
    public enum MessageId
    {
        /// <summary>
        /// No errors this result code set in order to pass Status test
        /// </summary>
        ErrorOk = 0,

        TimeoutError = 1,

        InvalidResponseError = 2,

        CrcError = 3,

        WritePortError = 8,

        ReadPortError = 9,

        NotInitializedPortError = 10,

        LockTimeoutError = 11,
        

        /// <summary>
        /// Function number in a request was not recognized by the server.
        /// </summary>
        IllegalFunctionException = 32769,

        /// <summary>
        /// Address in a request is not valid for this server.
        /// </summary>
        IllegalDataAddressException = 32770,

        /// <summary>
        /// Value in registers is not valid. Some of the on-device registers has value outside of valid range.
        /// </summary>
        IllegalDataValueException = 32771,

        /// <summary>
        /// An unrecoverable error occurred while the server was attempting to perform the requested action.
        /// </summary>
        SlaveDeviceFailureException = 32772,

        /// <summary>
        /// The server is engaged in processing a long–duration program command.
        /// The client (master) should retransmit the message later when the server (slave) is free.
        /// </summary>
        SlaveDeviceBusyException = 32774,

        /// <summary>
        /// The gateway is misconfigured or overloaded.
        /// </summary>
        GatewayPathUnavailableException = 32778,

        /// <summary>
        /// No response was obtained from the target device. Usually means that the device is not present on the network.
        /// </summary>
        GatewayFailedToRespondException = 32779,

        /// <summary>
        /// Protection settings containing XML is invalid
        /// </summary>
        InvalidProtectionSettings = 36864,

        /// <summary>
        /// Protection name dont match with parameter
        /// </summary>
        ProtectionNameMismatch = 36865,

        /// <summary>
        /// When xml parsing fail because it contain somethingelse
        /// </summary>
        InvalidXml = 36866,

        /// <summary>
        /// Device was disconnected during communication because User disconect or is deconnected unexpedtedly.
        /// </summary>
        DeviceDisconnected = 40960,

        /// <summary>
        /// Transmission was interrupted by an external electromagnetic interference or by manipulation. 
        /// Wires should be checked (especially the shielding) and interfering device (if exists) should be turned off.
        /// </summary>
        EmiInterference = 40961,

        /// <summary>
        /// The device is not OK (there is internal and external alarm(s)). Communication was successfully established. 
        /// Some sensitive operations (like testing, programming) may fail depending on the alarm state.
        /// </summary>
        DeviceAlarm = 40962,

        /// <summary>
        /// CommunicationMode is Undefined or DeviceType of the device is undefined
        /// </summary>
        UnknownCommunicationParams = 61440,

        /// <summary>
        /// Frame from the test sequence is incomplete (only present in accumulated responses, should be excluded from sent responses)
        /// </summary>
        FrameIncomplete = 61441,

        /// <summary>
        /// Codes from here to EndTripTest mark the stages of a test run.
        /// </summary>
        TestPreconditionsEvaluation = 61442,

        TestPreconditionsNotSatisfied = 61443,

        TestPrologue = 61444,

        TestWaveforms = 61445,

        StartTest = 61446,

        TestProgress = 61447,

        TestEpilogue = 61448,

        EndTest = 61449,

        StartTripTest = 61450,

        EndTripTest = 61451,

       

        /// <summary>
        /// Handle message when a command is processed of select operator
        /// </summary>
        CommandOk = 61456,

        /// <summary>
        /// Fail and Ok codes for opening, closing and aborting programming.
        /// </summary>
        OpenProgrammingFail = 61457,

        OpenProgrammingOk = 61458,

        CloseProgrammingFail = 61459,

        CloseProgrammingOk = 61460,


        AbortProgrammingFail = 61461,

        AbortProgrammingOk = 61462,

        PageVisibilityChanged = 61463,

        
        /// <summary>
        /// Request to submit settings page
        /// </summary>
        SubmitPage = 61464,

       
        /// <summary>
        /// Request to refresh settings from HMI
        /// </summary>
        RefreshPage = 61465,

        /// <summary>
        /// Outcomes of importing and saving files.
        /// </summary>
        ImportedFile = 61466,

        ImportFileFailed = 61467,

        SavedFile = 61468,

        SaveFileFailed = 61469,

        WritePopulateCloud = 61470,

        /// <summary>
        /// Code for trace messages.
        /// </summary>
        Trace = 61696,
    }

    public interface ITitle
    {
        // ReSharper disable once UnusedMemberInSuper.Global
        string Title { get; }
    }


    public interface INamed
    {
        string Name { get; }
    }
}
