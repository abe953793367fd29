/*
 * Forwards every call unchanged to MinMarginControllHandlerSource.
 */
using System.Collections.Generic;
using SelroTro.MotoDB.Kontrahent.Models;
using SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit;

namespace SelroTro.MotoDB.Kontrahent.DiscoutGroup
{
    public class MinMarginControlHandler : IMinMarginControlHandler
    {
        private readonly MinMarginControllHandlerSource _zrodlo;

        public MinMarginControlHandler(MinMarginControllHandlerSource zrodlo)
        {
            _zrodlo = zrodlo;
        }

        public List<ProfileMargin> GetGroupsWithoutMinMarginControl(int contractorId)
        {
            return _zrodlo.GetGroupsWithoutMinMarginControl(contractorId);
        }

        /// <summary>
        /// These are explicit implementations, so InsertUpdateDiscoutPosition and RemovePosition
        /// can be called only through an IMinMarginControlHandler reference;
        /// GetGroupsWithoutMinMarginControl is public on the class.
        /// </summary>
        bool IMinMarginControlHandler.InsertUpdateDiscoutPosition(int contractorId, DiscoutGroupPosition position)
        {
            return _zrodlo.InsertUpdateDiscoutPosition(contractorId, position);
        }

        bool IMinMarginControlHandler.RemovePosition(int contractorId, DiscoutGroupPosition position)
        {
            return _zrodlo.RemovePosition(contractorId, position);
        }
    }
}
