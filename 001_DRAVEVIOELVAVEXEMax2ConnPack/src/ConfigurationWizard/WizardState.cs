/*
 * Serializable records kept on the IED object's PDS: the wizard state with its versions and
 * function list, and one entry per function with its instance count.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.ConfigurationWizard
{
    /// <summary>
    /// State of the wizard, serialized and kept in pcm for later usage
    /// </summary>
    [Serializable]
    public class WizardState
    {
        public WizardState()
        {
            // Starts non-null so callers can read FunctionsData before anything is stored.
            FunctionsData = new List<FunctionInstanceData>();
        }

        public string IEDVersion { get; set; }

        public IEC61850Version IEC61850Version { get; set; }

        public List<FunctionInstanceData> FunctionsData { get; set; }

        public override string ToString()
        {
            return Utils.SafeFormat("Example v{0}: {1}", IEDVersion, WizardUtils.ConvertToString(IEC61850Version));
        }
    }

    [Serializable]
    public class FunctionInstanceData
    {
        public string Name { get; set; }

        public int NumberOfInstances { get; set; }

        public string Id { get; set; }

        public override string ToString()
        {
            // Gives, for example, "Breaker :3" for Name "Breaker" and 3 instances.
            return Name + " :" + NumberOfInstances;
        }
    }
}
