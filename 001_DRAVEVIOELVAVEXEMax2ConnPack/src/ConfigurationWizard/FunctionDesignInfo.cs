/*
 * Describes a function block by id, name, description and instance count, with a readable one-line
 * form. A comparer treats two descriptions as equal only when all four values match, so sets and
 * Distinct can remove duplicates.
 */
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using System.Collections.Generic;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.ConfigurationWizard
{
    public class FunctionDesignInfo
    {
        public FunctionDesignInfo(string name, string description, string id, int instances)
        {
            this.Name = name;
            this.Description = description;
            this.Instances = instances;
            this.Id = id;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        /// <summary>
        /// Instances is the only writable value, and it feeds both Equals and GetHashCode, so
        /// changing it while the object sits in a hashed collection leaves it under the wrong hash.
        /// </summary>
        public int Instances { get; set; }

        public override string ToString()
        {
            // Instances 2, Name "Feeder" and a null Description give "[2] Feeder: (no
            // description)".
            return Utils.SafeFormat("[{0}] {1}: {2}",
                Instances,
                Name ?? "(no name)",
                Description ?? "(no description)");
        }
    }

    public class FunctionDesignInfoComparer : IEqualityComparer<FunctionDesignInfo>
    {
        public bool Equals(FunctionDesignInfo x, FunctionDesignInfo y)
        {
            return x.Name == y.Name
                && x.Id == y.Id
                && x.Description == y.Description
                && x.Instances == y.Instances;
        }

        /// <summary>
        /// Id and Instances are always mixed in, and Description and Name only when non-null.
        /// Values that are equal under Equals therefore produce equal hashes.
        /// </summary>
        public int GetHashCode(FunctionDesignInfo obj)
        {
            int hash = 41;
            hash = hash * 101 + obj.Id.GetHashCode();
            hash = hash * 101 + obj.Instances.GetHashCode();
            if (obj.Description != null)
            {
                hash = hash * 101 + obj.Description.GetHashCode();
            }
            if (obj.Name != null)
            {
                hash = hash * 101 + obj.Name.GetHashCode();
            }

            return hash;
        }
    }

}
