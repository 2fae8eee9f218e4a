/*
 * One creation rule whose PID instances run from InitialInstanceNumber. MaxNumberOfInstances 3
 * gives 1, 2, 3, zero gives none, and a negative count makes Enumerable.Range throw.
 */
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.CDS
{
    internal class FBCreationRule: IFBCreationRule
    {
        public FBCreationRule(int maxNumberOfInstances)
        {
            MaxNumberOfInstances = maxNumberOfInstances;
        }

        public double CycleTimeMs { get { return CDSUtils.DefaultTaskTime; } }
        public PIDFnInstance[] GetPIDInstanceList()
        {
            return Enumerable.Range(CDSUtils.InitialInstanceNumber, MaxNumberOfInstances).Select(i => new PIDFnInstance(i, 0, false)).ToArray();
        }

        public bool IsTimeDriven { get { return false; } }
        public int MaxNumberOfInstances { get; private set; }
    }
}
