/*
 * Builds parameter menu trees for navigator nodes. GetMenu answers only for one DSO type. For that
 * type, the function block's name selects a builder that makes a function group menu holding three
 * leaf menus, each bound to an IEC 61850 path with constraint CF, and wraps it in a root menu
 * named after the block. Root children that share a name are merged under the one with the most
 * leaf children. Assigning Menus rebuilds the child list: children not linked to a setting group
 * come first, linked children with a group come next, and linked children without a group are left
 * out. The setter also sets each child's Parent and its 1-based OriginalPosition. Clone and Sort
 * walk the whole subtree recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using System.Xml.Linq;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.PST
{
    internal class PSTMenu : IParameterMenu
    {
        /// <summary>
        /// Backing list for Menus. The getter hands out a new array each time, so changing that
        /// array leaves the menu unchanged.
        /// </summary>
        private readonly List<PSTMenu> _childMenus;
        private readonly IPCMNavigatorStructureObject _iedNso;
        /// <summary>
        /// When null or empty, OriginalName falls back to Name, and _originalCaption likewise falls
        /// back to Caption.
        /// </summary>
        private string _originalName;
        private string _originalCaption;

        public static PSTMenu GetMenu(IPCMNavigatorStructureObject nso)
        {
            var dsoType = (int)PCMUtils.GetDSOType(nso);

            const int PROTECTION_FUNCTION = 406;
            // Only the type equal to PROTECTION_FUNCTION gets a menu. Every other type returns
            // null.
            switch (dsoType)
            {
                case PROTECTION_FUNCTION:
                    return _makeFunctionMenu(nso);
                default:
                    return null;
            }
        }

        private static PSTMenu _makeFunctionMenu(IPCMNavigatorStructureObject functionNso)
        {
            // Declared outside the try so the catch can log against it. It stays null if
            // GetParentIED throws.
            IPCMNavigatorStructureObject iedNso = null;
            try
            {
                iedNso = PCMUtils.GetParentIED(functionNso);
                var functionBlock = PCMUtils.GetCDSInstance<IFunctionBlock>(functionNso);

                PSTMenu functionMenu = null;

                var childMenus = new List<PSTMenu>();

                // Each case builds a one-element child list. A block name matching no case leaves
                // functionMenu null, and null is returned.
                switch (functionBlock.Name)
                {
                    case "FB1":
                        childMenus.Clear();
                        childMenus.Add(_makeFunctionGroupMenuFB1(iedNso));
                        functionMenu = _makeFunctionRootMenu(iedNso, functionBlock, childMenus);
                        break;
                    case "Appl FB1":
                        childMenus.Clear();
                        childMenus.Add(_makeFunctionGroupMenuAFB1(iedNso));
                        functionMenu = _makeFunctionRootMenu(iedNso, functionBlock, childMenus);
                        break;
                    case "Appl FB2":
                        childMenus.Clear();
                        childMenus.Add(_makeFunctionGroupMenuAFB2(iedNso));
                        functionMenu = _makeFunctionRootMenu(iedNso, functionBlock, childMenus);
                        break;
                }

                return functionMenu;
            }
            catch (Exception e)
            {
                // Any failure while building is logged, and the node gets no menu instead of an
                // exception.
                PCMUtils.LogError(iedNso, e, "Failed to create parameter menu for '{0}'.", functionNso.Caption);
                return null;
            }
        }

        private static PSTMenu _makeFunctionRootMenu(IPCMNavigatorStructureObject iedNso, ICDSObject functionBlock, IEnumerable<PSTMenu> childMenus)
        {
            var functionMenu = new PSTMenu(iedNso)
            {
                Name = functionBlock.Name,
                OriginalName = functionBlock.Name,
                Caption = functionBlock.Description,
                OriginalCaption = functionBlock.Description
            };

            // GroupBy keeps the order in which each name is first seen. A name that occurs once
            // passes through unchanged.
            var finalChildMenus = childMenus.GroupBy(menu => menu.Name).Select(_mergeChildMenus);

            // Assigning through the Menus setter makes each merged child's Parent the new root.
            functionMenu.Menus = finalChildMenus.Cast<IParameterMenu>().ToArray();

            return functionMenu;
        }

        /// <summary>
        /// The first menu in merge order is kept, and the children of the others are appended to
        /// it. For example, A with three leaf children and B with one yields A holding A's children
        /// followed by B's.
        /// </summary>
        private static PSTMenu _mergeChildMenus(IEnumerable<PSTMenu> menus)
        {
            var menusList = menus.ToList();

            if (menusList.Count == 1)
            {
                // Nothing to merge!
                return menusList.Single();
            }

            var sortedMenusList = _sortByMergeOrder(menusList);

            var mainMenu = sortedMenusList.First();
            var mergedMenus = new List<IParameterMenu>(mainMenu.Menus);

            foreach (var menu in sortedMenusList.Skip(1))
            {
                mergedMenus.AddRange(menu.Menus);
            }

            // The setter reorders the children, putting ones not linked to a setting group first.
            // It reparents all of them to mainMenu and renumbers their positions.
            mainMenu.Menus = mergedMenus.ToArray();
            return mainMenu;
        }

        private static ICollection<PSTMenu> _sortByMergeOrder(IEnumerable<PSTMenu> menusToMerge)
        {
            // NOTE: this method performs a best effort to merge the menus. If the menus are sorted (by number of leaf
            // submenus) in descending order, then we should in practice achieve a good result.
            // The trailing .ToList() is so that we do not have to re-sort the list every time to enumerate it...
            return menusToMerge
                .OrderByDescending(m => m.Menus.Count(ch => ch.IsLeafMenu()))
                .ToList();
        }

        /// <summary>
        /// The three builders differ only in the paths they pass. Each path names the same three
        /// settings under that block's own logical nodes.
        /// </summary>
        private static PSTMenu _makeFunctionGroupMenuFB1(IPCMNavigatorStructureObject iedNso)
        {
            var functionGroupMenu = _makeFunctionGroupRootMenu(iedNso);

            var paramMenus = new List<PSTMenu>();

            paramMenus.AddRange(_makeParamMenuSelectTimeout(iedNso, "LD0.SFB1CSWI1.Pos.sboTimeout"));
            paramMenus.AddRange(_makeParamMenuAdaptivePulse(iedNso, "LD0.SFB1CSWI1.AutoPls.setVal"));
            paramMenus.AddRange(_makeParamMenuENA_OPEN(iedNso, "LD0.SFB1CILO1.EnaOpn.stVal"));

            functionGroupMenu.Menus = paramMenus.ToArray();

            return functionGroupMenu;
        }

        private static PSTMenu _makeFunctionGroupMenuAFB1(IPCMNavigatorStructureObject iedNso)
        {
            var functionGroupMenu = _makeFunctionGroupRootMenu(iedNso);

            var paramMenus = new List<PSTMenu>();

            paramMenus.AddRange(_makeParamMenuSelectTimeout(iedNso, "LD0.AFB1CSWI1.Pos.sboTimeout"));
            paramMenus.AddRange(_makeParamMenuAdaptivePulse(iedNso, "LD0.AFB1CSWI1.AutoPls.setVal"));
            paramMenus.AddRange(_makeParamMenuENA_OPEN(iedNso, "LD0.AFB1CILO1.EnaOpn.stVal"));

            functionGroupMenu.Menus = paramMenus.ToArray();

            return functionGroupMenu;
        }

        private static PSTMenu _makeFunctionGroupMenuAFB2(IPCMNavigatorStructureObject iedNso)
        {
            var functionGroupMenu = _makeFunctionGroupRootMenu(iedNso);

            var paramMenus = new List<PSTMenu>();

            paramMenus.AddRange(_makeParamMenuSelectTimeout(iedNso, "LD0.AFB2CSWI1.Pos.sboTimeout"));
            paramMenus.AddRange(_makeParamMenuAdaptivePulse(iedNso, "LD0.AFB2CSWI1.AutoPls.setVal"));
            paramMenus.AddRange(_makeParamMenuENA_OPEN(iedNso, "LD0.AFB2CILO1.EnaOpn.stVal"));

            functionGroupMenu.Menus = paramMenus.ToArray();

            return functionGroupMenu;
        }

        private static PSTMenu _makeFunctionGroupRootMenu(IPCMNavigatorStructureObject iedNso)
        {
            // All three builders use this same name, so their group menus would fall into one
            // group if several were placed under one root.
            return new PSTMenu(iedNso)
            {
                Name = "FunctionGroupMenu",
                OriginalName = "FunctionGroupMenu",
                Caption = "FunctionGroupMenu",
                OriginalCaption = "FunctionGroupMenu"
            };
        }

        private static IEnumerable<PSTMenu> _makeParamMenuSelectTimeout(IPCMNavigatorStructureObject iedNso, string iec61850Name)
        {
            // The one-element list lets callers use AddRange. Because the menu is not
            // setting-group linked, its parent's Menus setter adds it in the first pass.
            return new List<PSTMenu>
            {
                new PSTMenu(iedNso)
                {
                    Caption = "Select timeout",
                    OriginalCaption = "Select timeout",
                    Name = "Select timeout",
                    OriginalName = "Select timeout",
                    IsSettingGroupLinkedParameter = false,
                    IEC61850Name = iec61850Name,
                    FunctionalConstraint = "CF",
                    Menus = new IParameterMenu[]{} // no submenus since it is linked to a parameter
                }
            };
        }

        private static IEnumerable<PSTMenu> _makeParamMenuAdaptivePulse(IPCMNavigatorStructureObject iedNso, string iec61850Name)
        {
            return new List<PSTMenu>
            {
                new PSTMenu(iedNso)
                {
                    Caption = "Adaptive Pulse",
                    OriginalCaption = "Adaptive Pulse",
                    Name = "Adaptive Pulse",
                    OriginalName = "Adaptive Pulse",
                    IsSettingGroupLinkedParameter = false,
                    IEC61850Name = iec61850Name,
                    FunctionalConstraint = "CF",
                    Menus = new IParameterMenu[]{} // no submenus since it is linked to a parameter
                }
            };
        }

        private static IEnumerable<PSTMenu> _makeParamMenuENA_OPEN(IPCMNavigatorStructureObject iedNso, string iec61850Name)
        {
            return new List<PSTMenu>
            {
                new PSTMenu(iedNso)
                {
                    Caption = "ENA_OPEN",
                    OriginalCaption = "ENA_OPEN",
                    Name = "ENA_OPEN",
                    OriginalName = "ENA_OPEN",
                    IsSettingGroupLinkedParameter = false,
                    IEC61850Name = iec61850Name,
                    FunctionalConstraint = "CF",
                    Menus = new IParameterMenu[]{} // no submenus since it is linked to a parameter
                }
            };
        }

        private static string _makeLink(XElement menuElem)
        {
            // The explicit string conversion yields null when the element has no "link" attribute.
            return (string)menuElem.Attribute("link");
        }

        public PSTMenu(IPCMNavigatorStructureObject iedNso)
        {
            Utils.ThrowIfNull(iedNso, nameof(iedNso));
            _iedNso = iedNso;
            _childMenus = new List<PSTMenu>();
        }

        public string Caption { get; set; }
        public string OriginalCaption
        {
            get { return string.IsNullOrEmpty(_originalCaption) ? Caption : _originalCaption; }
            set { _originalCaption = value; }
        }
        /// <summary>
        /// An empty or null IEC61850Name gives null, which ToString shows as the name alone.
        /// </summary>
        public string LinkedParameter => string.IsNullOrEmpty(IEC61850Name) ? null : IEC61850Name;
        public string IEC61850Name { get; set; }
        public string FunctionalConstraint { get; set; }
        public bool IsSettingGroupLinkedParameter { get; set; }
        public bool IsSettingGroupSet => SettingGroup.HasValue;
        public int? SettingGroup { get; set; }
        /// <summary>
        /// Set only by the parent's Menus setter, as the 1-based place in the final child order.
        /// </summary>
        public int OriginalPosition { get; private set; }

        public IParameterMenu[] Menus
        {
            get { return _childMenus.Cast<IParameterMenu>().ToArray(); }
            set
            {
                _childMenus.Clear();
                if (value == null) { return; }

                // Cast throws InvalidCastException if any child is not a PSTMenu. A null value
                // just leaves the menu with no children.
                var children = value.Cast<PSTMenu>().ToList();

                // First add non setting group linked parameters
                children.Where(child => child.IsSettingGroupLinkedParameter == false)
                        .ForEach(_addChildAndAttachParent);


                // Setting group linked parameters that are NOT set are not added
                children.Where(child => child.IsSettingGroupLinkedParameter && child.IsSettingGroupSet == false)
                        .ToList(); // force evaluation

                // Next add any setting group linked parameters that ARE set
                children.Where(child => child.IsSettingGroupLinkedParameter && child.IsSettingGroupSet)
                        .ForEach(_addChildAndAttachParent);

                // Set the original position for each child
                for (var i = 0; i < _childMenus.Count; i++)
                {
                    // For example, children [linked with group 2, plain, linked with no group]
                    // become [plain at 1, linked at 2], and the ungrouped one is dropped.
                    _childMenus[i].OriginalPosition = i + 1; // from 0-based index to 1-based index
                }
            }
        }

        private void _addChildAndAttachParent(PSTMenu child)
        {
            _childMenus.Add(child);
            // Parent is overwritten, so a child assigned to a second menu now points at that menu.
            child.Parent = this;
        }

        public string Name { get; set; }
        public string OriginalName
        {
            get { return string.IsNullOrEmpty(_originalName) ? Name : _originalName; }
            set { _originalName = value; }
        }

        public IParameterMenu Parent { get; private set; }

        public PSTMenu Clone()
        {
            // The copy's Parent stays null until it is added to a menu. OriginalCaption and
            // OriginalName copy the resolved values, so a fallback becomes an explicit value in
            // the copy. OriginalPosition is recomputed for the cloned children.
            return new PSTMenu(_iedNso)
            {
                Caption = Caption,
                OriginalCaption = OriginalCaption,
                IEC61850Name = IEC61850Name,
                FunctionalConstraint = FunctionalConstraint,
                IsSettingGroupLinkedParameter = IsSettingGroupLinkedParameter,
                Name = Name,
                OriginalName = OriginalName,
                Menus = _childMenus.Select(cm => cm.Clone()).Cast<IParameterMenu>().ToArray(),
                SettingGroup = SettingGroup
            };
        }

        public void Sort(IComparer<PSTMenu> comparer = null)
        {
            // Children are sorted at this level and then recursively. OriginalPosition is not
            // updated, so it keeps recording the order set by Menus.
            comparer = comparer ?? Comparer<PSTMenu>.Default;

            _childMenus.Sort(comparer);
            _childMenus.ForEach(cm => cm.Sort(comparer));
        }

        public override string ToString()
        {
            var name = Name ?? Utils.NullString;
            if (string.IsNullOrEmpty(LinkedParameter)) { return name; }
            if (IsSettingGroupLinkedParameter == false)
            {
                return $"{name} -> {LinkedParameter}";
            }
            // A setting-group-linked menu prints like "Name -> path (Setting Group 2)", and a
            // plain linked one prints like "Select timeout -> LD0.SFB1CSWI1.Pos.sboTimeout".
            return $"{name} -> {IEC61850Name} (Setting Group {SettingGroup})";
        }
    }
}
