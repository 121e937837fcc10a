/*
 * Confirmation prompt styles, numbered YesNo 0 through Error 3 in declared order.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum ConfirmRequestType
    {
        YesNo,
        OK,
        GoldPurchase,
        Error
    }
}
