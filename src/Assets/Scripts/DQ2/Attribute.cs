/*
 * Computes game stat values from a base value, flat and percentage "raw" bonuses, and "final"
 * bonuses applied on top. Each Attribute recomputes its cached Value as soon as its base or bonus
 * list changes, so reads cost nothing. Attributes holds one Attribute per Attrib value below END
 * and routes each bonus by its attribute field. The bonus classes do not override Equals, so
 * Contains and Remove match by instance, and removing a bonus needs the same object that was
 * added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    #region Attribute Bonus

    /// <summary>
    /// value is added flat. multiplier is a percentage that is summed with the other raw
    /// multipliers before it is applied.
    /// </summary>
    [Serializable]
    public class RawAttributeBonus
    {
        public Attrib attribute;
        public float value;
        public float multiplier;
        public bool timeBonus;
        
        public RawAttributeBonus() { }
        
        public RawAttributeBonus(Attrib attribute, float v, float m = 0f, bool isTimeBonus = false)
        {
            this.attribute = attribute;
            this.value = v;
            this.multiplier = m;
            this.timeBonus = isTimeBonus;
        }

        public RawAttributeBonus(AttributeChangeDef attribChange, bool isTimeBonus = false)
        {
            this.attribute = attribChange.affectedAttribute;
            this.value = attribChange.baseIncrease;
            this.multiplier = attribChange.multiplier;
            this.timeBonus = isTimeBonus;
        }
    }

    /// <summary>
    /// Each percentage is taken of the total after the flat values, and minimum floors this bonus's
    /// percentage contribution. The parameterless constructor leaves minimum at 0, which floors the
    /// contribution at zero, while the other constructors default to float.MinValue, which sets no
    /// floor.
    /// </summary>
    [Serializable]
    public class FinalAttributeBonus
    {
        public Attrib attribute;
        public float value;
        public float multiplier;
        public float minimum;
        public bool timeBonus;
        
        public FinalAttributeBonus() { }
        
        public FinalAttributeBonus(Attrib attribute, float v, float m, float min = float.MinValue, bool isTimeBonus = false)
        {
            this.attribute = attribute;
            this.value = v;
            this.multiplier = m;
            this.minimum = min;
            this.timeBonus = isTimeBonus;
        }

        public FinalAttributeBonus(AttributeChangeDef attribChange, bool isTimeBonus = false)
        {
            this.attribute = attribChange.affectedAttribute;
            this.value = attribChange.baseIncrease;
            this.multiplier = attribChange.multiplier;
            this.timeBonus = isTimeBonus;
            if (attribChange.useMinimum)
            {
                this.minimum = attribChange.minimum;
            }
            else
            {
                this.minimum = float.MinValue;
            }
        }
    }

    /// <summary>
    /// Holds a single stat. Any bonus whose timeBonus is set makes TimeBuffed true until a
    /// recalculation finds none left.
    /// </summary>
    public class Attribute
    {
        Attrib _attribute;
        float _baseValue;
        List<RawAttributeBonus> _rawBonuses;
        List<FinalAttributeBonus> _finalBonuses;

        float _cachedValue;
        bool _temporarilyBuffed;

        public Attribute(Attrib attribute, float baseValue)
        {
            _attribute = attribute;
            _baseValue = baseValue;
            _cachedValue = 0f;
            _rawBonuses = new List<RawAttributeBonus>();
            _finalBonuses = new List<FinalAttributeBonus>();
            // With no bonuses yet, this sets the cached value to the base value.
            Recalculate();
        }

        public Attrib Attrib { get { return _attribute; } }
        public float BaseValue { get { return _baseValue; } }
        public float Value { get { return _cachedValue; } }
        public bool TimeBuffed { get { return _temporarilyBuffed; } }

        #region Methods
        public void AddToBaseValue(float add)
        {
            _baseValue += add;
            Recalculate();
        }

        public void SetBaseValue(float newBaseValue)
        {
            _baseValue = newBaseValue;
            Recalculate();
        }

        /// <summary>
        /// Adding the same instance twice is ignored. Two separate instances with equal fields both
        /// count.
        /// </summary>
        public void AddRawBonus(RawAttributeBonus bonus)
        {
            if (!_rawBonuses.Contains(bonus))
            {
                _rawBonuses.Add(bonus);
                Recalculate();
            }
        }

        public void RemoveRawBonus(RawAttributeBonus bonus)
        {
            if (_rawBonuses.Contains(bonus))
            {
                _rawBonuses.Remove(bonus);
                Recalculate();
            }
        }

        public void AddFinalBonus(FinalAttributeBonus bonus)
        {
            if (!_finalBonuses.Contains(bonus))
            {
                _finalBonuses.Add(bonus);
                Recalculate();
            }
        }

        public void RemoveFinalBonus(FinalAttributeBonus bonus)
        {
            if (_finalBonuses.Contains(bonus))
            {
                _finalBonuses.Remove(bonus);
                Recalculate();
            }
        }
        #endregion

        /// <summary>
        /// Worked example: base 10 with raw bonuses (5, 20%) and (0, 30%) gives (10+5)×1.5 = 22.5.
        /// A final bonus (2, 10%) raises that to 24.5. A final bonus (0, −50%, min −3) then adds
        /// max(−12.25, −3) = −3, and the 10% adds 2.45, so Value ends at 23.95.
        /// </summary>
        private void Recalculate()
        {
            #region calc
            var value = _baseValue;
            _temporarilyBuffed = false;

            var rawSum = 0f;
            var rawMult = 0f;
            for (var i = 0; i < _rawBonuses.Count; ++i)
            {
                rawSum += _rawBonuses[i].value;
                rawMult += _rawBonuses[i].multiplier;
                if (!_temporarilyBuffed && _rawBonuses[i].timeBonus)
                {
                    _temporarilyBuffed = true;
                }
            }
            value += rawSum;
            value *= (1f + (rawMult / 100f)); // These bonuses are flat percent bonuses

            var finalSum = 0f;
            for (var i = 0; i < _finalBonuses.Count; ++i)
            {
                finalSum += _finalBonuses[i].value;
            }
            value += finalSum;

            var finalEquipmentMult = 0f;
            // Every final percentage uses the same pre-percentage total, so they add together
            // rather than compound.
            for (var i = 0; i < _finalBonuses.Count; ++i)
            {
                var result = value * (_finalBonuses[i].multiplier / 100f);
                finalEquipmentMult += Mathf.Max(result, _finalBonuses[i].minimum);
                if (!_temporarilyBuffed && _finalBonuses[i].timeBonus)
                {
                    _temporarilyBuffed = true;
                }
            }
            value += finalEquipmentMult;

            _cachedValue = value;
            #endregion
        }

        #region Static Methods
        /// <summary>
        /// Returns six hex digits without a leading '#'. AbilityPoints has its own code and every
        /// other attribute gets AttributeGreen.
        /// </summary>
        public static string GetHexColorForAttrib(Attrib attrib)
        {
            string hex = AttributeGreen;
            switch (attrib)
            {
                case Attrib.AbilityPoints:
                    hex = "0099f2";
                    break;
            }
            return hex;
        }

        private const string AttributeGreen = "4ce84c";
        #endregion
    }
    #endregion

    /// <summary>
    /// Indexes its array by casting Attrib to int, so an Attrib at or beyond END would throw
    /// IndexOutOfRangeException.
    /// </summary>
    public class Attributes
    {
        Attribute[] _attributes;

        public Attributes()
        {
            _attributes = new Attribute[(int)Attrib.END];
            for (var i = 0; i < (int)Attrib.END; ++i)
            {
                 _attributes[i] = new Attribute((Attrib)i, 0f);
            }
        }

        /// <summary>
        /// Resets only base values. Bonuses stay attached, so Value can remain nonzero afterwards.
        /// </summary>
        public void ResetValues()
        {
            for (int i = 0; i < (int)Attrib.END; i++)
            {
                _attributes[i].SetBaseValue(0);
            }
        }

        public void SetBaseValue(Attrib attrib, float value)
        {
            _attributes[(int)attrib].SetBaseValue(value);
        }

        public void AddRawBonus(RawAttributeBonus bonus)
        {
            _attributes[(int)bonus.attribute].AddRawBonus(bonus);
        }

        public void RemoveRawBonus(RawAttributeBonus bonus)
        {
            _attributes[(int)bonus.attribute].RemoveRawBonus(bonus);
        }

        public void AddFinalBonus(FinalAttributeBonus bonus)
        {
            _attributes[(int)bonus.attribute].AddFinalBonus(bonus);
        }

        public void RemoveFinalBonus(FinalAttributeBonus bonus)
        {
            _attributes[(int)bonus.attribute].RemoveFinalBonus(bonus);
        }

        public bool GetAttributeTimeBuffed(Attrib attrib)
        {
            return _attributes[(int)attrib].TimeBuffed;
        }

        public float GetAttributeValue(Attrib attrib)
        {
            return _attributes[(int)attrib].Value;
        }

        public float GetAttributeBaseValue(Attrib attrib)
        {
            return _attributes[(int)attrib].BaseValue;
        }

        /// <summary>
        /// Checks the total Value, bonuses included, and not the base. A non-stackable attribute
        /// whose Value is already nonzero ignores the addition.
        /// </summary>
        public void AddToAttribute(Attrib attrib, float value)
        {
            if (_attributes[(int)attrib].Value == 0f || DefManager.IsAttributeStackable(attrib))
            {
                _attributes[(int)attrib].AddToBaseValue(value);
            }
        }

        /// <summary>
        /// Rounds both totals with Mathf.RoundToInt, which sends halves to the even integer, so
        /// 12.6 − 10.5 gives 13 − 10 = 3. The result holds the difference as bonus-free base
        /// values, so its Value equals that difference.
        /// </summary>
        public Attributes AttributeChange(Attributes subtrahend)
        {
            Attributes difference = new Attributes();
            for (int i = 0; i < (int)Attrib.END; i++)
            {
                int subtractedVal = Mathf.RoundToInt(subtrahend.GetAttributeValue((Attrib)i));
                int subtracterVal = Mathf.RoundToInt(_attributes[i].Value);
                difference.SetBaseValue((Attrib)i, subtracterVal - subtractedVal);
            }
            return difference;
        }
    }
}
