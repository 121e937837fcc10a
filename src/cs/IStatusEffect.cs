/*
 * Declares damage and healing for a target. TakeDamage returns a bool and accepts an optional
 * onBlocked callback. HealHP can optionally play an effect.
 */
using System;
using UnityEngine;

namespace CALNEVEL
{
    public interface IStatusEffect
    {
        #region public methods
        bool TakeDamage(DamageData damageData, Action onBlocked = null);

        void HealHP(float amount, bool playEffect = false);

        float GetMaxHP();

        Attributes GetAttributes();
        #endregion
    }
}
