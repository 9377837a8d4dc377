/*
 * Holds the switches and comparers that steer simplification, with value equality, a hash, copying
 * and a text form. The Set methods never change the instance they are called on; each returns a
 * Clone with one field changed, so one options object can be shared and varied per call. ToString
 * writes the name of each set flag it covers, followed by a comma. The string constructor reads
 * such text back by searching for each name, so the two form a round trip for most flags.
 */
using System;
using System.Collections.Generic;

namespace Solver2 {
    public class SimplifyOptions {
        /// <summary>
        /// Equals compares this and MultiplicationComparer with object.Equals, so two instances are
        /// equal only when their comparers are equal under the comparers' own Equals.
        /// </summary>
        public IComparer<Node> AdditionComparer = ComparerPolynomialFormAddition.Comparer();
        public IComparer<Node> MultiplicationComparer = ComparerPolynomialFormMultiplication.Comparer();
        /// <summary>
        /// Defaults to Rational. Coefficient is compared, hashed and cloned, but ToString does not
        /// write it and the string constructor does not read it.
        /// </summary>
        public CoefficientType Coefficient = CoefficientType.Rational;
        public bool CombineUnlikeTerms = false;
        public bool DontConvertToReal = false;
        public bool PreferSinAndCos = false;
        public bool PreferExpandDoubleAngles = false;
        /// <summary>
        /// Defaults to true. It is neither written by ToString nor read by the string constructor,
        /// so options built from text always have it on.
        /// </summary>
        public bool CombineToComplexFraction = true;
        public bool PushInLog = true;
        public bool CombineNumericLogs = false;
        public bool DontCombineLog = false;
        /// <summary>
        /// ForceBaseTen, ShowLogDetail, ForceRadians and ForceDegrees take no part in Equals or
        /// GetHashCode, so options that differ only in them compare equal.
        /// </summary>
        public bool ForceBaseTen = false;
        public bool ShowLogDetail = false;
        
        public bool ForceToSingle = false;
        public bool Orig = false;
        
        public bool DivideIt = false;
        public bool NoImage = false;
        public bool NoReduce = false;
        public bool ForceArrange = false;
        public bool NoArrange = false;
        public bool DontFactor = false;
        public bool NoRational = false;
        public bool MakeDecimal = false;
        public bool NoSimpOnFactor = false;
        public bool NoExpand = false;

        public bool InFraction = false;
        public bool NoMultiply = false;
        public bool DontMultiply = false;
        /// <summary>
        /// Defaults to true, unlike most flags. The string constructor can set it but never clear
        /// it, so options built from text always have it on.
        /// </summary>
        public bool NoDoubleTriple = true;
        public bool NoSinCos = false;
        public bool NoMinimize = false;
        public bool MultiplyIt = false;
        public bool MultiplyOut = false;
        public bool NoReorder = false;
        public bool NoCheckMultiplyOut = false;

        public bool ForceDivideOut = false;
        /// <summary>
        /// Clone copies ForceRadians and ForceDegrees, although Equals ignores both.
        /// </summary>
        public bool ForceRadians = false;
        public bool ForceDegrees = false;
        
        /// <summary>
        /// Leaves every field at its initialiser value, for example Coefficient Rational, PushInLog
        /// true and NoDoubleTriple true.
        /// </summary>
        public SimplifyOptions() {
            
        }

        /// <summary>
        /// Returns false for null or any other type. Comparers go through object.Equals, which also
        /// treats two null comparers as equal; the flags are compared by value.
        /// </summary>
        public override bool Equals(object o) {
            var so = o as SimplifyOptions;
            if (so == null) {
                return false;
            }
            return
                Equals(AdditionComparer, so.AdditionComparer) &&
                Equals(MultiplicationComparer, so.MultiplicationComparer) &&
                Equals(Coefficient, so.Coefficient) &&
                CombineUnlikeTerms == so.CombineUnlikeTerms &&
                PreferSinAndCos == so.PreferSinAndCos &&
                PreferExpandDoubleAngles == so.PreferExpandDoubleAngles &&
                CombineToComplexFraction == so.CombineToComplexFraction &&
                PushInLog == so.PushInLog &&
                CombineNumericLogs == so.CombineNumericLogs &&
                DontCombineLog == so.DontCombineLog &&
                ForceToSingle == so.ForceToSingle &&
                Orig == so.Orig &&
                DivideIt == so.DivideIt &&
                NoImage == so.NoImage &&
                NoReduce == so.NoReduce &&
                ForceArrange == so.ForceArrange &&
                NoArrange == so.NoArrange &&
                DontFactor == so.DontFactor &&
                NoRational == so.NoRational &&
                MakeDecimal == so.MakeDecimal &&
                NoSimpOnFactor == so.NoSimpOnFactor &&
                NoExpand == so.NoExpand &&
                InFraction == so.InFraction &&
                NoMultiply == so.NoMultiply &&
                DontMultiply == so.DontMultiply &&
                NoDoubleTriple == so.NoDoubleTriple &&
                NoSinCos == so.NoSinCos &&
                NoMinimize == so.NoMinimize &&
                MultiplyIt == so.MultiplyIt &&
                MultiplyOut == so.MultiplyOut &&
                NoReorder == so.NoReorder &&
                NoCheckMultiplyOut == so.NoCheckMultiplyOut &&
                DontConvertToReal == so.DontConvertToReal &&
                ForceDivideOut == so.ForceDivideOut;
        }

