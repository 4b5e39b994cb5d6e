/*
 * Holds the coefficients of a x^2 + b x + c = 0 and solves the equation once in the constructor.
 * The real roots are exposed as a read-only list in ascending order. Coefficients and roots have
 * private setters, so they are fixed after construction. IntersectionCompute.LineAndCircle reads
 * the two roots to build intersection points.
 */
using System.Collections.ObjectModel;

namespace Sytazo.Mathematics
{
    /// <summary>
    /// 代表一元二次方程相关计算。
    /// </summary>
    [System.Obsolete("相关类型无法实现跨平台，因此请使用 Sytazo.Windows 中的同名类型。")]
    public class QuadraticEquation
    {
        /// <summary>
        /// 初始化 <see cref="Sytazo.Mathematics.QuadraticEquation"/> 类的新实例。
        /// </summary>
        /// <param name="a"> 一元二次方程的平方项系数。 </param>
        /// <param name="b"> 一元二次方程的一次项系数。 </param>
        /// <param name="c"> 常数。 </param>
        public QuadraticEquation(double a, double b, double c)
        {
            if (!Finite.IsFinite(a))
            {
                throw new System.ArgumentException("a 数值无效。", nameof(a));
            }
            if (!Finite.IsFinite(b))
            {
                throw new System.ArgumentException("b 数值无效。", nameof(b));
            }
            if (!Finite.IsFinite(c))
            {
                throw new System.ArgumentException("c 数值无效。", nameof(c));
            }
            // With both a and b near zero there is no equation to solve, so this is rejected. An a
            // near zero on its own is allowed, and Solve treats the equation as linear.
            if (Nearly.Equals(a, 0) && Nearly.Equals(b, 0))
            {
                throw new System.ArgumentException("a和b不能全部为0。", nameof(a));
            }

            this.A = a;
            this.B = b;
            this.C = c;
            // Solve must run after A, B and C are assigned because it reads them; Roots stays null
            // until it runs.
            this.Solve();
        }

        /// <summary>
        /// 获取一元二次方程的平方项系数。
        /// </summary>
        public double A
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取一元二次方程的一次项系数。
        /// </summary>
        public double B
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取一元二次方程的常数项。
        /// </summary>
        public double C
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取方程的根。
        /// </summary>
        public ReadOnlyCollection<double> Roots
        {
            get;
            private set;
        }

        #region private void Solve()

        /// <summary>
        /// 求出一元二次方程的两个根。
        /// </summary>
        private void Solve()
        {
            // Within 1E-5 of zero, A is treated as 0 and the single root is -C / B. B is not near
            // zero here, because the constructor rejected that pairing.
            if (Nearly.Equals(this.A, 0))
            {
                this.Roots = new ReadOnlyCollection<double>(new[] { (-this.C / this.B) });
                return;
            }

            // 计算判别式。
            var discriminant = this.B * this.B - 4 * this.A * this.C;

            // 有【一实根】
            if (Nearly.Equals(discriminant, 0))
            {
                // 当b的平方-4ac等于0时，两根x1,x2相等。
                var x = -this.B / (2 * this.A);
                // A discriminant within 1E-5 of zero counts as one double root, so near-tangent
                // cases return a single entry.
                this.Roots = new ReadOnlyCollection<double>(new double[] { x });
                return;
            }

            // 有【两不等实根】
            if (discriminant > 0)
            {
                // 当b的平方-4ac大于0时，两根x1,x2不相等。
                double x1, x2;
                // x1 = (-b + √(b^2-4ac)) / 2a
                x1 = (-this.B + System.Math.Sqrt(discriminant)) / (2 * this.A);
                // x2 = (-b - √(b^2-4ac)) / 2a
                x2 = (-this.B - System.Math.Sqrt(discriminant)) / (2 * this.A);

                // 如果x1比x2小，则首项是x1，
                // 如果x1等于或大于比x2，则首向是x2。
                var roots = x1 < x2 ? new double[] { x1, x2 } : new double[] { x2, x1 };

                // Example: x^2 - 3x + 2 has discriminant 1, so x1 = 2 and x2 = 1, stored in
                // ascending order as [1, 2].
                this.Roots = new ReadOnlyCollection<double>(roots);
                return;
            }

            // 无实根。
            this.Roots = new ReadOnlyCollection<double>(new double[0]);
        }

        #endregion private void Solve()
    }
}
