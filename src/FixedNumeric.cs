/*
 * Mutable holder for one FixedPoint that takes float input. Every Set, Add and Minus rounds the
 * argument to hundredths before storing, so Add(0.004f) leaves the value unchanged.
 */
namespace HotUpdateScripts
{
    /// <summary>
    /// 定点数值
    /// </summary>
    public class FixedNumeric
    {
        private FixedPoint BaseValue;

        public FixedPoint Fixed
        {
            get { return BaseValue; }
        }

        public float Value
        {
            get { return BaseValue.Scalar; }
        }

        public FixedNumeric(float pData = 0f)
        {
            Set(pData);
        }

        public float GetValue(float pDefault)
        {
            // Zero counts as unset, so a stored 0 returns pDefault.
            return Value != 0f ? Value : pDefault;
        }

        public float Set(float value)
        {
            BaseValue = value;
            return BaseValue.Scalar;
        }

        /// <summary>
        /// Stores the FixedPoint as is, with no further rounding.
        /// </summary>
        public float Set(FixedPoint value)
        {
            BaseValue = value;
            return BaseValue.Scalar;
        }

        public float Add(float value)
        {
            BaseValue += value;
            return BaseValue.Scalar;
        }

        public float Minus(float value)
        {
            BaseValue -= value;
            return BaseValue.Scalar;
        }
    }
}
