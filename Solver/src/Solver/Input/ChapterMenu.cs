/*
 * Builds the topic menu for a math problem: setting ProbIn runs category detection on a worker
 * thread with a timeout, and GetUserChoiceList then turns the detected categories into an ordered,
 * filtered and customized list of Subject entries. Word problems are translated and run again
 * through fresh ChapterMenu instances, then narrowed by a template or by a TF-IDF keyword score.
 * Other input is gathered per product and category, ordered by TopicOrder, and filtered by each
 * topic's requirement string against the parsed problem. Geometry drawings take a separate path
 * driven by GeomDataItem. The static Init loads chapter data and keywords from embedded resources
 * into shared Variables tables when they are empty, and the chapter methods and PopulateSubjects
 * read those tables.
 */
namespace Solver.Input
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using Geometry;
    using General;
    using Equations;
    using Solver2;
    using Solver2.Explanations;



    /// <summary>
    /// Holds one problem's state. Set ProductInfo (through the constructor), optionally ci and
    /// TimeOutLength, then ProbIn or SetExplProbIn, and only then call GetUserChoiceList, because
    /// the list depends on CCategory, which the ProbIn setter fills.
    /// </summary>
    public class ChapterMenu
    {
        /// <summary>
        /// Culture of the caller. When it is set to a language other than English, topic and
        /// chapter names are passed through Language translation.
        /// </summary>
        private CultureInfo _ci;
        /// <summary>
        /// Problem text in Solver format. The ProbIn setter keeps it identical to InputFormat, and
        /// the category finder, keyword scoring and every requirement filter read it.
        /// </summary>
        public string UserProb = "";
        /// <summary>
        /// Milliseconds the ProbIn setter waits for category detection before aborting the worker
        /// thread. PopulateSubjects raises it to 5000.
        /// </summary>
        public int TimeOutLength = 1000;
        public string InputFormat = "";
        /// <summary>
        /// Shared result buffer for the geometry worker thread. It is cleared on each fill and
        /// returned as the same instance by GetGeometryTopics.
        /// </summary>
        private Collection<Subject> geomTopics = new Collection<Subject>();
        private static Language language = new Language();
        private readonly ArrayList _multipleSubj = new ArrayList();
        public Explanation UserProbExplanation = null;

        /// <summary>
        /// Product set with every flag it assigns turned on. The word-problem branch uses it to
        /// search topics beyond the current product when the explanation has math words. isPhysics
        /// is not among the flags it sets.
        /// </summary>
        private static ProductName allProductNames = new ProductName
        {
            isAlgebra = true,
            isBasicMath = true,
            isCalculus = true,
            isChemistry = true,
            isFiniteMath = true,
            isLinearAlgebra = true,
            isPreAlgebra = true,
            isPreCalculus = true,
            isStatistics = true,
            isTrigonometry = true
        };

        /// <summary>
        /// Lazily built cache for GetInverseDocumentFrequency. It maps an uppercased word to the
        /// number of topics that contain it, and _numTopics stays -1 until the cache is built.
        /// </summary>
        private static Dictionary<string, Int32> _wordCountsInTopics = null;
        private static int _numTopics = -1;

        public List<String> CCategory;            // Declared list of words from the user prob (based on CategoryFinder)
        public Boolean IsGraphEx = false;

        /// <summary>
        /// Stored from the constructor argument. It is not read by any method shown here.
        /// </summary>
        public bool IsGraph { get; set; }
        private GeomData _geomData = null;
        /// <summary>
        /// Geometry model used when DrawMode is on. FillGeometryTopics dereferences it, so it must
        /// be set before GetGeometryTopics runs.
        /// </summary>
        public GeomData GeomDataItem { get { return _geomData; } set { _geomData = value; } }

        public Boolean IsDrawing = false; // Indicates if Drawing an Image or not


        /// <summary>
        /// A null product becomes an empty ProductName, so later calls such as ProductInfo.name()
        /// and IsCalculusOnly() never see null. Init is called on every construction but reloads
        /// the shared tables only when they are empty.
        /// </summary>
        public ChapterMenu(ProductName prodInfo, Boolean isGraph)
        {
            if (prodInfo != null)
            {
                ProductInfo = prodInfo;
            }
            else
            {
                ProductInfo = new ProductName();
            }
            Init();
            IsGraph = isGraph;
        }

        /// <summary>
        /// GetChapterList, GetSubjectsForChapterKVP, GetChapterListAlternate and the translation
        /// step in GetUserChoiceList all read this culture.
        /// </summary>
        public CultureInfo ci
        {
            get { return _ci; }
            set { _ci = value; }
        }

        /// <summary>
        /// The getter returns UserProb. The setter also starts category detection, so assigning it
        /// is the step that makes GetUserChoiceList meaningful.
        /// </summary>
        public string ProbIn
        {
            get { return UserProb; }
            set
            {
                InputFormat = value;
                UserProb = InputFormat;
                // FindCategoryThread writes CCategory on this worker thread. The caller blocks
                // until it finishes or the timeout passes.
                Thread query = new Thread(FindCategoryThread);
                // This changes the culture of the calling thread, not the worker's, and it is not
                // restored here.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

                query.Start();

                // The wait is 300000 ms when a debugger is attached, and otherwise TimeOutLength.
                // On timeout the worker is aborted and joined, so CCategory holds whatever the
                // worker last assigned: the new list, an earlier value, or null if nothing was
                // assigned yet.
                if (!query.Join(Debugger.IsAttached ? 300000 : TimeOutLength))
                {
                    query.Abort();
                    query.Join();
                }
            }
        }

        public Collection<WordInfo> Breakdown { private get; set; }
        public bool DrawMode { get; set; }
        public ProductName ProductInfo { get; set; }

        /// <summary>
        /// The explanation must be stored before ProbIn is set, because the category thread that
        /// ProbIn starts passes UserProbExplanation to CategoryFinder.FindCategoryNode.
        /// </summary>
        public void SetExplProbIn(Explanation userProbExpl)
        {
            UserProbExplanation = userProbExpl;
            ProbIn = userProbExpl.ToSolverFormat();
        }

        /// <summary>
        /// The whole choice list is rebuilt on every call, including any nested ChapterMenu work
        /// for word problems. An id that is not in the list yields a new empty Subject rather than
        /// null.
        /// </summary>
        public Subject GetUserChoiceListItem(int id)
        {
            Collection<Subject> temp = GetUserChoiceList();
            foreach (Subject subj in temp)
            {
                if (subj.id == id)
                {
                    return subj;
                }
            }
            return new Subject();
        }

        /// <summary>
        /// Chooses one of several paths: geometry topics in DrawMode, an empty list for the
        /// "&lt;C&gt;" marker, physics unit topics, the word-problem pipeline, or
        /// requirement-filtered topics. Only the final path reaches the code that refreshes
        /// _saveUserList; the early returns leave it unchanged.
        /// </summary>
        public Collection<Subject> GetUserChoiceList()
        {
            Collection<Subject> retsubj = new Collection<Subject>();
            Collection<Subject> temps = new Collection<Subject>();

            // This is a Geometry branch
            if (DrawMode)
            {
                temps = GetGeometryTopics();
            }
            else if (UserProb.Contains("<C>")) // comma!
            {	// comma!
                return new Collection<Subject>();
            }
            else if (CCategory != null)
            {
                // A single-category result is needed for the physics and word-problem shortcuts.
                // When there are several categories, singleCategory is null and the code falls
                // through to general topic filtering.
                string singleCategory = CCategory.Count == 1 ? CCategory.Single() : null;

                if (ProductInfo.isPhysics && singleCategory == "physics_word")
                {
                    // UnitProcessor supplies topics derived from the units in the problem, and the
                    // two chemistry subjects are always appended after them.
                    Collection<Subject> ss = new UnitProcessor(UserProb).getTopics();

                    ss.Add(new Subject(662)); // Mole Problems Subject
                    ss.Add(new Subject(661)); // Percent Composition By Mass
                    return ss;
                }

                if (singleCategory == "word_prob")
                {
                    // mathCount is the word count that the explanation reports. It controls
                    // whether the broader all-products search runs and which fallback applies
                    // further down.
                    int mathCount = UserProbExplanation == null ? 0 : UserProbExplanation.CountWords();
                    Collection<Subject> wordOut = new Collection<Subject>();

                    if (UserProbExplanation == null)
                        return wordOut;

                    // A matching template translates the word problem into a math problem. Without
                    // one, the default translation is used, and the keyword-scoring branch
                    // replaces template filtering.
                    WordProblemTemplate wpTemplate = WordProblemTemplate.GetTemplate(UserProbExplanation);
                    String wordTranslation = (wpTemplate == null)
                        ? WordProblemTemplate.GetDefaultTranslation(UserProbExplanation)
                        : wpTemplate.Translate(UserProbExplanation);

                    Collection<Subject> allTopics = null;
                    // allTopics stays null unless mathCount is positive. Every later use of
                    // allTopics is guarded by mathCount > 0 for this reason.
                    if (mathCount > 0)
                        allTopics = new ChapterMenu(allProductNames, false){ ProbIn = wordTranslation }.GetUserChoiceList();

                    // A nested ChapterMenu runs the same category detection and filtering on the
                    // translated text, restricted to the current product.
                    var validTopics = new ChapterMenu(ProductInfo, false){ ProbIn = wordTranslation }.GetUserChoiceList();

                    Subject subj = validTopics.FirstOrDefault(x => x.userScreen != "");
                    // alg1Subj is rebuilt from the id of the first valid topic that has a
                    // non-empty userScreen, or is an empty Subject when there is none. It is only
                    // used as the fallback for 4 or 5 math words.
                    Subject alg1Subj = subj == null ? new Subject() : new Subject(subj.id);
                    
                    if (wpTemplate != null)
                    {
                        Collection<Subject> matchedTopics = new Collection<Subject>();
                        // Only topics that the template allows are kept. Current-product topics
                        // are tried first, and the all-products list is used only when none match
                        // and math words were present.
                        foreach (Subject validTopic in validTopics.Where(x => wpTemplate.AllowTopic(x.id)))
                            matchedTopics.Add(validTopic);
                            
                        if (matchedTopics.Count > 0)
                        {
                            return matchedTopics;
                        }

                        if (mathCount > 0)
                        {
                            Collection<Subject> matchedTopicsAll = new Collection<Subject>();
                            foreach (Subject validTopic in allTopics.Where(x => wpTemplate.AllowTopic(x.id)))
                                matchedTopicsAll.Add(validTopic);
                                
                            if (matchedTopicsAll.Count > 0)
                            {
                                return matchedTopicsAll;
                            }
                        }
                    }
                    else
                    {
                        // ' Find the topic with the max weight.
                        Double maxScore = 0;
                        Subject maxSubject = null;
                        // With math words present, the all-products list is scored. maxScore
                        // starts at 0, so a topic with score 0 is never chosen, and on a tie the
                        // first topic with that score is kept.
                        foreach (Subject s in mathCount > 0 ? allTopics : validTopics) 
                        {
                            Double score = GetKeywordScore(s, UserProb);
                            if (score > maxScore)
                            {
                                maxScore = score;
                                maxSubject = s;
                            }
                        }
                        if (maxSubject != null)
                        {
                            wordOut.Add(maxSubject);
                            return wordOut;
                        }
                    }

                    // Fallback when nothing matched. More than 5 math words gives subject 5000, 4
                    // or 5 give alg1Subj, and 3 or fewer give nothing here, which passes control
                    // to the whole-list fallback below.
                    if (mathCount > 5)
                    {
                        wordOut.Add(new Subject(5000));
                    }
                    else if (mathCount > 3)
                    {
                        wordOut.Add(alg1Subj);
                    }

                    if (wordOut.Count > 0)
                    {
                        return wordOut;
                    }

                    // Last resort: return all current-product topics, or, if there are none, all
                    // topics from the broader search when it ran. The result can still be empty.
                    if (validTopics.Count > 0)
                    {
                        validTopics.ToList().ForEach(x => wordOut.Add(x));
                    }
                    else if (mathCount > 0 && allTopics.Count > 0)
                    {
                        allTopics.ToList().ForEach(x => wordOut.Add(x));
                    }

                    return wordOut;
                }

                // Then It was not empty, and it is not a word prob.
                if (CCategory.Count > 0)
                {
                    // Parsing the problem once lets every requirement test below reuse the same
                    // PolyStr.
                    PolyStr userPoly = new PolyStr(UserProb);

                    Collection<Subject> topics = GetAllTopics();
                    // Ordering happens before filtering, so the filters keep the TopicOrder
                    // sequence and the alternate-title entries that getOrderedTopics inserts.
                    topics = getOrderedTopics(topics);
                    var delayedTopics = new List<Subject>();
                    
                    var isLinearEqn = false;
                    
                    // isLinearEqn becomes true only for an equation in both x and y that
                    // EquationStr reports as linear, and never for statistics-only or
                    // chemistry-only products. The linear_xy, quadratic and nonlinear filters
                    // depend on it.
                    if (!ProductInfo.IsStatisticsOnly() && !ProductInfo.IsChemistryOnly() && userPoly.hasVariable("x") && userPoly.hasVariable("y") && userPoly.isEquation)
                    {
                        isLinearEqn = new EquationStr(userPoly.str).IsLinear;
                    }

                    // Each topic's subjRequirement names one structural test. A topic passes when
                    // its test passes, and a topic with an unknown or empty requirement is kept,
                    // except that calculus-only products delay Limit and Implicit topics.
                    for (int i = 0; i < topics.Count; i++)
                    {
                        Subject subj = topics[i];
                        string requirement = subj.subjRequirement;

                        // ' Filter: special case for 2-variable equations
                        if (requirement == "xyonly")
                        {
                            // ' Only add the XY Only topics if the eqn is XY only.
                            if (userPoly.varList().Count == 2 && userPoly.hasVariable("x") && userPoly.hasVariable("y") || userPoly.varList().Count == 1 && (userPoly.hasVariable("x") || userPoly.hasVariable("y")))
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "quadratic_1or2vars")
                        {
                            // ' Only add the special case of XYOnly quadratics defined in 1 or 2 vars
                            if ((userPoly.variableCount == 2 && userPoly.hasVariable("x") && userPoly.hasVariable("y") || userPoly.variableCount == 1 && userPoly.hasVariable("x")) && new EquationStr(userPoly.str).IsQuadratic("x"))
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "quadraticxy")
                        {
                            // ' Only add the special case of XYOnly quadratics defined in 2 vars
                            if (userPoly.variableCount == 2 && userPoly.hasVariable("x") && userPoly.hasVariable("y") && new EquationStr(userPoly.str).IsQuadratic("x"))
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "quadratic")
                        {
                            // ' Only add quadratics in a single variable that are not linear
                            if (userPoly.varList().Count == 1 && !isLinearEqn)
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "func_one_variable_only")
                        {
                            var fs = new FunctionStr(userPoly.str);
                            // Only the right side of the function form is counted. For example,
                            // f(x)=x^2+1 passes, while f(x)=ax+b has two right-side variables and
                            // fails.
                            if (fs.RightSide.varList().Count <= 1)
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "multi_var_if_equation")
                        {
                            var st = new EquationStr(userPoly.str);
                            // Non-equations always pass. Equations pass only when more than one
                            // non-constant variable remains.
                            if (!userPoly.isEquation || st.variableNoConstantsCount > 1)
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "multiple_expr_add_sub") // This means no parenthesis!
                        {
                            // Three or more terms always pass. With exactly two terms, the pair
                            // passes unless the second term joins by "*".
                            if (userPoly.numberOfTerms > 2)
                            {
                                retsubj.Add(subj);
                            }
                            else if (userPoly.numberOfTerms == 2 && userPoly.getExpr(1).oper != "*")
                            {
                                retsubj.Add(subj);
                                // Multiplication is left out, as that actually changes the nature of the expression.
                            }
                        }
                        else if (requirement == "multiple_expr_denom")
                        {
                            if (userPoly.numberOfTerms > 1 && userPoly.hasFraction)
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "numerator_larger")
                        {
                            // Only a constant, single-level fraction whose numerator value exceeds
                            // its denominator passes. For example, 7/3 passes, while 3/7 and x/2
                            // fail.
                            if (!userPoly.hasVariable() && !userPoly.getExpr(0).isMultiLevel && userPoly.getExpr(0).numerator.toDecimal() > userPoly.getExpr(0).denominator.toDecimal())
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "no_fraction")
                        {
                            if (!userPoly.hasFraction)
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "quotient_rule")
                        {
                            //' Fractions are obvious, but what about division in the form 1/2 x? This is the preferred format for heat transfer.
                            //' The Quotient Rule could have come into play there and can't hurt to add it.

                            if (userPoly.hasFraction || userPoly.hasDivision())
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "product_rule")
                        {
                            // ' Product Rule is just ANY multiplier term, except those that are constant, like:
                            // ' 5 * (x+1)cos(x) vs. 4*x is not Product Rule.
                            var e = userPoly.isEquation ? new PolyStr(new EquationStr(userPoly.str).RightSide.str) : userPoly; //' Just the right side in eq! -5=5y   1/2 y adds product rule
                            bool hasProduct = false;
                            foreach (ExprStr a in e.getExprAlla())
                            {
                                var b = new CompoundExprStr(a.str);
                                // c is 0 when the numerator's front term is 1, -1 or blank, and 1
                                // otherwise, so a real coefficient counts as one more factor in
                                // the test below.
                                var c = (b.numerator.frontTerm.isOneorIsNegOne || b.numerator.frontTerm.str == " ") ? 0 : 1;
                                // A term counts as a product if it joins by "*" or if its factors
                                // plus the coefficient flag exceed 1. A single such term anywhere
                                // is enough.
                                if (a.oper == "*" || b.numerator.FactorCount + c > 1)
                                {
                                    hasProduct = true;
                                }
                            }
                            if (hasProduct)
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "chain_rule")
                        {
                            if (userPoly.IsCompound)
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "novarin_denom_root")
                        {
                            // Passes only when no variable appears in a denominator, a radical or
                            // an exponent.
                            if (!userPoly.hasVarInDenom() && !userPoly.hasVarInRadical() && !userPoly.hasVarInExp())
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "nonlinear")
                        {
                            // Unlike quadratic, this places no limit on the variable count. Any
                            // problem for which isLinearEqn stayed false passes.
                            if (!isLinearEqn)
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "fraction_complex")
                        {
                            // ' (x+1)/(x-1): a fraction or division that is also compound.
                            if ((userPoly.hasFraction || userPoly.hasDivision()) && userPoly.IsCompound)
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "fraction_radical")
                        {
                            // ' This is for compound fractions like 1/4pi^3r^4cot(A/2) from heat transfer 
                            // ' All fractions are compound by definition, but this function checks for not the ordinary a/b with a,b having radicals.
                            // ' Applies to: HeatTransferCylindricalSymmetry
                            if (userPoly.hasFraction && userPoly.IsCompound && userPoly.hasRadical)
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "multiple_or_compound_expr")
                        {
                            if (userPoly.numberOfTerms > 1 || userPoly.IsCompound)
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "multiple_expr")
                        {
                            if (userPoly.numberOfTerms > 1)
                            {
                                retsubj.Add(subj);
                            }
                        }
                        else if (requirement == "linear_xy")
                        {
                            // A linear equation in x and y keeps linear topics. Calculus-only
                            // products move them to the end so that calculus topics appear first.
                            if (isLinearEqn)
                            {
                                // ' For Calculus the linear topics are moved to the end of the list.
                                if (ProductInfo.IsCalculusOnly())
                                {
                                    delayedTopics.Add(subj);
                                }
                                else
                                {
                                    retsubj.Add(subj);
                                }
                            }
                        }
                        else if (requirement == "rt_triangle")
                        {
                            // Right-triangle input adds generated subjects instead of the current
                            // topic. The triangle parser supplies the angles, lengths and the ids
                            // that name each subject.
                            var triangle = new TriangleStr(UserProb);
                            foreach (string key in triangle.angleName.Keys)
                            {
                                // An empty angle adds its "find" subject, built with the false
                                // flag. An empty angle is also not "90", so it additionally adds
                                // the key+"2" subject below.
                                if (Convert.ToString(triangle.angles[key]) == "")
                                {
                                    retsubj.Add(new Subject(Convert.ToString(triangle.ids[key]), false));
                                }
                                if (Convert.ToString(triangle.angles[key]) != "90")
                                {
                                    retsubj.Add(new Subject(Convert.ToString(triangle.ids[key + "2"])));
                                }
                            }
                            // Side subjects are considered only when at least one side length was
                            // given, and then one is added for each side that is still empty.
                            if (triangle.hasSideDefined)
                            {
                                foreach (string key in triangle.lengths.Keys)
                                {
                                    if (Convert.ToString(triangle.lengths[key]) == "")
                                    {
                                        retsubj.Add(new Subject(Convert.ToString(triangle.ids[key]), false));
                                    }
                                }
                            }
                        }
                        else if (ProductInfo.IsCalculusOnly())
                        {
                            // Limit and Implicit topics are delayed, not dropped, so they end up
                            // after the directly matched calculus topics.
                            if (!subj.userScreen.Contains("Limit") && !subj.userScreen.Contains("Implicit"))
                            {
                                retsubj.Add(subj);
                            }
                            else
                            {
                                delayedTopics.Add(subj);
                            }
                        }


                        else
                        {

                            retsubj.Add(subj);

                        }


                    }
                    // Delayed topics are appended in their original order, and any whose id
                    // already appears in retsubj is skipped. Without this check, linear_xy topics
                    // could appear twice.
                    if (ProductInfo.IsCalculusOnly())
                    {
                        foreach (var delayedTopic in delayedTopics)
                        {
                            bool contained = false;
                            foreach (var alreadyFiltered in retsubj)
                            {
                                if (alreadyFiltered.id == delayedTopic.id)
                                {
                                    contained = true;
                                }
                            }

                            if (!contained)
                            {
                                retsubj.Add(delayedTopic);
                            }
                        }
                    }
                    
                    // All instances of mu, alpha, sigma replaced with ?, since they break in SolverBuild.
                    var devProb = UserProb.Replace("mu", "?").Replace("alpha", "?").Replace("sigma", "?");

                    // Translation runs on the filtered list, before customization, using the
                    // sanitized problem text.
                    if (ci != null && ci.TwoLetterISOLanguageName != "en")
                    {
                        retsubj = new Language().TranslateUserChoiceList(devProb, retsubj, ci.TwoLetterISOLanguageName);
                    }

                    for (int i = 0; i < retsubj.Count; i++)
                    {
                        Subject subj = retsubj[i];
                        // CustomizeTopics can turn one subject into any number of subjects,
                        // including none. temps collects all of them in order, and temps is what
                        // gets returned.
                        var temp = CustomizeTopics.AddCustomTopics(subj, devProb, InputFormat, _geomData);
                        foreach (var oneSubj in temp)
                        {
                            temps.Add(oneSubj);
                        }
                        
                    }
                }



            }

            // A fresh copy is built here so that later changes to the returned collection do not
            // alter the saved list.
            _saveUserList = new Collection<Subject>();
            foreach (Subject subj in temps)
            {
                _saveUserList.Add(subj);
            }

            return temps;
        }

        private static bool HasNonleadingSpace(string s)
        {
            // Leading spaces are ignored. For example, "  ab" gives false, "a b" gives true, and
            // null gives false.
            return s != null && s.TrimStart(' ').Any(c => c == ' ');
        }



        private Collection<Subject> _saveUserList;




        /// <summary>
        /// Ids that GetAllTopics always skips.
        /// </summary>
        private bool TestTopic(int id)
        {
            switch (id)
            {
                case 1107:
                    return true; // For testing, ExProp of Two Chemical Reactions
                case 1115:
                    return true;
                case 1128:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gathers topic ids for each product name and each category, looked up under keys of the
        /// form "name_category", with product names in the outer loop. Topics with an empty
        /// userScreen are dropped, and only the first topic with a given userScreen is kept.
        /// </summary>
        private Collection<Subject> GetAllTopics()
        {
            var tt = new Collection<Subject>();
            foreach (string name in ProductInfo.AllNames())
            {
                foreach (string category in CCategory)
                {
                    if (TopicData.IdsForSubjCategory.ContainsKey(name + "_" + category))
                    {
                        foreach (int i in TopicData.IdsForSubjCategory[name + "_" + category])
                        {
                            // special/short circuit: skip the test topics.
                            if (TestTopic(i))
                            {
                                continue;
                            }

                            var s = new Subject(i);

                            if (s.userScreen != "" && tt.All(s2 => s2.userScreen != s.userScreen))
                            {
                                tt.Add(s);
                            }
                        }
                    }
                }
            }
            return tt;
        }

        /// <summary>
        /// Maps a typed word to extra words that keyword scoring also tries. Keys are matched
        /// case-insensitively, and the typed word itself is always scored as well.
        /// </summary>
        private static Dictionary<string, List<string>> _thesaurus =
            new Dictionary<string, List<string>>
            {
                {"antiderivative", new List<string> {"anti-derivative"}},
                {"asymptote", new List<string> {"asymptotes"}},
                {"conjugate", new List<string> {"rationalize"}},
                {"equivalent", new List<string> {"simplify"}},
                {"evaluar", new List<string> {"evaluate"}},
                {"extrema", new List<string> {"minima", "maxima"}},
                {"factored", new List<string> {"factor"}},
                {"factorise", new List<string> {"factor"}},
                {"factorize", new List<string> {"factor"}},
                {"holes", new List<string> {"domain"}},
                {"horizontal", new List<string> {"asymptotes"}},
                {"max", new List<string> {"maxima"}},
                {"maximum", new List<string> {"maxima"}},
                {"min", new List<string> {"minima"}},
                {"minimum", new List<string> {"minima"}},
                {"pairs", new List<string> {"graph"}},
                {"relative", new List<string> {"local"}},
                {"simplest", new List<string> {"simplify"}},
                {"simplified", new List<string> {"simplify"}},
                {"table", new List<string> {"graph"}},
                {"undefined", new List<string> {"domain"}},
                {"value", new List<string> {"evaluate"}},
                {"vertical", new List<string> {"asymptotes"}},
                {"zero", new List<string> {"roots"}}
            };

        /// <summary>
        /// Arrange given topics in the order specified in the TopicOrder file.
        /// </summary>
        /// <param name="validSubjects">Unmodified collection of topics.</param>
        private Collection<Subject> getOrderedTopics(Collection<Subject> validSubjects)
        {
            // Output order: topics named in the chosen TopicOrder sequence come first, then every
            // remaining valid topic, each followed by its alternate-title copies. A userScreen is
            // never added twice.
            var outValidSubjects = new Collection<Subject>();

            string productLongTitle = ProductInfo.name();
            // The lookup key is tried in this order: the normalized template of the problem, then
            // the comma-joined category list, then "default".
            var template = Template(UserProb);

            var chstring = "";

            // For example, categories ["poly","eqn"] give the key "poly,eqn".
            foreach (String s in CCategory)
            {
                chstring += s + ",";
            }
            
            chstring = chstring.TrimEnd(',');
            
            var stored = new Collection<string>();
      
            if (TopicOrder.Ordering.ContainsKey(productLongTitle))
            {
                // look if there is a specified ordering for given template.
                bool defaultMatch = false;
                string key;
                
                if (TopicOrder.Ordering[productLongTitle].ContainsKey(template))
                {
                    key = template;
                }
                else if (TopicOrder.Ordering[productLongTitle].ContainsKey(chstring))
                {
                    key = chstring;
                }
                else
                {
                    key = "default";
                    defaultMatch = true;
                }


                if (TopicOrder.Ordering[productLongTitle].ContainsKey(key))
                {
                    string topicSeqn = TopicOrder.Ordering[productLongTitle][key];

                    // If this prob has no specified order, and has only default, use default.
                    if (topicSeqn == "" && !defaultMatch && TopicOrder.Ordering[productLongTitle].ContainsKey("default"))
                    {
                        topicSeqn = TopicOrder.Ordering[productLongTitle]["default"];
                    }

                    if (topicSeqn != "")
                    {
                        // Entries are separated by commas, and only the part before the first '-'
                        // is used as the id. For example, "943-Definition" gives 943. That part
                        // must parse as a 16-bit integer.
                        foreach (string topicMap in topicSeqn.Split(','))
                        {
                            for (int i = 0; i < validSubjects.Count; i++)
                            {
                                Subject s = validSubjects[i];
                                string t = topicMap.Split('-')[0];

                                if (s.id == Convert.ToInt16(t))
                                {
                                    // The subject is rebuilt from the id string, and the inner
                                    // loop stops at the first valid subject with that id once it
                                    // has been added.
                                    var subj = new Subject(t);
                                    if (subj.userScreen != "" && !stored.Contains(subj.userScreen))
                                    {
                                        outValidSubjects.Add(subj);
                                        stored.Add(subj.userScreen);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            foreach (var subj in validSubjects)
            {

                // Appends the subjects that the ordering did not cover. Their alternate-title
                // copies are checked separately below, so they are added even for subjects placed
                // by the ordering.
                if (!stored.Contains(subj.userScreen))
                {
                    outValidSubjects.Add(subj);
                    stored.Add(subj.userScreen);
                }

                if (subj.altTopic1 != "" && !stored.Contains(subj.altTopic1))
                {
                    // Each copy keeps the topic's id but shows altTopic1 as its userScreen, so the
                    // menu offers two titles that lead to one topic.
                    var alt1 = new Subject(subj.id);

                    alt1.userScreen = alt1.altTopic1;

                    outValidSubjects.Add(alt1);
                    stored.Add(alt1.userScreen);
                }

                if (subj.altTopic2 != "" && !stored.Contains(subj.altTopic2))
                {
                    var alt2 = new Subject(subj.id);
                    alt2.userScreen = alt2.altTopic2;

                    outValidSubjects.Add(alt2);
                    stored.Add(alt2.userScreen);
                }

            }
            return outValidSubjects;
        }

        private bool HasTemplate(string str)
        {

            // Plain substring checks, so words like "cosine" or "login" also match.
            return str.Contains("sin") || str.Contains("cos") || str.Contains("tan") || str.Contains("cot") ||
                   str.Contains("csc") || str.Contains("sec") || str.Contains("log") || str.Contains("lim") ||
                   str.Contains("matrix");
        }

        /// <summary>
        /// Normalizes a problem into a shape key for TopicOrder. Function names are uppercased only
        /// during the two regex replacements, since the result is lowercased at the end. Minus
        /// becomes plus, and coefficients folded into N are dropped before x, y and i.
        /// </summary>
        private string Template(string prob)
        {
            var outprob = prob;
            var funcs = new String[] {"sin", "cos", "tan", "cot", "csc", "sec", "log", "lim", "matrix"};

            outprob = outprob.ToLower();
            if (HasTemplate(outprob))
            {
                foreach (var b in funcs)
                {
                    outprob = outprob.Replace(b, b.ToUpper());
                }

            }
            // Variables.Rxn matches are replaced by "N" and Variables.Rxv matches by "x", so the
            // key keeps the problem's shape rather than its values.
            outprob = Variables.Rxn.Replace(outprob, "N");
            outprob = Variables.Rxv.Replace(outprob, "x");
            outprob = outprob.Replace("-", "+");
            outprob = TemplateVar(outprob, "x");
            outprob = TemplateVar(outprob, "y");
            outprob = TemplateVar(outprob, "i");

            outprob = outprob.TrimStart('+');
            outprob = outprob.Replace("=+", "=");
            outprob = outprob.ToLower();
            return outprob;
        }

        private string TemplateVar(string ins, string v)
        {
            ins = ins.Replace("{" + v + "}^{N}", v + "^N");
            // Collapses repeated N and drops a coefficient before the variable. For example, "NNx"
            // becomes "Nx" and then "x". Replace does not overlap matches, so "NNN" only shrinks
            // to "NN".
            ins = ins.Replace("NN", "N").Replace("N" + v, v);
            return ins;
        }

        /// <summary>
        /// Runs on the worker thread started by ProbIn. The abort exception is rethrown so that the
        /// timed-out abort proceeds, and any other failure leaves an empty category list instead of
        /// null.
        /// </summary>
        public void FindCategoryThread()
        {
            try
            {
                CCategory = CategoryFinder.FindCategory(UserProb, true, false, ProductInfo);
                // Categories found from the explanation tree are appended to the ones found from
                // the text, so duplicates are possible. CCategory must be assigned first for
                // AddRange to have a list.
                CCategory.AddRange(CategoryFinder.FindCategoryNode(UserProbExplanation, ProductInfo));
            }
            catch (ThreadAbortException e) 
            {
                throw e;
            }
            catch
            {
                CCategory = new List<string>();
            }
        }

        /// <summary>
        /// TF-IDF score: the problem is split on spaces, each word is expanded with its synonyms,
        /// and tf times idf is summed for every word the topic contains. For example, "max" is
        /// scored as "max" and as "maxima".
        /// </summary>
        private static double GetKeywordScore(Subject topic, string prob)
        {
            Double score = 0;
            foreach (string word in prob.Split(' ').SelectMany(s => GetSynonyms(s)))
            {
                Double tf = GetTermFrequency(topic, word);
                if (tf > 0)
                {
                    Double idf = GetInverseDocumentFrequency(word);
                    score += tf * idf;
                }
            }
            return score;
        }

        /// <summary>
        /// Counts the words in the topic's userScreen and practiceTest that equal the given word
        /// case-insensitively. A match counts only when the word is also a listed keyword, and an
        /// unknown topic id scores 0.
        /// </summary>
        private static Double GetTermFrequency(Subject topic, string word)
        {
            // Caveat - may or may not work for templates (e.g. "list of divisors of")
            TopicDataInfo topicData;
            if (TopicData.Topics.TryGetValue(topic.id, out topicData))
            {
                Int32 count = 0;
                foreach (string w in topicData.userScreen.Split(' '))
                {
                    if (StringsEqualAndInKeywords(word, w))
                    {
                        count++;
                    }
                }
                foreach (string w in topicData.practiceTest.Split(' '))
                {
                    if (StringsEqualAndInKeywords(word, w))
                    {
                        count++;
                    }
                }
                return (Double)count;
            }
            return 0;
        }

        private static Double GetInverseDocumentFrequency(string word)
        {
            // The cache is built once for all instances. Each topic counts a word at most once
            // because of the HashSet, which makes the count the number of topics containing the
            // word.
            if (_wordCountsInTopics == null)
            {
                _wordCountsInTopics = new Dictionary<string, Int32>();
                _numTopics = TopicData.Topics.Count;
                foreach (TopicDataInfo topicData in TopicData.Topics.Values)
                {
                    var words = new List<string>();
                    // Note:
                    // The Riddles will appear in the IDF count, but they are of no consequence 
                    // since only keywords show up in the user prob.
                    words.AddRange(
                        topicData.userScreen.Split(' ').Select(s => s.ToUpperInvariant()));
                    words.AddRange(
                        topicData.practiceTest.Split(' ').Select(s => s.ToUpperInvariant()));
                    foreach (string topicWord in new HashSet<string>(words))
                    {
                        // Note:
                        // TF should be ratio of times the word appears in the document
                        // to the total number of words in the document. For our purposes,
                        // all are one except for small number of exception and that
                        // the user could type in a word both once and twice, so we will ignore TF.
                        Int32 count;
                        _wordCountsInTopics.TryGetValue(topicWord, out count);
                        _wordCountsInTopics[topicWord] = count + 1;
                    }
                }
            }
            Int32 docsWithWord;
            if (_wordCountsInTopics.TryGetValue(word.ToUpperInvariant(), out docsWithWord))
            {
                // The division is integer division before the log. With 200 topics and 10
                // containing the word, the result is ln 20 ≈ 3.0; with 30 containing it, 200/30 =
                // 6 and ln 6 ≈ 1.79. A word found in every topic scores ln 1 = 0.
                return Math.Log(_numTopics / docsWithWord);
            }
            // A word that appears in no topic gets positive infinity. GetKeywordScore only asks
            // for words that already have tf > 0, and those have a count here.
            return Double.PositiveInfinity;
        }

        private static IEnumerable<string> GetSynonyms(string userWord)
        {
            yield return userWord;
            foreach (var pair in _thesaurus)
            {
                // A case-insensitive invariant comparison, so "MAX" and "Max" both expand to
                // "maxima".
                if (String.Compare(userWord, pair.Key, true, CultureInfo.InvariantCulture) == 0)
                {
                    foreach (var synonym in pair.Value)
                    {
                        yield return synonym;
                    }
                }
            }
        }

        private static bool StringsEqualAndInKeywords(string a, string b)
        {
            // Both checks are case-insensitive. Keywords are stored lowercased by Init, and
            // matching them is still done without regard to case.
            return String.Compare(a, b, true, CultureInfo.InvariantCulture) == 0 &&
                   Variables.GKeywords.Any(k => String.Compare(k, a, true, CultureInfo.InvariantCulture) == 0);
        }


        #region Geometry
        private void FillGeometryTopics()
        {
            // Clearing first means each fill replaces the previous result, which also empties any
            // collection returned earlier by GetGeometryTopics.
            geomTopics.Clear();

            // Geometry topics that show up after the user chooses a subject.
            if (_geomData.proveitems.Count > 0)
            {
                var child_topic = new Subject(485);
                geomTopics.Add(child_topic);
            }

            // ' userScreen: Evaluate, Solve or Simplify Expression
            foreach (Given item in _geomData.givenitems)
            {

                // The nested if has no braces and applies only to the measure or length givens.
                // The first such given whose helper expression contains a variable adds the
                // subject once and stops the loop.
                if (item._operator.IndexOf("has a measure of") > -1 || item._operator.IndexOf("has a length of") > -1)
                    if (new ExprStr(item.helper).hasVariable())
                    {
                        geomTopics.Add(new Subject(486));
                        break;
                    }
            }

            if (_geomData.angles.Count > 0)
            {                

                // Angle and segment subjects pass through the same customization as algebra
                // topics, so each can expand into several entries.
                foreach (var oneSubj in CustomizeTopics.AddCustomTopics(new Subject(487), ProbIn, InputFormat, _geomData))
                {
                    geomTopics.Add(oneSubj);
                }                
            }

            if (_geomData.segments.Count > 0)
            {                

                foreach (var oneSubj in CustomizeTopics.AddCustomTopics(new Subject(488), ProbIn, InputFormat, _geomData))
                {
                    geomTopics.Add(oneSubj);
                }                
            }
        }

        public void FillGeometryTopicsThread()
        {
            // The geometry fill is limited to 2000 ms. After a timeout it is aborted and joined,
            // and geomTopics keeps whatever the fill had added so far.
            var query = new Thread(FillGeometryTopics);
            var usCulture = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentCulture = usCulture;

            query.Start();

            if (!query.Join(2000))
            {
                query.Abort();
                query.Join();
            }
        }

        public Collection<Subject> GetGeometryTopics()
        {
            // The fill runs synchronously through the timed thread, so the returned collection is
            // final when this returns.
            FillGeometryTopicsThread();
            return geomTopics;
        }
        #endregion Geometry

        #region Chapters
        // bool is to show empty chapters.
        public Collection<string> GetChapterList(Boolean showEmptyChapters = false)
        {
            var temp = new Collection<string>();

            // The outer key is the product name, and each inner key is a chapter name loaded by
            // Init.
            foreach (var key in Variables.GChapterData[ProductInfo.name()].Keys)
            {
                // The non-short-circuit | means the first entry is read even when empty chapters
                // are requested. A chapter with no topics holds a single placeholder Subject, and
                // this id check is what treats it as empty.
                if (Variables.GChapterData[ProductInfo.name()][key][0].id != 0 | showEmptyChapters)
                {
                    var c = key;
                    if (ci != null && ci.TwoLetterISOLanguageName != "en")
                    {
                        c = language.TranslateExample(c, ci.TwoLetterISOLanguageName);
                    }
                    temp.Add(c);
                }
            }
            return temp;
        }

        // Alternate function for getting chapter list. Created to get around the need to translate the presented chapters from a foreign language back into English. In this function the english chapter is presented and the foreign is supplied.
        public Dictionary<string, string> GetChapterListAlternate(Boolean showEmptyChapters = false)
        {
            var temp = new Dictionary<string, string>();

            foreach (var key in Variables.GChapterData[ProductInfo.name()].Keys)
            {
                // Uses the same emptiness rule as GetChapterList. The result is keyed by the
                // English name, so a caller can map the displayed name back to its English form
                // without translating in reverse.
                if (Variables.GChapterData[ProductInfo.name()][key][0].id != 0 | showEmptyChapters)
                {
                    var english = key;
                    // Unlike GetChapterList, this translates even when the culture is English. With
                    // no culture set, the English name is supplied.
                    temp.Add(english, ci == null ? english : language.TranslateExample(english, ci.TwoLetterISOLanguageName));
                }
            }

            return temp;
        }

        public Collection<Subject> GetSubjectsForChapter(string chapterIndex)
        {
            // A string longer than 5 characters is taken as a chapter name. A shorter one is a
            // position key in GChapterLookup, where "0" is the first chapter read for the product,
            // and that key must exist for the lookup to succeed.
            string key = chapterIndex.Length > 5 ? chapterIndex : Variables.GChapterLookup[ProductInfo.name()][chapterIndex];
            // An unknown chapter name returns an empty collection, while a known one returns the
            // shared loaded collection itself.
            if (!Variables.GChapterData[ProductInfo.name()].ContainsKey(key))
                return new Collection<Subject>();
            return Variables.GChapterData[ProductInfo.name()][key];
        }

        // http://www.dotnetperls.com/pair-enumeration
        public Collection<KeyValuePair<string, Int32>> GetSubjectsForChapterKVP(string chapter)
        {
            var tempsubj = new Collection<KeyValuePair<string, Int32>>();
            // Each pair holds a title, translated for a non-English culture, and the topic id, in
            // chapter order.
            foreach (Subject subj in GetSubjectsForChapter(chapter))
            {
                var c = subj.title;
                if (ci != null && ci.TwoLetterISOLanguageName != "en")
                {
                    c = language.TranslateExample(c, ci.TwoLetterISOLanguageName);
                }
                tempsubj.Add(new KeyValuePair<string, int>(c, subj.id));
            }
            return tempsubj;
        }
        #endregion Chapters

        #region GeneralMethods

        /// <summary>
        /// Every time anyone uses Solver, this method is called.
        /// </summary>
        /// <param name="getStr">A MathML string converted to a Solver string.</param>
        /// <param name="getURLtitle">Description of what product this is.</param>
        /// <param name="getExampleID">Name of the userScreen chosen, a userScreen entry from Solver's 
        /// output. This is used when the user is emailed, and preserves the old behavior of 
        /// previewing his prob the same way every time.</param>
        /// <param name="getExampleText">A userScreen or topic id that may also select the default topic.</param>
        /// <param name="ProductInfo">ProductName dictionary already created before this function.</param>
        /// <param name="ProbBreakArray">An array of strings created by a MathML parser after the user
        /// clicks on text all or part of the problem, e.g. "1", "x", etc.</param>
        /// <returns>An array of strings of length 2n where n is the number of topics in the 
        /// selection menu. All evens are userScreens and all odds are the corresponding topic ids,e.g.
        /// 943-Definition Of A Function. The last string in the array is the default topic to be chosen
        /// (as per the userScreen entry.</returns>
        public static string[] PopulateSubjects(string getStr, string getURLtitle, string getExampleID, string getExampleText, ProductName ProductInfo, ref Collection<WordInfo> ProbBreakArray, string culture = "en")
        {
            try
            {
                // Without a ProductName, one is derived from the title string.
                if (ProductInfo == null)
                {
                    ProductInfo = ProductName.ResetProdID(getURLtitle);
                }
                
                var probArray = new string[] {""};

                var SubjAr = new ChapterMenu(ProductInfo, false);

                // The culture controls menu translation, and the longer 5000 ms timeout applies to
                // category detection on this path.
                SubjAr.ci = new CultureInfo(culture);

                SubjAr.TimeOutLength = 5000;

                SubjAr.Breakdown = ProbBreakArray;
                SubjAr.SetExplProbIn(Problem.MathMLtoExplanation(getStr));

                // Empty input or the "<C>" marker returns ["", "0"] without building a menu. Since
                // | evaluates both sides, a null ProbIn throws on IndexOf, and the catch block
                // returns the same pair.
                if (string.IsNullOrEmpty(SubjAr.ProbIn) | SubjAr.ProbIn.IndexOf("<C>") > -1) //  comma!
                {	// comma!
                    Array.Resize(ref probArray, 2);
                    probArray[1] = "0";
                    return probArray;
                }
                int j = 0;
                string defaults = "0";
                string checker = getExampleID;
                bool bSetDefaultsYet = false;
                // Each topic adds a userScreen and an id. For example, topics A (id 10) and B (id
                // 20) with getExampleID "20" give ["A","10","B","20","2"]: the final element is
                // the array index of the matching userScreen, not its id.
                foreach (var subj in SubjAr.GetUserChoiceList().ToList())
                {

                    Array.Resize(ref probArray, j + 2);

                    probArray[j] = subj.userScreen;
                    probArray[j + 1] = subj.id.ToString();

                    // A match on either the title or the id against either selector counts. Only
                    // the first match sets the default, and with no match the default stays "0".
                    if ((checker == probArray[j] | checker == probArray[j + 1] | getExampleText == probArray[j] | getExampleText == probArray[j + 1]) && (!(bSetDefaultsYet)))
                    {

                        defaults = j.ToString();
                        bSetDefaultsYet = true;
                    }

                    j += 2;
                }

                // One extra slot holds the default index, so the array length is always odd.
                Array.Resize(ref probArray, j + 1);
                probArray[j] = defaults;

                return probArray;
            }
            catch (Exception)
            {
                // Any failure while building the menu degrades to the same two-element empty
                // result.
                return new[] { "", "0" };
            }
        }

        /// <summary>
        /// Loads the shared tables lazily. Each table is filled only when it is empty, so later
        /// constructions reuse what an earlier one loaded.
        /// </summary>
        internal static void Init()
        {
            if (Variables.GChapterData.Count == 0)
            {
                // Resource format: a line starting with "--" names a product and starts its block,
                // "chapter:id,id,..." lines add chapters in order, and a blank line stores the
                // finished block.
                Stream chapterDataStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Solver.Data.ChapterData.txt");
                var sr = new StreamReader(chapterDataStream);

                var key = "";
                var topicCollection = new Dictionary<string, Collection<Subject>>();
                var prodIDMap = new Dictionary<string, string>();
                int i = 0;

                do
                {
                    string line = sr.ReadLine();
                    // A null line from ReadLine would throw here. The loop condition checks Peek
                    // before each read, so a read only happens while characters remain.
                    if (line.StartsWith("--"))
                    {
                        // NEW CHAPTER
                        i = 0;
                        key = line.Replace("--", "");
                    }
                    else if (line != "")
                    {
                        // SPECIFIC TOPICS
                        string chapt = line.Split(':')[0];
                        // An empty id list after the colon produces a chapter holding one
                        // placeholder Subject, which GetChapterList treats as empty.
                        string[] tmpSubj = line.Split(':')[1] == "" ? null : line.Split(':')[1].Split(',');
                        if (chapt != "")
                        {
                            // Position keys count from 0 in file order within each product and are
                            // restarted by the "--" header. GetSubjectsForChapter uses them to
                            // turn a short index into a chapter name.
                            prodIDMap.Add(i.ToString(), chapt);

                            i++;

                            if (tmpSubj == null)
                            {
                                topicCollection.Add(chapt, new Collection<Subject>());
                                topicCollection[chapt].Add(new Subject());
                            }
                            else
                            {
                                for (int k = 0; k <= tmpSubj.Length - 1; k++)
                                {
                                    // Several lines for the same chapter name append to that
                                    // chapter's collection, while the position map gets one key
                                    // per line.
                                    if (topicCollection.ContainsKey(chapt))
                                    {
                                        topicCollection[chapt].Add(new Subject(tmpSubj[k]));
                                    }
                                    else
                                    {
                                        topicCollection.Add(chapt, new Collection<Subject>());
                                        topicCollection[chapt].Add(new Subject(tmpSubj[k]));
                                    }
                                }
                            }
                        }
                    }
                    else if (line == "")
                    {
                        // END OF CHAPT
                        if (!(Variables.GChapterData.ContainsKey(key)))
                        {
                            Variables.GChapterData.Add(key, topicCollection);
                        }
                        if (!(Variables.GChapterLookup.ContainsKey(key)))
                        {
                            Variables.GChapterLookup.Add(key, prodIDMap);
                        }

                        // New dictionaries are created so that the next product block does not
                        // share the ones just stored.
                        prodIDMap = new Dictionary<string, string>();
                        topicCollection = new Dictionary<string, Collection<Subject>>();
                    }
                } while (sr.Peek() >= 0);
                // Load last one
                if (!(Variables.GChapterData.ContainsKey(key)) && key != "")
                {
                    Variables.GChapterData.Add(key, topicCollection);
                }
                if (!(Variables.GChapterLookup.ContainsKey(key)) && key != "")
                {
                    Variables.GChapterLookup.Add(key, prodIDMap);
                }
                sr.Close();
                chapterDataStream.Close();
            }

            if (Variables.Ascii == null)
            {
                // Only indices 0 to 255 are filled with their characters, and slots 256 to 299
                // stay null.
                Variables.Ascii = new string[300];
                for (int i = 0; i < 256; i++)
                {
                    Variables.Ascii[i] = Convert.ToChar(i).ToString();
                }
            }

            if (Variables.GKeywords.Count == 0)
            {
                Stream strStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Solver.Data.Keywords.txt");
                var sr = new StreamReader(strStream);
                do
                {
                    string strTemp1 = sr.ReadLine();
                    // Keywords are stored lowercased, one per line. StringsEqualAndInKeywords then
                    // uses them to decide which words can score.
                    Variables.GKeywords.Add(strTemp1.ToLower());
                } while (sr.Peek() >= 0);
                sr.Close();
                strStream.Close();
            }
        }
        #endregion GeneralMethods
    }
}
