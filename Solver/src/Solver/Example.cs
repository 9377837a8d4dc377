/*
 * Builds and serves worked-example text for each solver topic. ProblemsOfKind maps a kind of input
 * to sample problems. Init, run once under a lock, walks TopicData.Topics; for each topic whose
 * example kind is in that map, it derives a title, stores it in the three title tables and the
 * topic's practiceTest, and converts every problem into input notation, AsciiMath, MathML and
 * LaTeX in the static Variables tables. Instances pair a Subject with a complexity and read those
 * tables back by the subject's id, so Init must have filled them first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.RegularExpressions;
using Solver.Core;
using Solver.General;

namespace Solver
{
    /// <summary>
    /// Example problems for the topics. Each topic's example field in the catalogue names the
    /// kind of input the topic takes; Init fills the example tables with that kind's problems,
    /// simplest first, and each example picks one of them by its complexity.
    /// </summary>
    public class Example
    {
        /// <summary>Culture of the MathML in the examples table.</summary>
        public static CultureInfo ci = CultureInfo.InvariantCulture;

        /// <summary>1 is the simplest of the topic's examples; higher picks harder ones.</summary>
        public int complexity = 1;

        /// <summary>
        /// Its id is the key Pick looks up in the Variables example tables, which Fill keys by the
        /// topic number from TopicData.Topics.
        /// </summary>
        private readonly Subject _subject;

        /// <summary>
        /// The problems of each kind of input, in the solver's text (signs are added by Init),
        /// simplest first.
        /// </summary>
        private static readonly Dictionary<string, string[]> ProblemsOfKind = new Dictionary<string, string[]>
        {
            // Algebra
            { "poly", new[] { "x^2^+5x+6", "2x^2^-3x-5", "x^3^-2x^2^-5x+6", "3x^4^-2x^3^+x^2^-7x+4" } },
            { "simple_poly", new[] { "3x+2x-4", "4x^2^+3x-x^2^+7" } },
            { "basic_oper", new[] { "3+4*2", "12/4-2*3+5" } },
            { "operations", new[] { "2(x+3)-4x", "3x(x-2)+5(x+1)" } },
            { "distributive", new[] { "3(x+4)", "-2x(3x-5)" } },
            { "foil", new[] { "(x+2)(x+3)", "(2x-1)(3x+4)" } },
            { "combine", new[] { "3x+5-2x+1", "4x^2^-3x+2x^2^+7x-5" } },
            { "exponent", new[] { "x^3^x^4^", "(2x^2^)^3^" } },
            { "negexp", new[] { "x^-2^", "(3x^-2^)/(y^-3^)" } },
            { "degree", new[] { "x^3^+2x-1", "4x^5^-x^2^+3" } },
            { "fact_any", new[] { "x^2^+5x+6", "2x^2^+7x+3", "x^3^-8" } },
            { "fact_tri", new[] { "x^2^+7x+12", "3x^2^-10x+8" } },
            { "diff_squares", new[] { "x^2^-9", "4x^2^-25" } },
            { "sum_cubes", new[] { "x^3^+8", "27x^3^+1" } },
            { "diff_cubes", new[] { "x^3^-27", "8x^3^-1" } },
            { "gcf", new[] { "6x^2^+9x", "4x^3^-8x^2^+12x" } },
            { "tri_sq", new[] { "x^2^+6x+9", "4x^2^-12x+9" } },
            { "grouping", new[] { "x^3^+2x^2^+3x+6", "2x^3^-x^2^+6x-3" } },
            { "poly_roots", new[] { "x^3^-6x^2^+11x-6", "x^4^-5x^2^+4" } },
            { "poly_roots_func", new[] { "f(x)=x^3^-6x^2^+11x-6", "f(x)=x^4^-5x^2^+4" } },
            { "factor_theorem", new[] { "f(x)=x^3^-7x-6", "f(x)=2x^3^-3x^2^-11x+6" } },
            { "poly_div", new[] { "(x^2^+5x+6)/(x+2)", "(2x^3^-3x^2^-3x+2)/(x-2)" } },
            { "lcm_list", new[] { "4,6", "x^2^-4,x+2" } },
            { "lcd_list", new[] { "(1)/(4),(1)/(6)", "(1)/(x^2^-1),(1)/(x+1)" } },
            { "rational", new[] { "(x^2^-4)/(x+2)", "(x^2^+5x+6)/(x^2^-9)" } },
            { "simp_rational", new[] { "(6x^2^)/(3x)", "(x^2^-1)/(x-1)" } },
            { "add_rational", new[] { "(1)/(x)+(2)/(x+1)", "(3)/(x-2)+(x)/(x+2)" } },
            { "subtract_rational", new[] { "(3)/(x)-(1)/(x+1)", "(x)/(x-1)-(2)/(x+1)" } },
            { "multiply_rational", new[] { "(x)/(3)*(6)/(x^2^)", "(x+1)/(x-2)*(x^2^-4)/(x+1)" } },
            { "root", new[] { "~;2;(50)~", "~;3;(54x^4^)~" } },
            { "radical", new[] { "~;2;(72)~", "~;2;(18x^3^)~" } },
            { "radical_denom", new[] { "(1)/(~;2;(2)~)", "(3)/(2+~;2;(3)~)" } },
            { "add_radical", new[] { "~;2;(8)~+~;2;(18)~", "2~;2;(12)~+~;2;(27)~" } },
            { "subtract_radical", new[] { "~;2;(50)~-~;2;(8)~", "3~;2;(20)~-~;2;(45)~" } },
            { "multiply_radical", new[] { "~;2;(6)~~;2;(3)~", "2~;2;(3)~*3~;2;(6)~" } },
            { "absval", new[] { "|-7|+|3|", "|3-8|-|-2|" } },
            { "complex_oper", new[] { "(2+3i)(1-i)", "(4-2i)+(3+5i)" } },
            { "complex_rational", new[] { "(1)/(2+i)", "(3+i)/(1-2i)" } },
            { "exp_expr", new[] { "2^3^*2^4^", "(e^2x^)/(e^x^)" } },
            { "simplify_log", new[] { "log(2)+log(5)", "2log(x)-log(y)" } },
            { "expand_log", new[] { "log(xy)", "log((x^2^)/(y))" } },
            { "slope_yint", new[] { "2x+3", "-(1)/(2)x+4" } },

            // Equations and inequalities
            { "equation", new[] { "x^2^-5x+6=0", "2x^2^+3x-2=0", "x^3^-4x=0" } },
            { "linear_eq", new[] { "2x+3=11", "5x-7=3x+9" } },
            { "linear_eq_onevar", new[] { "3x-4=8", "(x)/(2)+3=7" } },
            { "linear_eqxy", new[] { "2x+y=6", "3x-4y=12" } },
            { "linear", new[] { "y=2x+1", "3x+2y=6" } },
            { "abs_equation", new[] { "|x-3|=5", "|2x+1|=7" } },
            { "radical_eq", new[] { "~;2;(x+3)~=5", "~;2;(2x-1)~=x-2" } },
            { "rational_eq", new[] { "(3)/(x)=(1)/(2)", "(x)/(x-1)=(2)/(x-1)+3" } },
            { "quadratic_eq", new[] { "x^2^-5x+6=0", "2x^2^+x-6=0" } },
            { "exp_equation", new[] { "2^x^=16", "3^x+1^=27" } },
            { "log_equation", new[] { "log(x)=2", "log(x+1)=1" } },
            { "linear_ineqxy", new[] { "2x+3>7", "3x-5<=2x+1" } },
            { "linear_ineqxy_onevar", new[] { "x+4<9", "2x-1>=5" } },
            { "quadratic_ineq", new[] { "x^2^-5x+6>0", "x^2^-4<=0" } },
            { "rational_ineq", new[] { "(x-1)/(x+2)>0", "(x+3)/(x-4)<=0" } },
            { "multi_ineq", new[] { "-3<2x+1<7", "0<=3x-6<9" } },
            { "systems_xy", new[] { "x+y=5,x-y=1", "2x+3y=12,x-y=1" } },
            { "systems_linear", new[] { "x+y=5,x-y=1", "2x+y-z=3,x+y+z=6,x-y+z=2" } },
            { "systems_parallel", new[] { "y=2x+1,y=2x-3", "2x+y=4,4x+2y=1" } },
            { "systems_perp", new[] { "y=2x+1,y=-(x)/(2)+3", "x+2y=4,2x-y=1" } },
            { "linear_system", new[] { "x+y=5,x-y=1", "2x+3y=8,3x-y=1" } },
            { "systems_max", new[] { "p=3x+2y,x+y<=4,x+3y<=6,x>=0,y>=0" } },
            { "area_curves", new[] { "y=x^2^,y=x", "y=4-x^2^,y=0" } },

            // Functions and calculus
            { "function", new[] { "f(x)=x^2^+3x", "f(x)=2x^3^-x+4" } },
            { "function_prime", new[] { "f(x)=x^3^-3x", "f(x)=x^2^+2x+1" } },
            { "diffq_function", new[] { "f(x)=x^2^+1", "f(x)=3x^2^-2x" } },
            { "odd_even", new[] { "f(x)=x^3^-x", "f(x)=x^4^+2x^2^" } },
            { "local_minmax", new[] { "f(x)=x^3^-3x", "f(x)=x^4^-2x^2^" } },
            { "trig_function", new[] { "y=2@sin(x)&", "y=3@cos(2x)&+1" } },
            { "other_trig_function", new[] { "f(x)=@sec(x)&", "f(x)=2@csc(x)&" } },
            { "func_arith", new[] { "f(x)=x+1,g(x)=x^2^", "f(x)=2x-3,g(x)=x^2^+1" } },
            { "composite", new[] { "f(x)=x+1,g(x)=x^2^", "f(x)=2x,g(x)=x-5" } },
            { "derivative", new[] { "x^3^+2x", "x^4^-3x^2^+x" } },
            { "trig_log_derivative", new[] { "@sin(x)&", "x@ln(x)&" } },
            { "implicit", new[] { "x^2^+y^2^=25", "x^2^-xy=5" } },
            { "tangent_curve", new[] { "y=x^2^,x=1", "y=x^3^-x,x=2" } },
            { "indef_integral", new[] { "<A>integral,x^2^+3x,x<a>", "<A>integral,4x^3^-2x,x<a>" } },
            { "int_by_parts", new[] { "<A>integral,x@ln(x)&,x<a>" } },
            { "int_partial", new[] { "<A>integral,(1)/(x^2^-1),x<a>" } },
            { "sub_integral", new[] { "<A>integral,2x(x^2^+1)^3^,x<a>" } },
            { "trig_integrals", new[] { "<A>integral,@sin(x)&@cos(x)&,x<a>" } },

            // Trigonometry
            { "trig_simp", new[] { "@sin(x)&^2^+@cos(x)&^2^", "@tan(x)&@cos(x)&" } },
            { "simp_trig_phy", new[] { "1-@sin(x)&^2^", "@sec(x)&^2^-1" } },
            { "simp_trig_sincos", new[] { "@tan(x)&@cot(x)&", "@sec(x)&@sin(x)&" } },
            { "verify_trig", new[] { "@sin(x)&@sec(x)&=@tan(x)&", "@sec(x)&^2^-@tan(x)&^2^=1" } },
            { "trig_eq_sincos", new[] { "2@sin(x)&=1", "@cos(x)&^2^=(1)/(4)" } },
            { "double_angle_formula", new[] { "@sin(2x)&", "@cos(2x)&" } },
            { "triple_angle_formula", new[] { "@sin(3x)&", "@cos(3x)&" } },
            { "trig_sum_formula", new[] { "@sin(75)&", "@cos(15)&" } },
            { "product_to_sum_formula", new[] { "2@sin(x)&@cos(x)&", "@cos(3x)&@cos(x)&" } },
            { "find_trigs", new[] { "@sin(x)&=(3)/(5)", "@cos(x)&=(5)/(13)" } },
            { "deg_to_rad", new[] { "45", "150" } },
            { "rad_to_deg", new[] { "(`)/(4)", "(5`)/(6)" } },
            { "supplement", new[] { "40", "115" } },
            { "complement", new[] { "30", "72" } },

            // Numbers
            { "evaluate", new[] { "3+4*2", "(5-2)^2^+8/4" } },
            { "solve_addsub", new[] { "45+38", "124-67" } },
            { "solve_muldiv", new[] { "12*8", "144/12" } },
            { "solve_dec", new[] { "2.5+1.75", "3.2*1.5" } },
            { "solve_frac", new[] { "(1)/(2)+(1)/(3)", "(3)/(4)*(2)/(5)" } },
            { "add_fractions", new[] { "(1)/(2)+(1)/(3)", "(2)/(5)+(3)/(4)" } },
            { "sub_fractions", new[] { "(3)/(4)-(1)/(3)", "(5)/(6)-(1)/(4)" } },
            { "mult_fractions", new[] { "(2)/(3)*(3)/(4)", "(5)/(6)*(2)/(7)" } },
            { "div_fractions", new[] { "(2)/(3)÷(4)/(5)", "(7)/(8)÷(1)/(4)" } },
            { "simplify_fractions", new[] { "(12)/(18)", "(45)/(60)" } },
            { "fraction", new[] { "(3)/(4)", "(7)/(8)" } },
            { "percent", new[] { "25%", "12.5%" } },
            { "ratio", new[] { "3:4", "12:18" } },
            { "ratio_eq", new[] { "3:4=6:8", "2:5=4:9" } },
            { "expanded", new[] { "4527", "30615" } },
            { "prime_fact", new[] { "60", "360" } },
            { "prime_composite", new[] { "17", "51" } },
            { "rounding", new[] { "3.14159", "2718.2818" } },
            { "reg_to_sci", new[] { "45000", "0.00032" } },
            { "sci_to_reg", new[] { "4.5*10^4^", "3.2*10^-4^" } },
            { "long_addition", new[] { "345+278", "4096+1875" } },
            { "long_subtraction", new[] { "523-287", "4002-1875" } },
            { "long_multiplication", new[] { "34*12", "256*43" } },
            { "long_division", new[] { "156/12", "4096/32" } },

            // Points and lines
            { "point", new[] { "(3,4)", "(-2,5)" } },
            { "point_yint", new[] { "(2,5),b=3", "(-1,4),b=-2" } },
            { "two_points", new[] { "(1,2),(4,6)", "(-3,5),(2,-1)" } },
            { "line_segment", new[] { "(1,2),(4,6)", "(-3,5),(2,-1)" } },
            { "three_points", new[] { "(0,1),(1,2),(2,5)", "(-1,6),(1,2),(2,3)" } },
            { "line_point", new[] { "y=2x+1,(1,3)", "3x+y=4,(2,-1)" } },
            { "vector_norm", new[] { "(3,4)", "(5,12)" } },
            { "vector_norm_complex", new[] { "3+4i", "5-12i" } },

            // Statistics and probability
            { "stats_seq", new[] { "3,7,7,2,9", "12,15,11,18,15,20,14" } },
            { "rand_seq", new[] { "2,4,6,8", "3,6,12,24" } },
            { "arith_seq", new[] { "2,5,8,11", "10,6,2,-2" } },
            { "geom_seq", new[] { "3,6,12,24", "81,27,9,3" } },
            { "binomial_dist", new[] { "n=10,p=0.5", "n=20,p=0.3" } },
            { "combination", new[] { "C(5,2)", "C(10,4)" } },
            { "permutation", new[] { "P(5,2)", "P(10,3)" } },

            // Conversions
            { "ft_to_in", new[] { "3ft", "7.5ft" } },
            { "ft_to_m", new[] { "10ft", "25ft" } },
            { "ft_to_mi", new[] { "10560ft", "2640ft" } },
            { "ft_to_yds", new[] { "9ft", "20ft" } },
            { "in_to_ft", new[] { "36in", "90in" } },
            { "in_to_m", new[] { "100in", "36in" } },
            { "in_to_mi", new[] { "63360in", "126720in" } },
            { "in_to_yds", new[] { "72in", "90in" } },
            { "mi_to_ft", new[] { "2mi", "0.5mi" } },
            { "mi_to_km", new[] { "5mi", "26.2mi" } },
            { "mi_to_yds", new[] { "2mi", "0.25mi" } },
            { "km_to_mi", new[] { "10km", "42km" } },
            { "km_to_m", new[] { "3km", "0.75km" } },
            { "m_to_ft", new[] { "10m", "2.5m" } },
            { "m_to_in", new[] { "2m", "0.5m" } },
            { "yds_to_ft", new[] { "4yds", "12yds" } },
            { "yds_to_in", new[] { "2yds", "5yds" } },
            { "yds_to_mi", new[] { "3520yds", "880yds" } },
            { "yds_to_m", new[] { "10yds", "100yds" } },
            { "c_to_f", new[] { "25", "100" } },
            { "f_to_c", new[] { "77", "212" } },
            { "rpm_to_rad", new[] { "60rpm", "150rpm" } },

            // Finance
            { "future_value", new[] { "P=1000,r=5%,t=3", "P=2500,r=4.5%,t=10" } },
            { "present_value", new[] { "FV=1000,r=5%,t=3", "FV=5000,r=6%,t=8" } },
        };

        /// <summary>
        /// Only stores the subject and does not call Init, so building an Example is cheap but
        /// ToAsciiMath and ToInputFormat throw until Init has filled the tables.
        /// </summary>
        public Example(Subject subject)
        {
            _subject = subject;
        }

        /// <summary>
        /// Guards initDone and the whole of Fill, so a second caller waits until the first has
        /// finished writing every table.
        /// </summary>
        private static readonly object initLock = new object();
        /// <summary>
        /// Read and written only inside the lock on initLock; false until a Fill call has returned
        /// without throwing.
        /// </summary>
        private static bool initDone;

        /// <summary>
        /// Fills GExample (the input notation the apps' ExampleFormat reads), AsciiGExample,
        /// MathMLGExample and GExampleLatex with the
        /// problems of each topic's kind of input, and GExampleTitle (and its Ascii/MathML copies)
        /// with the topic's title; the catalogue's topics take their title from it. The tables
        /// are filled once: the set-up runs on a worker thread while the first Subject may call
        /// Init too.
        /// </summary>
        public static void Init()
        {
            // The check and the fill share one lock, so two threads calling Init together run Fill
            // only once and neither reads a half-filled table through this path.
            lock (initLock)
            {
                // On later calls this skips Fill entirely, so any change to ProblemsOfKind or
                // TopicData after the first Init is not picked up.
                if (!initDone)
                {
                    Fill();
                }
                // Reached only when Fill returns normally; if Fill throws, the exception leaves
                // the lock with initDone still false, and the next Init call runs Fill again from
                // the start.
                initDone = true;
            }
        }

        /// <summary>
        /// Writes into the static Variables tables and into each TopicDataInfo, so it relies on
        /// Init's lock to keep these writes from overlapping.
        /// </summary>
        private static void Fill()
        {
            // Each topic's key is the id used to index every output table, so one topic fills the
            // same slot in all of them.
            foreach (KeyValuePair<int, TopicDataInfo> topic in TopicData.Topics)
            {
                string[] problems;
                // Topics with no example kind, or a kind missing from ProblemsOfKind, are skipped.
                // They get no title, no practiceTest and no example entries, and Pick later throws
                // InvalidOperationException for them.
                if (topic.Value.example == null || !ProblemsOfKind.TryGetValue(topic.Value.example, out problems))
                {
                    continue;
                }
                // Computed once per topic and written to all four places below, so the title
                // tables and practiceTest always hold the same text.
                string title = Title(topic.Value);
                Variables.GExampleTitle[topic.Key] = title;
                Variables.AsciiGExampleTitle[topic.Key] = title;
                Variables.MathMLGExampleTitle[topic.Key] = title;
                // The topic's practiceTest is overwritten with the title, so this loop also
                // changes the shared topic data, not just the example tables.
                topic.Value.practiceTest = title;

                // Four parallel lists. Input and ascii get exactly one entry per problem, while
                // mathML and latex get one only for problems the parser accepts.
                var input = new Collection<string>();
                var ascii = new Collection<string>();
                var mathML = new Collection<string>();
                var latex = new Collection<string>();
                // Problems are processed in array order, so index i in input and ascii is the i-th
                // problem. Pick relies on this when it maps complexity to an index.
                foreach (string problem in problems)
                {
                    // The same signed text feeds both the input-notation conversion and the
                    // parser, so all output formats start from one string.
                    string solverText = Problem.addInitialPlusSigns(problem);
                    // The function marks "@" and "&" have no place in the input notation: "@sin(x)&" is "sin(x)".
                    input.Add(AlgStr.removeFrontPlusOrStarStatic(changeToInputFormat(solverText)).Replace("@", "").Replace("&", ""));
                    // Text the engine can't read (chemistry, word and table input) keeps only its
                    // input notation; a failing example must not stop the set-up.
                    try
                    {
                        // All three conversions finish before any Add. A throw in the parser or in
                        // any converter therefore leaves mathML and latex untouched for this
                        // problem, and the two lists stay the same length.
                        global::Solver2.Node node = global::Solver2.Parser.SolverParser.MakeNode(solverText);
                        // AsciiMath comes from the parsed node, not from the input notation; only
                        // the fallback below uses the input text.
                        string asciiMath = node.ToAsciiMath();
                        string nodeMathML = node.ToMathML(ci);
                        string nodeLatex = node.ToLatex();
                        ascii.Add(asciiMath);
                        mathML.Add(nodeMathML);
                        latex.Add(nodeLatex);
                    }
                    catch (Exception)
                    {
                        // input[input.Count - 1] is the input-notation entry just added for this
                        // same problem. This keeps ascii the same length as input, so a complexity
                        // index picks the matching problem in both tables.
                        ascii.Add(input[input.Count - 1]);
                    }
                }
                // Replaces any earlier list for this topic. Since Fill runs once, each topic's
                // entry comes from this single pass.
                Variables.GExample[topic.Key] = input;
                Variables.AsciiGExample[topic.Key] = ascii;
                // The MathML and LaTeX lists are stored only when every problem parsed. A shorter
                // list would shift indices against GExample: if problem 1 of 2 failed, index 0
                // would hold problem 2. A topic with any failure therefore gets no MathML or LaTeX
                // entry at all.
                if (mathML.Count == problems.Length)
                {
                    Variables.MathMLGExample[topic.Key] = mathML;
                    Variables.GExampleLatex[topic.Key] = latex;
                }
            }
        }

        /// <summary>
        /// The topic's text on the user's screen, with its placeholders filled as in the examples
        /// (the variable x, the 5th term); a topic with no text is named by its solve method.
        /// </summary>
        private static string Title(TopicDataInfo topic)
        {
            // An empty userScreen falls back to alternateTopic1; the next check handles the case
            // where that is empty too.
            string title = topic.userScreen != "" ? topic.userScreen : topic.alternateTopic1;
            if (title == "")
            {
                // With no screen text at all, the solve method name is made readable. For example,
                // "long_division" becomes "long division" and then "Long Division" under the
                // invariant culture's title casing.
                title = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(topic.solveMethod.Replace('_', ' '));
            }
            // Known placeholders are filled with the same values the examples use. For example,
            // "Find the @NTH term" becomes "Find the 5th term" and "Find @IMPLICIT" becomes "Find
            // dy/dx".
            title = title.Replace("@VAR", "x").Replace("@IMPLICIT", "dy/dx").Replace("@NTH", "5th").Replace("@NUM", "5");
            // Any placeholder left over, together with the whitespace before it, is removed. For
            // example, "Graph @FOO here" becomes "Graph here". Trim then drops spaces left at
            // either end.
            return Regex.Replace(title, @"\s*@\w+", "").Trim();
        }

        /// <summary>
        /// The example of the subject's topic at this complexity, as AsciiMath; higher
        /// complexities than the topic has give its hardest example.
        /// </summary>
        public string ToAsciiMath()
        {
            return Pick(Variables.AsciiGExample);
        }

        /// <summary>
        /// The same example in the input notation (GExample) that the apps' ExampleFormat reads.
        /// </summary>
        public string ToInputFormat()
        {
            return Pick(Variables.GExample);
        }

        /// <summary>
        /// Shared by both public getters; the complexity-to-index rule is the same for every table.
        /// </summary>
        private string Pick(Dictionary<int, Collection<string>> table)
        {
            Collection<string> examples;
            // A topic missing from this table throws rather than returning null or empty text.
            // This happens for topics Fill skipped, or before Init has run.
            if (!table.TryGetValue(_subject.id, out examples))
            {
                throw new InvalidOperationException("Topic " + _subject.id + " has no example.");
            }
            // Clamps complexity into 1..Count and converts it to a zero-based index. With 2
            // examples, complexity 5 gives Min(5,2)=2, which is index 1 (the hardest); complexity
            // 0 or below gives Max(1,…)=1, which is index 0.
            return examples[Math.Max(1, Math.Min(complexity, examples.Count)) - 1];
        }

        /// <summary>
        /// Solver text back to the input notation: exponent, root, index, function and integral
        /// marks become "^", "~n:", "f(x)" and "integral[...]".
        /// </summary>
        public static string changeToInputFormat(string str)
        {
            // A static pass-through to AlgStr, so Fill can use it during set-up without an Example
            // instance.
            return AlgStr.changeToInputFormat(str);
        }
    }
}
