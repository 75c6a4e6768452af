/*
 * Tracks current HP against a derived maximum. MaxHp is the base maximum. OnChange rebuilds
 * CurrMaxHp from MaxHp scaled by CurrMaxHpPro plus CurrMaxHpAppend, then shifts current HP by the
 * change in maximum. The Hp object belongs to the caller, so changes made here are seen by whoever
 * holds it.
 */
using System;

namespace HotUpdateScripts
{
    /// <summary>
    /// 生命值
    /// </summary>
    public class HealthPoint
    {
        public FixedNumeric Hp;
        public AttributeNumeric MaxHp;
        public AttributeNumeric CurrMaxHp;
        public AttributeNumeric CurrMaxHpPro;
        public AttributeNumeric CurrMaxHpAppend;
        private FixedNumeric MinMaxHp;

        public int Value
        {
            get { return (int)Hp.Value; }
        }

        public int MaxValue
        {
            get { return (int)CurrMaxHp.Value; }
        }

        public HealthPoint(FixedNumeric pHp)
        {
            Hp = pHp;
            MaxHp = new AttributeNumeric(pHp.Value);
            CurrMaxHp = new AttributeNumeric(pHp.Value);
            CurrMaxHpPro = new AttributeNumeric(0f);
            CurrMaxHpAppend = new AttributeNumeric(0f);
            MinMaxHp = new FixedNumeric(pHp.Value / 2f);
            OnChange();
        }

        public void OnChange()
        {
            int oldMax = MaxValue;
            // Feeds the totals of the three AttributeNumeric values into CurrMaxHp's base, so
            // CurrMaxHp's own components still apply on top.
            CurrMaxHp.SetBase((MaxHp.Fixed * ((FixedPoint)1 + CurrMaxHpPro.Fixed) + CurrMaxHpAppend.Fixed).Scalar);
            int newMax = (int)CurrMaxHp.Value;
            int diff = newMax - oldMax;
            if (diff > 0)
            {
                Add(diff);
            }
            else
            {
                // Max 1000 to 800 at HP 900 loses 200 and leaves 700. At HP 100 the drop exceeds
                // HP, so it loses max(0, 100 - 800) = 0 and HP stays 100.
                int lost = diff * -1 > Value ? Math.Max(0, Value - newMax) : diff * -1;
                Minus(lost);
            }
        }

        public void Reset()
        {
            Hp.Set(CurrMaxHp.Value);
        }

        public void Minus(float value)
        {
            // Capped at current HP, so positive amounts never take HP below zero.
            value = Math.Min(value, Hp.Value);
            Hp.Minus(value);
        }

        public void Add(float value)
        {
            // Any gain past the cap sets HP to exactly CurrMaxHp.
            if (Hp.Fixed + value > CurrMaxHp.Fixed)
            {
                Reset();
            }
            else
            {
                Hp.Add(value);
            }
        }

        public float Overflow(float value)
        {
            if (Hp.Fixed + value > CurrMaxHp.Fixed)
            {
                return (Hp.Fixed + value - CurrMaxHp.Fixed).Scalar;
            }
            return 0f;
        }

        public float Percent()
        {
            // The two-decimal result is truncated: 333 of 1000 gives 0.33.
            return (Hp.Fixed / CurrMaxHp.Fixed).Scalar;
        }

        public float LostPercent()
        {
            return ((CurrMaxHp.Fixed - Hp.Fixed) / CurrMaxHp.Fixed).Scalar;
        }

        public float PercentHealth(float pct)
        {
            return (CurrMaxHp.Fixed * pct).Scalar;
        }

        public float Deduct()
        {
            return (CurrMaxHp.Fixed - Hp.Fixed).Scalar;
        }

        public bool IsFull()
        {
            return Hp.Fixed == CurrMaxHp.Fixed;
        }
    }
}
