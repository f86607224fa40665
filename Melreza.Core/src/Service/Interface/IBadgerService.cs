/*
 * Keeps a badge count per IconBadgeIndex and exposes the matching Icon controls in a dictionary.
 * Set, Add and Minus change one badge by a number. Reset acts on one badge and ResetDictionnary on
 * the whole dictionary.
 */
using SyneRex.CoreShared.Common.Enum;
using Melreza.Core.Views.Pages.Accueil.Control;
using System.Collections.Generic;

namespace Melreza.Core.Service.Interface
{
    public interface IBadgerService
    {
        Dictionary<Enumerator.IconBadgeIndex, Icon> IconDictionary { get; }

        void Set(Enumerator.IconBadgeIndex index, int number);

        void Add(Enumerator.IconBadgeIndex index, int number);

        void Minus(Enumerator.IconBadgeIndex index, int number);

        void Reset(Enumerator.IconBadgeIndex index);

        void ResetDictionnary();
    }
}