        /// <summary>
        /// Adds a distinct weight for each set flag, from 1 for CombineUnlikeTerms up to 30 for
        /// ForceDivideOut, on top of the comparer and Coefficient hashes. Weights can collide:
        /// CombineUnlikeTerms plus PreferSinAndCos adds 1 + 2 = 3, the same as
        /// PreferExpandDoubleAngles alone. DontConvertToReal is compared in Equals but not hashed;
        /// hashing a subset of the compared fields still gives equal objects equal codes.
        /// </summary>
        public override int GetHashCode() {
            // Accumulates in a long so that adding two int hashes and the flag weights cannot
            // overflow. In the default unchecked context, the final cast to int keeps only the low
            // 32 bits.
            var code = 0L;
            if (AdditionComparer != null) {
                code += AdditionComparer.GetHashCode();
            }

            if (MultiplicationComparer != null) {
                code += MultiplicationComparer.GetHashCode();
            }

            code += Coefficient.GetHashCode();

            // With default flags the fixed part of the sum is 4 + 5 + 23 = 32, from
            // CombineToComplexFraction, PushInLog and NoDoubleTriple.
            if (CombineUnlikeTerms) {
                code += 1;
            }

            if (PreferSinAndCos) {
                code += 2;
            }

            if (PreferExpandDoubleAngles) {
                code += 3;
            }

            if (CombineToComplexFraction) {
                code += 4;
            }

            if (PushInLog) {
                code += 5;
            }

            if (CombineNumericLogs) {
                code += 6;
            }

            if (DontCombineLog) {
                code += 7;
            }

            if (ForceToSingle) {
                code += 8;
            }

            if (Orig) {
                code += 9;
            }

            if (DivideIt) {
                code += 10;
            }

            if (NoImage) {
                code += 11;
            }

            if (NoReduce) {
                code += 12;
            }

            if (ForceArrange) {
                code += 13;
            }

            if (NoArrange) {
                code += 14;
            }

            if (DontFactor) {
                code += 15;
            }

            if (NoRational) {
                code += 16;
            }

            if (MakeDecimal) {
                code += 17;
            }

            if (NoSimpOnFactor) {
                code += 18;
            }

            if (NoExpand) {
                code += 19;
            }

            if (InFraction) {
                code += 20;
            }

            if (NoMultiply) {
                code += 21;
            }

            if (DontMultiply) {
                code += 22;
            }

            if (NoDoubleTriple) {
                code += 23;
            }

            if (NoSinCos) {
                code += 24;
            }

            if (NoMinimize) {
                code += 25;
            }

            if (MultiplyIt) {
                code += 26;
            }

            if (MultiplyOut) {
                code += 27;
            }

            if (NoReorder) {
                code += 28;
            }

            if (NoCheckMultiplyOut) {
                code += 29;
            }

            if (ForceDivideOut) {
                code += 30;
            }

            return (int)code;
        }

