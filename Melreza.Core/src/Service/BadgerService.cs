/*
 * Tracks badge counts on icons, keyed by IconBadgeIndex, and mirrors their sum to the app's
 * external badge through CrossBadge. The public Set, Add, Minus and Reset methods all route
 * through BadgeIt, which changes the matching Icon's Badge and then recomputes TotalBadge from the
 * whole dictionary. Icons must be present in IconDictionary before updates for their index have
 * any effect. ResetDictionnary swaps in an empty dictionary.
 */
using SyneRex.CoreShared.Common.Enum;
using Melreza.Core.Service.Interface;
using Melreza.Core.Views.Pages.Accueil.Control;
using Plugin.Badge;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melreza.Core.Service
{
    public class BadgerService : IBadgerService
    {
        private enum Operator
        {
            Set,
            Add,
            Minus,
            Reset
        }
        private int _totalBadge;
        public int TotalBadge
        {
            get => _totalBadge;
            set
            {
                // Equal values are skipped, so the platform badge is only pushed when the total
                // actually changes.
                if (value != _totalBadge)
                {
                    _totalBadge = value;
                    CrossBadge.Current.SetBadge(value);
                }
            }
        }
        public void UpdateExternalBadge()
        {
            // Sums the Badge of every registered icon. For example, icons at 2 and 3 give 5, and
            // an empty dictionary gives 0.
            TotalBadge = IconDictionary.Select(p => p.Value.Badge).Sum();
        }

        public Dictionary<Enumerator.IconBadgeIndex, Icon> IconDictionary { get; set; }

        private void BadgeIt(Operator op, Enumerator.IconBadgeIndex index, Int32 number)
        {
            // An empty dictionary or an unregistered index changes no icon, but the total is still
            // recomputed below.
            if (IconDictionary?.Any() == true && IconDictionary.TryGetValue(index, out Icon iconView))
            {
                switch (op)
                {
                    case Operator.Set:
                        iconView.Badge = number;
                        break;
                    case Operator.Add:
                        iconView.Badge += number;
                        break;
                    case Operator.Minus:
                        // No lower bound is applied: a Badge of 1 minus 3 becomes -2, and that
                        // negative value feeds into the sum.
                        iconView.Badge -= number;
                        break;
                    case Operator.Reset:
                        iconView.Badge = 0;
                        break;
                }
            }
            UpdateExternalBadge();
        }

        public void Set(Enumerator.IconBadgeIndex index, Int32 number)
        {
            BadgeIt(Operator.Set, index, number);
        }
        public void Add(Enumerator.IconBadgeIndex index, Int32 number)
        {
            BadgeIt(Operator.Add, index, number);
        }
        public void Minus(Enumerator.IconBadgeIndex index, Int32 number)
        {
            BadgeIt(Operator.Minus, index, number);
        }
        public void Reset(Enumerator.IconBadgeIndex index)
        {
            // The number is passed only to fill the parameter; the Reset case ignores it and sets
            // 0.
            BadgeIt(Operator.Reset, index, 0);
        }

        /// <summary>
        /// Icons registered before this call no longer count, but TotalBadge keeps its old value
        /// until the next Set, Add, Minus or Reset.
        /// </summary>
        public void ResetDictionnary()
        {
            IconDictionary = new Dictionary<Enumerator.IconBadgeIndex, Icon>();
        }

        public BadgerService()
        {
            IconDictionary = new Dictionary<Enumerator.IconBadgeIndex, Icon>();
        }
    }
}
