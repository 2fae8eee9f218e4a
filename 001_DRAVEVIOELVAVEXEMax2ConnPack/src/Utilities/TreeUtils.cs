/*
 * Walks trees given only a parent accessor or a children accessor. AncestorsAndSelf follows
 * getParent upward until it returns null. DescendantsAndSelf visits nodes depth-first in pre-order
 * using an explicit stack. The methods are lazy iterators, so work happens only as results are
 * enumerated, and the versions without Self skip the starting item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities
{
    internal static class TreeUtils
    {
        public static IEnumerable<T> AncestorsAndSelf<T>(this T treeItem, Func<T, T> getParent) where T : class
        {
            // Because this is an iterator, the null check runs at the first MoveNext, not when the
            // method is called.
            Utils.ThrowIfNull(treeItem, nameof(treeItem));

            yield return treeItem;

            var parent = getParent(treeItem);
            while (parent != null)
            {
                yield return parent;
                parent = getParent(parent);
            }
        }

        public static IEnumerable<T> Ancestors<T>(this T treeItem, Func<T, T> getParent) where T : class
        {
            return AncestorsAndSelf(treeItem, getParent).Skip(1);
        }

        public static IEnumerable<T> DescendantsAndSelf<T>(this T treeItem, Func<T, IEnumerable<T>> getChildNodes) where T : class
        {
            Utils.ThrowIfNull(treeItem, nameof(treeItem));
            var nodes = new Stack<T>(Utils.Yield(treeItem));

            while (nodes.Any())
            {
                var node = nodes.Pop();
                yield return node;

                var children = getChildNodes(node);
                // A null child collection is treated as a leaf.
                if (children != null)
                {
                    // Children are pushed in reverse so the first child is popped first. For
                    // example, A with children B and C, where B has child D, yields A, B, D, C.
                    foreach (var child in children.Reverse())
                    {
                        nodes.Push(child);
                    }
                }
            }
        }

        public static IEnumerable<T> Descendants<T>(this T treeItem, Func<T, IEnumerable<T>> getChildNodes) where T : class
        {
            return DescendantsAndSelf(treeItem, getChildNodes).Skip(1);
        }
    }
}