        /// <summary>
        /// Shallow copy: the comparer references are shared, not duplicated. ForceBaseTen and
        /// ShowLogDetail are not copied and take their defaults in the new instance.
        /// </summary>
        public SimplifyOptions Clone() {
            // The new instance runs its field initialisers first, so any field not assigned below
            // keeps its default rather than taking the source's value.
            var so = new SimplifyOptions();
            so.AdditionComparer = AdditionComparer;
            so.MultiplicationComparer = MultiplicationComparer;
            so.Coefficient = Coefficient;
            so.CombineUnlikeTerms = CombineUnlikeTerms ;
            so.PreferSinAndCos = PreferSinAndCos ;
            so.PreferExpandDoubleAngles = PreferExpandDoubleAngles ;
            so.CombineToComplexFraction = CombineToComplexFraction ;
            so.PushInLog = PushInLog ;
            so.CombineNumericLogs  = CombineNumericLogs;
            so.DontCombineLog  = DontCombineLog;
            so.ForceToSingle = ForceToSingle ;
            so.Orig = Orig ;
            so.DivideIt = DivideIt ;
            so.NoImage = NoImage ;
            so.NoReduce = NoReduce;
            so.ForceArrange = ForceArrange;
            so.NoArrange = NoArrange ;
            so.DontFactor = DontFactor ;
            so.NoRational = NoRational ;
            so.MakeDecimal = MakeDecimal ;
            so.NoSimpOnFactor = NoSimpOnFactor ;
            so.NoExpand = NoExpand ;
            so.InFraction = InFraction ;
            so.NoMultiply = NoMultiply ;
            so.DontMultiply = DontMultiply ;
            so.NoDoubleTriple = NoDoubleTriple ;
            so.NoSinCos = NoSinCos ;
            so.NoMinimize = NoMinimize ;
            so.MultiplyIt = MultiplyIt ;
            so.MultiplyOut = MultiplyOut ;
            so.NoReorder = NoReorder ;
            so.NoCheckMultiplyOut = NoCheckMultiplyOut ;
            so.ForceRadians = ForceRadians;
            so.ForceDegrees = ForceDegrees;
            so.DontConvertToReal = DontConvertToReal;
            so.ForceDivideOut = ForceDivideOut;
            return so;
        }

        /// <summary>
        /// Copy-on-write. The receiver is left untouched, and the returned copy differs only in
        /// CombineUnlikeTerms, apart from the fields Clone does not carry.
        /// </summary>
        public SimplifyOptions SetCombieUnlikeTerms(bool setting = true) {
            var so = Clone();
            so.CombineUnlikeTerms = setting;
            return so;
        }

        /// <summary>
        /// Same copy-on-write pattern, applied to PreferExpandDoubleAngles.
        /// </summary>
        public SimplifyOptions SetPreferExpandDoubleAngles(bool setting = true) {
            var so = Clone();
            so.PreferExpandDoubleAngles = setting;
            return so;
        }

        public SimplifyOptions SetCombineToComplexFraction(bool setting = true) {
            var so = Clone();
            so.CombineToComplexFraction = setting;
            return so;
        }

        /// <summary>
        /// Passing false turns off PushInLog, which is on by default.
        /// </summary>
        public SimplifyOptions SetPushInLog(bool setting = true) {
            var so = Clone();
            so.PushInLog = setting;
            return so;
        }

