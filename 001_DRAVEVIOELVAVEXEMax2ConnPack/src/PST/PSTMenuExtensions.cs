/*
 * Extension methods that walk a tree of PSTMenu nodes, upward through Parent and downward through
 * Menus, by passing fixed selector functions to generic traversal helpers, and that pick out leaf
 * menus, which are the menus linked to a parameter.
 */
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.PST
{
    static class PSTMenuExtensions
    {
        #region Ancestors
        public static IEnumerable<PSTMenu> AncestorsAndSelf(this PSTMenu menu)
            => menu.AncestorsAndSelf(_getParent);

        public static IEnumerable<PSTMenu> Ancestors(this PSTMenu menu)
            => menu.Ancestors(_getParent);

        private static PSTMenu _getParent(PSTMenu child)
            => child.Parent as PSTMenu;
        #endregion

        #region Descendants
        public static IEnumerable<PSTMenu> DescendantsAndSelf(this PSTMenu menu)
            => menu.DescendantsAndSelf(_getChildMenus);

        public static IEnumerable<PSTMenu> Descendants(this PSTMenu menu)
            => menu.Descendants(_getChildMenus);

        /// <summary>
        /// Cast is lazy, so a child that is not a PSTMenu throws InvalidCastException only when
        /// enumeration reaches it.
        /// </summary>
        private static IEnumerable<PSTMenu> _getChildMenus(PSTMenu parent)
            => parent.Menus.Cast<PSTMenu>();
        #endregion

        #region Leafs
        public static IEnumerable<PSTMenu> LeafMenus(this PSTMenu menu)
            => menu.Descendants().Where(IsLeafMenu);

        public static IEnumerable<IParameterMenu> LeafMenus(this IParameter menu)
            => (menu as PSTMenu).LeafMenus();

        /// <summary>
        /// The cast sends the call to the IParameterMenu overload; without it, overload resolution
        /// would bind to this method again and recurse without end.
        /// </summary>
        public static bool IsLeafMenu(this PSTMenu menu)
            => (menu as IParameterMenu).IsLeafMenu();

        /// <summary>
        /// A menu is a leaf exactly when LinkedParameter is neither null nor empty.
        /// </summary>
        public static bool IsLeafMenu(this IParameterMenu menu)
            => !string.IsNullOrEmpty(menu.LinkedParameter);
        #endregion
    }
}
