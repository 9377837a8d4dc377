/*
 * Represents a product subject as fourteen independent boolean flags and turns them into short
 * lowercase keys. name() reports one key: it picks the first set flag in its own fixed order and
 * falls back to "algebra". AllNames() yields a key for every set flag in a different order, and
 * the Only checks count those keys. ResetProdID builds an instance from a title string, and
 * SetProductName clears every flag before raising the single one chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Solver
{
    public class ProductName
    {
        public bool isGraphing = false;
        public bool isBasicMath = false;
        public bool isPreAlgebra = false;
        public bool isAlgebra = false;
        public bool isPhysics = false;
        public bool isPreCalculus = false;
        public bool isCalculus = false;
        public bool isGeometry = false;
        public bool isLinearAlgebra = false;
        public bool isFiniteMath = false;
        public bool isChemistry = false;
        public bool isStatistics = false;
        public bool isEconomics = false;
        public bool isTrigonometry = false;

        /// <summary>
        /// Checks run in a fixed priority, so when several flags are set the earliest wins:
        /// isGraphing and isCalculus both true give "graph". With no flag set, the final default
        /// also returns "algebra".
        /// </summary>
        public string name()
        {
            if (isGraphing)
                return "graph";

            if (isBasicMath)
                return "basicmath";

            if (isPreAlgebra)
                return "prealgebra";

            if (isAlgebra)
                return "algebra";

            if (isPhysics)
                return "physics";

            if (isPreCalculus)
                return "precalculus";

            if (isCalculus)
                return "calculus";

            if (isGeometry)
                return "geometry";

            if (isLinearAlgebra)
                return "linearalgebra";

            if (isFiniteMath)
                return "finitemath";

            if (isChemistry)
                return "chemistry";

            if (isStatistics)
                return "statistics";

            if (isEconomics)
                return "econ";

            if (isTrigonometry)
                return "trigonometry";

            // if no product is specified, default to algebra
            return "algebra";  
        }

        /// <summary>
        /// Lazily yields one key per true flag, in an order that starts with algebra and differs
        /// from name(). With no flag set it yields nothing, whereas name() still returns "algebra".
        /// </summary>
        public IEnumerable<string> AllNames()
        {
            if (isAlgebra)
                yield return "algebra";

            if (isBasicMath)
                yield return "basicmath";

            if (isPreAlgebra)
                yield return "prealgebra";

            if (isPreCalculus)
                yield return "precalculus";

            if (isCalculus)
                yield return "calculus";

            if (isLinearAlgebra)
                yield return "linearalgebra";

            if (isFiniteMath)
                yield return "finitemath";

            if (isStatistics)
                yield return "statistics";

            if (isTrigonometry)
                yield return "trigonometry";

            if (isChemistry)
                yield return "chemistry";

            if (isGeometry)
                yield return "geometry";

            if (isGraphing)
                yield return "graph";

            if (isEconomics)
                yield return "econ";

            if (isPhysics)
                yield return "physics";
        }

        /// <summary>
        /// True only when calculus is the sole flag set; calculus plus statistics gives two keys
        /// and so false. Each call runs the AllNames enumeration again.
        /// </summary>
        public bool IsCalculusOnly()
        {
            return isCalculus && AllNames().Count() == 1;
        }

        /// <summary>
        /// Same single-flag test as IsCalculusOnly, applied to statistics.
        /// </summary>
        public bool IsStatisticsOnly()
        {
            return isStatistics && AllNames().Count() == 1;
        }

        public bool IsChemistryOnly()
        {
            return isChemistry && AllNames().Count() == 1;
        }

        /// <summary>
        /// Both parameters point into the same object, since getP.isX is cleared along with the
        /// rest and setP is an alias of that very field. Setting setP before the clearing would
        /// leave every flag false.
        /// </summary>
        private static void SetProductName(ref ProductName getP, ref bool setP)
        {
            getP.isBasicMath = false;
            getP.isPreAlgebra = false;
            getP.isAlgebra = false;
            getP.isLinearAlgebra = false;
            getP.isTrigonometry = false;
            getP.isPreCalculus = false;
            getP.isCalculus = false;
            getP.isChemistry = false;
            getP.isStatistics = false;
            getP.isFiniteMath = false;
            getP.isEconomics = false;
            getP.isGraphing = false;
            getP.isGeometry = false;
            getP.isPhysics = false;
            setP = true;
        }

        /// <summary>
        /// Sets at most one flag from the product part of a title. Example: "Solver: Calculus I"
        /// splits into "Solver" and "Calculus I", which starts with "Calculus" and sets isCalculus.
        /// Only the second piece is read, and only eight subjects are recognised. Any other text
        /// returns an instance with no flag set, whose name() is "algebra". A null title throws at
        /// Split.
        /// </summary>
        internal static ProductName ResetProdID(string getTitle)
        {
            ProductName _p = new ProductName();

            // Split on the whole ": " string, so "A: B" gives "A", "B". A title without ": "
            // has no product part and leaves every flag false.
            string[] parsedTitle = getTitle.Split(new[] { ": " }, StringSplitOptions.None);
            if (parsedTitle.Length < 2)
                return _p;

            // Tests are prefix matches tried in turn and the first match wins. "Pre-Algebra" never
            // reaches a false hit on "Algebra", because StartsWith compares only the start of the
            // text.
            if (parsedTitle[1].StartsWith("Basic Math"))
                SetProductName(ref _p, ref _p.isBasicMath);
            else if (parsedTitle[1].StartsWith("Pre-Algebra"))
                SetProductName(ref _p, ref _p.isPreAlgebra);
            else if (parsedTitle[1].StartsWith("Algebra"))
                SetProductName(ref _p, ref _p.isAlgebra);
            else if (parsedTitle[1].StartsWith("Trigonometry"))
                SetProductName(ref _p, ref _p.isTrigonometry);
            else if (parsedTitle[1].StartsWith("Precalculus"))
                SetProductName(ref _p, ref _p.isPreCalculus);
            else if (parsedTitle[1].StartsWith("Calculus"))
                SetProductName(ref _p, ref _p.isCalculus);
            else if (parsedTitle[1].StartsWith("Statistics"))
                SetProductName(ref _p, ref _p.isStatistics);
            else if (parsedTitle[1].StartsWith("Graphing"))
                SetProductName(ref _p, ref _p.isGraphing);
            return _p;
        }
    }
}