        /// <summary>
        /// Builds options from text by substring search, not by splitting on commas. A name inside
        /// a longer one would also match, so "MultiplyOut" is looked for with "NoCheckMultiplyOut"
        /// taken out, and "DontMultiply" sets NoMultiply only if "NoMultiply" appears on its own. A
        /// null csv throws.
        /// </summary>
        public SimplifyOptions(string csv) {
            // Field initialisers still run before this body, so flags not found keep their
            // defaults and the body can only turn flags on. Matching is case-sensitive and ignores
            // separators, so "NoReduceNoExpand" sets both. Names it never searches for, such as
            // PushInLog, CombineNumericLogs and ForceArrange, keep their defaults even when the
            // text contains them.
            if (csv.Contains("CombineUnlikeTerms")) {
                CombineUnlikeTerms = true;
            }

            if (csv.Contains("PreferSinAndCos")) {
                PreferSinAndCos = true;
            }

            if (csv.Contains("PreferExpandDoubleAngles")) {
                PreferExpandDoubleAngles = true;
            }

            if (csv.Contains("DontCombineLog")) {
                DontCombineLog = true;
            }

            if (csv.Contains("ForceToSingle")) {
                ForceToSingle = true;
            }

            // A plain substring test: "Orig" anywhere in the text, even inside another word, sets
            // Orig.
            if (csv.Contains("Orig")) {
                Orig = true;
            }

            if (csv.Contains("DivideIt")) {
                DivideIt = true;
            }

            if (csv.Contains("NoImage")) {
                NoImage = true;
            }

            if (csv.Contains("NoReduce")) {
                NoReduce = true;
            }

            if (csv.Contains("NoArrange")) {
                NoArrange = true;
            }

            if (csv.Contains("DontFactor")) {
                DontFactor = true;
            }

            if (csv.Contains("NoRational")) {
                NoRational = true;
            }

            if (csv.Contains("MakeDecimal")) {
                MakeDecimal = true;
            }

            if (csv.Contains("NoSimpOnFactor")) {
                NoSimpOnFactor = true;
            }

            if (csv.Contains("NoExpand")) {
                NoExpand = true;
            }

            if (csv.Contains("InFraction")) {
                InFraction = true;
            }

            if (csv.Contains("NoMultiply")) {
                NoMultiply = true;
            }

            if (csv.Contains("DontMultiply")) {
                DontMultiply = true;
            }

            if (csv.Contains("NoDoubleTriple")) {
                NoDoubleTriple = true;
            }

            if (csv.Contains("NoSinCos") ) {
                NoSinCos = true;
            }

            if (csv.Contains("NoMinimize")) {
                NoMinimize = true;
            }

            if (csv.Contains("MultiplyIt")) {
                MultiplyIt = true;
            }

            // Every "NoCheckMultiplyOut" is stripped first. "NoCheckMultiplyOut," leaves ",", so
            // MultiplyOut stays false, while "NoCheckMultiplyOut,MultiplyOut," leaves
            // ",MultiplyOut," and sets it.
            if (csv.Replace("NoCheckMultiplyOut", "").Contains("MultiplyOut")) {
                MultiplyOut = true;
            }

            if (csv.Contains("NoReorder")) {
                NoReorder = true;
            }

            // Tested against the unaltered csv, so it is set independently of MultiplyOut.
            if (csv.Contains("NoCheckMultiplyOut")) {
                NoCheckMultiplyOut = true;
            }
        }

        /// <summary>
        /// Emits each set flag it covers as "Name," in a fixed order, so the result ends with a
        /// comma and is empty when no such flag is set. With defaults it returns
        /// "PushInLog,NoDoubleTriple,". CombineToComplexFraction, DontConvertToReal, ShowLogDetail,
        /// ForceArrange, ForceDivideOut, ForceBaseTen, ForceRadians, ForceDegrees, Coefficient and
        /// the comparers are not written.
        /// </summary>
        public override string ToString() {
            var str = "";
            if (CombineUnlikeTerms) {
                str += "CombineUnlikeTerms,";
            }

            if (PreferSinAndCos) {
                str += "PreferSinAndCos,";
            }

            if (PreferExpandDoubleAngles) {
                str += "PreferExpandDoubleAngles,";
            }

            if (PushInLog) {
                str += "PushInLog,";
            }

            if (CombineNumericLogs) {
                str += "CombineNumericLogs,";
            }

            if (DontCombineLog) {
                str += "DontCombineLog,";
            }

            if (ForceToSingle) {
                str += "ForceToSingle,";
            }

            if (Orig) {
                str += "Orig,";
            }

            if (DivideIt) {
                str += "DivideIt,";
            }

            if (NoImage) {
                str += "NoImage,";
            }

            if (NoReduce) {
                str += "NoReduce,";
            }

            if (NoArrange) {
                str += "NoArrange,";
            }

            if (DontFactor) {
                str += "DontFactor,";
            }

            if (NoRational) {
                str += "NoRational,";
            }

            if (MakeDecimal) {
                str += "MakeDecimal,";
            }

            if (NoSimpOnFactor) {
                str += "NoSimpOnFactor,";
            }

            if (NoExpand) {
                str += "NoExpand,";
            }

            if (InFraction) {
                str += "InFraction,";
            }

            if (NoMultiply) {
                str += "NoMultiply,";
            }

            if (DontMultiply) {
                str += "DontMultiply,";
            }

            if (NoDoubleTriple) {
                str += "NoDoubleTriple,";
            }

            if (NoSinCos ) {
                str += "NoSinCos,";
            }

            if (NoMinimize) {
                str += "NoMinimize,";
            }

            if (MultiplyIt ) {
                str += "MultiplyIt,";
            }

            if (MultiplyOut) {
                str += "MultiplyOut,";
            }

            if (NoReorder) {
                str += "NoReorder,";
            }

            if (NoCheckMultiplyOut) {
                str += "NoCheckMultiplyOut,";
            }

            // Passing this text to the string constructor sets the same names again, except
            // PushInLog and CombineNumericLogs, which it does not read back.
            return str;
        }
    }
}
