/*
 * Holds one stat as five fixed-point components and keeps a cached total in step with them. Every
 * Set, Add and Minus method changes one component and then calls OnChange, which recomputes the
 * total from the formula in the class summary, so Fixed and Value reflect the latest setter call.
 * The component fields are public, so code that changes one of them directly must call OnChange
 * itself before the total is current.
 */
using System;

namespace HotUpdateScripts
{
    /// <summary>
    /// 属性数值
    /// (基础值 * (1 + 百分比) + 附加值) * (1 + buff百分比) + buff值，最小为0
    /// </summary>
    public class AttributeNumeric
    {
        /// <summary>
        /// Cached total, rounded to hundredths like every FixedPoint; OnChange is the only writer.
        /// </summary>
        private FixedPoint FixedValue;
        public FixedNumeric BaseValue;
        public FixedNumeric AppendValue;
        public FixedNumeric ProValue;
        public FixedNumeric BuffValue;
        public FixedNumeric BuffProValue;

        public FixedPoint Fixed
        {
            get { return FixedValue; }
        }

        public float Value
        {
            get { return FixedValue.Scalar; }
        }

        /// <summary>
        /// Components start at zero, so after SetBase runs OnChange a new instance totals pData, or
        /// 0 when pData is negative.
        /// </summary>
        public AttributeNumeric(float pData = 0f)
        {
            BaseValue = new FixedNumeric(0f);
            ProValue = new FixedNumeric(0f);
            AppendValue = new FixedNumeric(0f);
            BuffProValue = new FixedNumeric(0f);
            BuffValue = new FixedNumeric(0f);
            SetBase(pData);
        }

        /// <summary>
        /// Each setter returns the changed component's new value, not the recomputed total; read
        /// Value or Fixed for the total.
        /// </summary>
        public float SetBase(float value)
        {
            BaseValue.Set(value);
            OnChange();
            return BaseValue.Value;
        }

        public float AddBase(float value)
        {
            BaseValue.Add(value);
            OnChange();
            return BaseValue.Value;
        }

        public float MinusBase(float value)
        {
            BaseValue.Minus(value);
            OnChange();
            return BaseValue.Value;
        }

        public float SetAppend(float value)
        {
            AppendValue.Set(value);
            OnChange();
            return AppendValue.Value;
        }

        public float AddAppend(float value)
        {
            AppendValue.Add(value);
            OnChange();
            return AppendValue.Value;
        }

        public float MinusAppend(float value)
        {
            AppendValue.Minus(value);
            OnChange();
            return AppendValue.Value;
        }

        public float SetPro(float value)
        {
            ProValue.Set(value);
            OnChange();
            return ProValue.Value;
        }

        public float AddPro(float value)
        {
            ProValue.Add(value);
            OnChange();
            return ProValue.Value;
        }

        public float MinusPro(float value)
        {
            ProValue.Minus(value);
            OnChange();
            return ProValue.Value;
        }

        public float SetBuff(float value)
        {
            BuffValue.Set(value);
            OnChange();
            return BuffValue.Value;
        }

        public float AddBuff(float value)
        {
            BuffValue.Add(value);
            OnChange();
            return BuffValue.Value;
        }

        public float MinusBuff(float value)
        {
            BuffValue.Minus(value);
            OnChange();
            return BuffValue.Value;
        }

        public float SetBuffPro(float value)
        {
            BuffProValue.Set(value);
            OnChange();
            return BuffProValue.Value;
        }

        public float AddBuffPro(float value)
        {
            BuffProValue.Add(value);
            OnChange();
            return BuffProValue.Value;
        }

        public float MinusBuffPro(float value)
        {
            BuffProValue.Minus(value);
            OnChange();
            return BuffProValue.Value;
        }

        public void OnChange()
        {
            // Worked example: base 100, pro 0.2, append 10, buff pro 0.1, buff 5 give (100 × 1.2 +
            // 10) × 1.1 + 5 = 148; each FixedPoint multiply truncates to hundredths, so long
            // chains can lose 0.01 per step.
            FixedValue = (BaseValue.Fixed * ((FixedPoint)1 + ProValue.Fixed) + AppendValue.Fixed) * ((FixedPoint)1 + BuffProValue.Fixed) + BuffValue.Fixed;
            // Negative totals become 0; the float from Math.Max converts back through FixedPoint's
            // implicit operator.
            FixedValue = Math.Max(0f, FixedValue.Scalar);
        }
    }
}
