using System;

namespace DRAREREX.Framework.UI.Layouts.Springs
{
    /// <summary>
    /// A spring: a length with a minimum, a preferred and a maximum value, which takes the preferred one until a
    /// value is set. The sum of two springs has the sums of their bounds; setting its value shares the value out
    /// so that both are compressed (below the preferred) or stretched (above it) by the same share of their range,
    /// the second taking what the first leaves, so the parts always add up to the value set.
    /// </summary>
    public abstract class Spring
    {
        private int? _value;

        public abstract int Minimum { get; }

        public abstract int Preferred { get; }

        public abstract int Maximum { get; }

        public static Spring Constant(int value)
        {
            return Constant(value, value, value);
        }

        public static Spring Constant(int minimum, int preferred, int maximum)
        {
            return new ConstantSpring(minimum, preferred, maximum);
        }

        public static Spring Sum(Spring first, Spring second)
        {
            return new SumSpring(first, second);
        }

        public int GetValue()
        {
            return _value ?? Preferred;
        }

        public virtual void SetValue(int value)
        {
            _value = value;
        }

        /// <summary>The share of its range by which the spring is stretched (positive) or compressed (negative).</summary>
        protected double GetStrain()
        {
            var range = rangeTowards(GetValue());
            return range == 0 ? 0 : (double)(GetValue() - Preferred) / range;
        }

        protected void SetStrain(double strain)
        {
            SetValue(Preferred + (int)Math.Round(strain * rangeTowards(strain < 0 ? Minimum : Maximum)));
        }

        private int rangeTowards(int value)
        {
            return value < Preferred ? Preferred - Minimum : Maximum - Preferred;
        }

        private class ConstantSpring : Spring
        {
            public ConstantSpring(int minimum, int preferred, int maximum)
            {
                Minimum = minimum;
                Preferred = preferred;
                Maximum = maximum;
            }

            public override int Minimum { get; }

            public override int Preferred { get; }

            public override int Maximum { get; }
        }

        private class SumSpring : Spring
        {
            private readonly Spring _first;
            private readonly Spring _second;

            public SumSpring(Spring first, Spring second)
            {
                _first = first;
                _second = second;
            }

            public override int Minimum => _first.Minimum + _second.Minimum;

            public override int Preferred => _first.Preferred + _second.Preferred;

            public override int Maximum => _first.Maximum + _second.Maximum;

            public override void SetValue(int value)
            {
                base.SetValue(value);
                _first.SetStrain(GetStrain());
                _second.SetValue(value - _first.GetValue());
            }
        }
    }
}
