using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.CDS
{
    /// <summary>
    /// Immutable type representing a list of <see cref="EnumElement"/>.
    /// </summary>
    internal class TypeEnumList : ITypeEnumList
    {
        /// <summary>
        /// Shared instance handed out by Empty; its Enums array has zero length.
        /// </summary>
        private static readonly TypeEnumList _empty = new TypeEnumList();
        /// <summary>
        /// Initializes a new empty instance of the <see cref="TypeEnumList"/> class. 
        /// </summary>
        public TypeEnumList()
        {
            // An empty array rather than null, so every lookup on an empty list simply finds
            // nothing.
            Enums = Enumerable.Empty<EnumElement>().ToArray();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TypeEnumList"/> class with the given <paramref name="list"/>. 
        /// </summary>
        /// <param name="list">Collection of enum elements. Cannot be null.</param>
        /// <exception cref="ArgumentNullException"><paramref name="list"/> is null.</exception>
        public TypeEnumList(IEnumerable<EnumElement> list)
        {
            Utils.ThrowIfNull(list);
            // ToArray copies the sequence, so later changes to the source collection do not reach
            // this instance.
            this.Enums = list.ToArray();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TypeEnumList"/> with the given <paramref name="args"/>.
        /// </summary>
        /// <param name="args">Enum elements. May be null.</param>
        public TypeEnumList(params EnumElement[] args)
        {
            // The array is kept as passed, not copied; changes the caller makes to an explicit
            // array stay visible here.
            Enums = args;
        }

        /// <summary>
        /// Gets shared empty instance of this type.
        /// </summary>
        public static TypeEnumList Empty => _empty;

        /// <summary>
        /// Gets the array of enum elements.
        /// </summary>
        public EnumElement[] Enums { get; private set; }

        /// <inheritdoc/>
        public int GetIndex(Guid objectId)
        {
            // Lookups return the first match in array order, so with duplicates the earlier
            // element wins. With no match, Array.Find yields default(EnumElement) and the member
            // is read from that.
            return Array.Find(Enums, e => e.Id == objectId).Index;
        }

        /// <inheritdoc/>
        public int GetIndex(string name)
        {
            return Array.Find(Enums, e => e.Value == name).Index;
        }

        /// <inheritdoc/>
        public Guid GetObjectId(int enumIndex)
        {
            return Array.Find(Enums, e => e.Index == enumIndex).Id;
        }

        /// <inheritdoc/>
        public string GetTextValue(Guid objectId)
        {
            return Array.Find(Enums, e => e.Id == objectId).Value;
        }

        /// <inheritdoc/>
        public string GetTextValue(int enumIndex)
        {
            return Array.Find(Enums, e => e.Index == enumIndex).Value;
        }
    }
}
