/*
 * Splits a signed product expression string into a leading monomial (the front term) and a run of
 * delimited factors, and answers structural questions about them. allFactors() cuts the front term
 * off the string, and getFactors() walks the remainder one character behind a lookahead to cut it
 * into FactorStr pieces, each with a sequential id. Almost every predicate and string builder here
 * then iterates that factor list. The factor text, factor list and factor count are cached in
 * fields on first use and never reset, so they describe str as it was at that first call.
 * Factoring and simplifying checks hand strings to the Core operator classes together with
 * Variables.GProbInfo.
 */
using System.Collections;
using System.Collections.ObjectModel;
using Solver.Core;
using Solver.General;

namespace Solver
{
    /// <summary>
    /// Reads '(' and '[' as nesting brackets, '|' and '~' as paired toggles, '@' … '&amp;' as a
    /// quoted span and '^' as a toggle around exponent text, going by how the scanners below change
    /// their state on each character.
    /// </summary>
    class CompoundFactorStr : AlgStr
    {
        /// <summary>
        /// Cache for allFactors(); an empty value means "not computed", so a string with no factor
        /// characters is rescanned on every call.
        /// </summary>
        private string _allFactors = "";
        /// <summary>
        /// -1 marks the count as not yet taken from getFactors().
        /// </summary>
        private int _factorCount = -1;
        /// <summary>
        /// Null until the first getFactors() call fills it; afterwards the same collection is
        /// returned every time.
        /// </summary>
        private Collection<FactorStr> _getFactors;
        /// <summary>
        /// Set only by get_isFactored, when CompoundFactorOper can factor the whole expression
        /// further; it otherwise keeps its previous value.
        /// </summary>
        public StepHolder factorResult;

        public CompoundFactorStr(string inTxt) : base(inTxt) { }

        public CompoundFactorStr() { }

        /// <summary>
        /// Collects radicand strings: a radical factor gives its inside string directly, and any
        /// other non-special factor is searched recursively through its parenthesised interior.
        /// Duplicates are kept and the order follows the factors.
        /// </summary>
        public ArrayList identifyAllRootsInside()
        {
            ArrayList radicalList = new ArrayList();
            foreach (FactorStr fact in getFactors()) {
                if (fact.isRadicalFactor()) {
                    radicalList.Add((new RadicalTermStr(fact.str)).insideRadicalStr);
                } else if (fact.isSpecialFactor() == false) {
                    foreach (string str in (new CompoundPolyStr(fact.insideParen.str)).identifyAllRootsInside()) {
                        radicalList.Add(str);
                    }
                }
            }
            return radicalList;
        }

        /// <summary>
        /// True only for a single term that has no monomial pieces between factors and whose
        /// operator is neither "-" nor "*".
        /// </summary>
        public bool safeForDenom
        {
            get
            {
                if (new PolyStr(str).numberOfTerms > 1) return false;
                if (hasInsideTerms) return false;
                if (oper == "-" | oper == "*") return false;
                return true;
            }
        }

        /// <summary>
        /// A sign is put in front when missing, because the simplifier is given a signed polynomial
        /// string. The order is then read from the simplified form, or from the signed original if
        /// simplify returns nothing.
        /// </summary>
        public string get_order(string var)
        {
            var sb = (str.StartsWith("+") || str.StartsWith("-")) ? str : "+" + str;
            var simplOper = new Core.PolyOper(sb, Variables.GProbInfo);
            var stepObj = simplOper.simplify(false);
            // An empty last step means the simplifier made no change, so the signed original
            // string is kept.
            if (stepObj.last != "") sb = stepObj.last;

            return (new PolyStr(sb)).get_order(var);
        }

        /// <summary>
        /// Gives "+" in place of "+1" so that a coefficient of one can be dropped when the result
        /// is glued in front of factor text.
        /// </summary>
        public MonomialStr FrontTermNoOneStr
        {
            get
            {
                if (frontTerm.str == "+1")
                    return new MonomialStr("+");
                return frontTerm;
            }
        }

        /// <summary>
        /// Returns the part of str before its first factor: the scan stops at the first '(', '[',
        /// '|', '~' or '@' that is not inside a caret-delimited exponent. For "+3x(a+b)" this gives
        /// "+3x", and for "+x^2^(a)" the carets shield the exponent, so it gives "+x^2^".
        /// </summary>
        public MonomialStr frontTerm
        {
            get
            {
                var insideCaret = false;
                // With no brackets, radicals, bars, special parts or exponent, the whole string is
                // already a monomial.
                if (false == hasParenStatic(str) && false == hasRadicalStatic(str) && false == hasAbsStatic(str)
                    && false == hasSpecialStatic(str) && hasExponent() == false)
                {
                    // A bare sign means a coefficient of 1. This line also rewrites the object's
                    // own str to "+1", not only the returned value.
                    if (str == "+") str = "+1";
                    return new MonomialStr(str);
                }

                var stollum = "";
                var hasSeparator = false;
                var innerParen = 0;
                var inQuote = false;

                for (var i = 0; i <= str.Length - 1; i++)
                {
                    var thisChar = str[i];
                    // Carets toggle only outside quotes and brackets, so a '^' inside a bracketed
                    // factor does not hide a later opening character.
                    if (thisChar == '^' && !inQuote && innerParen == 0) insideCaret = !insideCaret;
                    else if (thisChar == '@') inQuote = true;
                    else if (thisChar == '&') inQuote = false;
                    else if (thisChar == '~' & insideCaret) hasSeparator = true;
                    else if (thisChar == '(' || thisChar == '[') innerParen++;
                    else if (thisChar == ')' || thisChar == ']') innerParen--;
                    
                    // The first opening character outside an exponent ends the front term. If the
                    // collected text contains ';', only the operator is kept, and "+" alone
                    // becomes "+1".
                    if ((thisChar == '(' || thisChar == '[' || thisChar == '|' || thisChar == '~' || thisChar == '@') &
                        insideCaret == false)
                    {
                        if (stollum.IndexOf(";") >= 0)
                            stollum = oper;
                        if (stollum == "+") stollum = "+1";
                        return new MonomialStr(stollum);
                    }
                    stollum += thisChar.ToString();
                }

                // Reached when no factor opener was found; here the ';' rule applies only if no
                // '~' appeared inside an exponent.
                if (stollum.IndexOf(";") >= 0 & hasSeparator == false)
                    stollum = oper;
                if (stollum == "+") stollum = "+1";
                return new MonomialStr(stollum);
            }
        }

        /// <summary>
        /// True when getInsideTerms finds at least one monomial piece lying between or after
        /// factors.
        /// </summary>
        public bool hasInsideTerms
        {
            get
            {
                if (getInsideTerms().Count > 0) return true;
                return false;
            }
        }

        /// <summary>
        /// Scans the factor text and returns the monomial pieces that sit outside the factors. Each
        /// opening character sets a factor boundary, which stops text from being collected until a
        /// closing character sets a term boundary and resets both flags. For "(a+b)x(c+d)", the
        /// text "x" is collected after ')' and is stored when the next '(' opens, giving ["x"]. For
        /// "(a+b)x" the scan ends with "x" pending, and the tail step adds it.
        /// </summary>
        public ArrayList getInsideTerms()
        {
            var parenLevel = 0;
            var inBars = false;
            var isFactorBoundary = false;
            var isTermBoundary = false;
            var inQuotes = false;
            bool hasParenExp = false;
            bool insideCareted = false;
            var innerTermCount = 0;
            var possibleTerms = new ArrayList();
            var candidate = "";
            var inExp = false;
            var probPrevChar = ' ';
            var prevChar = ' ';
            var nextChar = ' ';
            var allFacts = allFactors();

            // Each character is first stored as lookahead (nextChar); the character one step
            // behind (probPrevChar) is the one classified, with prevChar one further back. The
            // last character therefore never passes through the loop body.
            for (var i = 0; i < allFacts.Length; i++)
            {
                var chr = allFacts[i];
                if (nextChar != ' ')
                {
                    prevChar = probPrevChar;
                    probPrevChar = nextChar;
                    nextChar = chr;
                    var closedParen = (probPrevChar == ')' || probPrevChar == ']');
                    var openedParen = (probPrevChar == '(' || probPrevChar == '[');
                    if (openedParen)
                    {
                        parenLevel++;
                    }
                    else if (closedParen)
                    {
                        parenLevel--;
                    }
                    else if (probPrevChar == '|')
                    {
                        inBars = !inBars;
                    }
                    else if (probPrevChar == '@')
                    {
                        inQuotes = true;
                    }
                    else if (probPrevChar == '&')
                    { 
                        inQuotes = false;
                    }
                    else if (probPrevChar == '~')
                    {
                        insideCareted = !insideCareted;
                    }
                    else if (probPrevChar == '^')
                    {
                        // A '^' right after a closing bracket or a closing '~' at top level means
                        // an exponent applies to a whole group, so the group only ends once that
                        // exponent's closing caret is reached.
                        if ((prevChar == ']' || prevChar == ')') && parenLevel == 0 || prevChar == '~' &&
                            insideCareted == false && parenLevel == 0) hasParenExp = true;
                        inExp = !inExp;
                    }

                    // Term boundaries are detected only at top level, when a closing bracket, '~'
                    // or '|' is not followed by '^', or when the exponent of a group just closed.
                    if (parenLevel == 0)
                    {
                        if (closedParen && nextChar != '^' && insideCareted == false && inBars == false && !inQuotes)
                        {
                            isTermBoundary = true;
                        }
                        else if (insideCareted == false && probPrevChar == '~' & nextChar != '^')
                        {
                            isTermBoundary = true;
                        }
                        else if (inBars == false && probPrevChar == '|' & nextChar != '^')
                        {
                            isTermBoundary = true;
                        }
                        else if (!inExp && probPrevChar == '^' && hasParenExp && !insideCareted && !inBars)
                        {
                            isTermBoundary = true;
                        }
                    }

                    // Opening characters stop collection. A '@' does so at any nesting level,
                    // while the other openers count only at top level.
                    if (openedParen && parenLevel == 1 && !inQuotes && !inExp)
                    {
                        isFactorBoundary = true;
                    }
                    else if (probPrevChar == '~' & insideCareted && parenLevel == 0)
                    {
                        isFactorBoundary = true;
                    }
                    else if (probPrevChar == '|' & inBars && parenLevel == 0)
                    {
                        isFactorBoundary = true;
                    }
                    else if (probPrevChar == '@')
                    {
                        isFactorBoundary = true;
                    }
                    // Characters are collected only while neither boundary flag is set, so the
                    // contents of factors never enter a candidate.
                    if (!isTermBoundary && !isFactorBoundary)
                    {
                        candidate += probPrevChar.ToString();
                    }
                    // The collected piece is stored at the moment the next factor opens.
                    if (isFactorBoundary & candidate != "")
                    {
                        possibleTerms.Add(new MonomialStr(candidate));
                        candidate = "";
                    }
                    // A term boundary clears both flags, so the characters that follow a closed
                    // factor are collected again.
                    if (isTermBoundary)
                    {
                        isTermBoundary = false;
                        isFactorBoundary = false;
                        hasParenExp = false;
                        innerTermCount++;
                    }
                    continue;
                }
                nextChar = chr;
            }

            // Adds the final lookahead character, which the loop never classified, to a pending
            // piece; it also creates a one-character piece when the string ends outside any factor
            // after at least one closed group.
            if (candidate != "" || (!isFactorBoundary && !isTermBoundary && innerTermCount > 0))
            {
                candidate = candidate + nextChar;
                possibleTerms.Add(new MonomialStr(candidate));
            }

            return possibleTerms;
        }

        /// <summary>
        /// False as soon as one factor is not a polynomial; with no factors it stays true.
        /// </summary>
        public bool isPolynomial
        {
            get
            {
                var isPoly = true;
                foreach (var fact in getFactors()) {
                    if (fact.isPolynomial == false) {
                        isPoly = false;
                        break;
                    }
                }

                return isPoly;
            }
        }

        /// <summary>
        /// Counted once from getFactors() and then returned from the field.
        /// </summary>
        public int FactorCount
        {
            get
            {
                if (_factorCount == -1) _factorCount = getFactors().Count;
                return _factorCount;
            }
        }

        /// <summary>
        /// Subtracts one when any radical factor exists, whatever the number of radical factors.
        /// </summary>
        public int nonRootFactorCount
        {
            get
            {
                if (hasRadicalFactor()) return FactorCount - 1;
                return FactorCount;
            }
        }

        /// <summary>
        /// Returns an empty FactorStr only when there are no factors; an index past the end of a
        /// non-empty list throws ArgumentOutOfRangeException from the collection.
        /// </summary>
        public FactorStr getFactor(int which)
        {
            Collection<FactorStr> collection = null;
            collection = getFactors();
            if (collection.Count > 0) return collection[which];
            return new FactorStr("");
        }

        /// <summary>
        /// Joins the parsed factor strings. This can differ from allFactors(), because text between
        /// factors is not part of any factor.
        /// </summary>
        public string getAllFactors()
        {
            var allFactors = "";
            foreach (var f in getFactors()) {
                allFactors += f.str;
            }
            return allFactors;
        }

        /// <summary>
        /// The '/' check on the raw string skips the factor walk when no fraction can be present;
        /// otherwise any factor whose interior reports a fraction makes this true.
        /// </summary>
        public bool hasFraction
        {
            get
            {
                if (str.Contains("/")) {
                    foreach (var f in getFactors()) {
                        if (f.insideParen.hasFraction) return true;
                    }
                }
                return false;
            }
        }
            

        /// <summary>
        /// Splits allFactors() into FactorStr items with ids 0, 1, 2 …, which isEquivalent uses as
        /// array indexes. For "(a+b)^2^(c)", the ')' before '^' does not end the first factor; the
        /// second caret does, giving "(a+b)^2^". Then "(c" is collected, and its final ')' is added
        /// after the loop, giving "(c)".
        /// </summary>
        public Collection<FactorStr> getFactors()
        {
            if (_getFactors == null)
            {
                string tmp = "";
                FactorStr newFactor = null;
                var parenLevel = 0;
                var inBars = false;
                var isFactorBoundary = false;
                var insideCared = false;
                var inBoundaryChar = false;
                var inExp = false;
                var hasParenExp = false;
                _getFactors = new Collection<FactorStr>();
                var allFacts = allFactors();
                var probPrevChar = ' ';
                var prevChar = ' ';
                var nextChar = ' ';
                var inQuote = 0;
                for (var i = 0; i < allFacts.Length; i++)
                {
                    var chr = allFacts[i];
                    // Same one-character lag as getInsideTerms: the first character only fills the
                    // lookahead, and after that the previous character is classified against the
                    // current one.
                    if (nextChar != ' ')
                    {
                        prevChar = probPrevChar;
                        probPrevChar = nextChar;
                        var quoteChar = probPrevChar;
                        nextChar = chr;

                        var closedParen = (probPrevChar == ')' || probPrevChar == ']');
                        var openedParen = probPrevChar == '(' || probPrevChar == '[';

                        // Quotes are counted rather than toggled here, so the factor parser tracks
                        // nested '@' … '&' spans by depth.
                        if (openedParen) 
                            parenLevel++;
                        else if (closedParen) 
                            parenLevel--;
                        else if (quoteChar == '@') 
                            inQuote++;
                        else if (quoteChar == '&') 
                            inQuote--;
                        else if (quoteChar == '|') 
                            inBars = !inBars;
                        else if (quoteChar == '~') 
                            insideCared = !insideCared;
                        else if (quoteChar == '^')
                        {
                            // Marks a group exponent: a '^' after a top-level closing bracket or a
                            // closing '~'. The group then ends only at the exponent's closing
                            // caret.
                            if ((prevChar == ']' || prevChar == ')') && parenLevel == 0 ||
                                prevChar == '~' && insideCared == false && parenLevel == 0)
                                hasParenExp = true;
                            inExp = !inExp;
                        }

                        // A factor can end only at top level and outside quotes. A closing
                        // bracket, '&', '~' or '|' ends it unless a '^' follows, and a group
                        // exponent ends it at its closing caret.
                        if (parenLevel == 0 & inQuote == 0)
                        {
                            if ((closedParen || probPrevChar == '&') && nextChar != '^' && insideCared == false && inBars == false)
                            {
                                isFactorBoundary = true;
                            }
                            else if (insideCared == false && quoteChar == '~' && nextChar != '^')
                            {
                                isFactorBoundary = true;
                            }
                            else if (inBars == false && quoteChar == '|' && nextChar != '^')
                            {
                                isFactorBoundary = true;
                            }
                            else if (!inExp && quoteChar == '^' && hasParenExp && !insideCared && !inBars)
                            {
                                isFactorBoundary = true;
                            }
                        }

                        // Collection starts at an opener: a bracket reaching level 1, the
                        // outermost '@', or an opening '~' or '|'. The openers that count are
                        // those outside exponents for brackets and '@', and outside quotes for the
                        // rest. Text after a finished factor and before the next opener is
                        // dropped.
                        if (openedParen && parenLevel == 1 && inQuote == 0 && !inExp)
                            inBoundaryChar = true;
                        else if (quoteChar == '@' && inQuote == 1 && !inExp)
                            inBoundaryChar = true;
                        else if (quoteChar == '~' && insideCared && parenLevel == 0 && inQuote == 0)
                            inBoundaryChar = true;
                        else if (quoteChar == '|' && inBars && parenLevel == 0 && inQuote == 0)
                            inBoundaryChar = true;

                        // The character is added before the boundary test, so the closing
                        // character belongs to the factor it ends.
                        if (inBoundaryChar && probPrevChar != ' ')
                            tmp += probPrevChar.ToString();
                        // Storing a factor resets the collection flag and the exponent marker,
                        // ready for the next factor.
                        if (isFactorBoundary) {
                            newFactor = new FactorStr(tmp);
                            newFactor.id = _getFactors.Count;
                            _getFactors.Add(newFactor);
                            tmp = "";
                            isFactorBoundary = false;
                            inBoundaryChar = false;
                            hasParenExp = false;
                        }
                        continue;
                    }
                    nextChar = chr;
                }

                // The final character never passed through the loop, so it is appended to an
                // unfinished factor here; if the string ended exactly on a boundary, nothing is
                // added.
                if (tmp != "")
                {
                    tmp += nextChar.ToString();
                    newFactor = new FactorStr(tmp);
                    newFactor.id = _getFactors.Count;
                    _getFactors.Add(newFactor);
                }
            }
            
            return _getFactors;
        }
        
        /// <summary>
        /// Joins factors 0 to currentFactor−1, but only when str has brackets or a radical;
        /// otherwise it returns "". For factors A, B, C and currentFactor 1, it returns "A".
        /// </summary>
        public string getPrecedingFactors(int currentFactor)
        {
            var ret = "";
            if (parenDepth > 0 || hasRadical)
            {
                var facts = getFactors();
                for (var cnt = 0; cnt <= currentFactor - 1; cnt++) {
                    ret += facts[cnt].str;
                }
            }
            return ret;
        }

        public string getPrecedingFactors(FactorStr currentFactor)
        {
            return getPrecedingFactors(currentFactor.id);
        }

        /// <summary>
        /// Joins factors from currentFactor to the end, under the same bracket-or-radical condition
        /// as getPrecedingFactors.
        /// </summary>
        public string getRemainingFactors(int currentFactor)
        {
            var ret = "";
            if (parenDepth > 0 | hasRadical)
            {
                var storedFactors = getFactors();
                for (var cnt = currentFactor; cnt <= storedFactors.Count - 1; cnt++) {
                    ret += storedFactors[cnt].str;
                }
            }
            return ret;
        }
        /// <summary>
        /// Starts one past the given factor's id, so for A, B, C and factor B it returns only "C".
        /// </summary>
        public string getRemainingFactors(FactorStr currentFactor)
        {
            return getRemainingFactors(currentFactor.id + 1);
        }

        public string getAfterFactors()
        {
            getFactors();
            return "";
        }
        
        /// <summary>
        /// Copies str from the first opener ('(', '[', '@', '|', '~') that lies outside a top-level
        /// exponent, through to the end. For "+3x(a+b)" this gives "(a+b)", and a string with no
        /// opener gives "".
        /// </summary>
        public string allFactors()
        {
            if (_allFactors == "")
            {
                var inPast = false;
                var inCaret = false;
                var parenLevel = 0;
                var s = str;
                for (var i = 0; i < str.Length; i++)
                {
                    var c = s[i];
                    if (c == '(' || c == '[')
                        parenLevel++;
                    else if (c == ')' || c == ']') parenLevel--;

                    // Carets toggle only at bracket level 0, so exponents inside brackets do not
                    // shift the cut point.
                    if (c == '^' && parenLevel == 0)
                        inCaret = !inCaret;

                    // Once the cut point is passed, every later character is copied, including
                    // carets and text between factors.
                    if (inCaret == false && (c == '(' || c == '[' || c == '@' || c == '|' || c == '~'))
                        inPast = true;
                    if (inPast == true)
                        _allFactors += c.ToString();
                }
            }
            return _allFactors;
        }

        /// <summary>
        /// True if the front term, the power of any factor, or the interior of any factor has a
        /// negative exponent.
        /// </summary>
        public bool hasNegExp()
        {
            var has_negExpo = frontTerm.hasNegExp;
            foreach (FactorStr fact in getFactors())
            {
                has_negExpo = has_negExpo || fact.power.isNegative;
                has_negExpo = has_negExpo || fact.insideParen.hasNegExp;
            }
            return has_negExpo;
        }

        public bool hasFracExp()
        {
            var has_FracExpo = false;
            foreach (FactorStr fact in getFactors())
            {
                has_FracExpo = has_FracExpo || fact.hasFracExp();
            }
            return has_FracExpo;
        }
        public bool hasDecExp()
        {
            var has_DecExpo = false;
            foreach (FactorStr fact in getFactors())
            {
                has_DecExpo = has_DecExpo || fact.hasDecExp();
            }
            return has_DecExpo;
        }

        /// <summary>
        /// Builds the front term plus the factor text, leaving out a coefficient of one. When there
        /// are factors, a bare or unit front term gives just the factors; when there are none, it
        /// gives "+1". With front "+2" and factors "(x+1)", the result is "+2(x+1)", provided the
        /// tag rule below does not blank the front.
        /// </summary>
        public string prepFactor()
        {
            string preppedFactor = null;
            var firstFactor = frontTerm.str;
            string restFactors = getRemainingFactors(0);
            // The front term is dropped when the factor text parses as more than one term, unless
            // the "<C><X>" or "<X>" tags are present.
            if(restFactors != "" && (new PolyStr(restFactors)).numberOfTerms > 1 && firstFactor.IndexOf("<C><X>") < 0 &&
                restFactors.IndexOf("<X>") < 0) firstFactor = "";
            if (firstFactor == "" || firstFactor == "+1" || firstFactor == "1")
            {
                if (restFactors != "")
                {
                    preppedFactor = restFactors;
                }
                else
                {
                    preppedFactor = "+1";
                }
            }
            else if (restFactors == "")
            {
                preppedFactor = firstFactor;
            }
            else
            {
                preppedFactor = firstFactor + restFactors;
            }
            return preppedFactor;
        }

        /// <summary>
        /// True for exactly one factor with a unit front term when a log appears in the front term
        /// or in a factor.
        /// </summary>
        public bool isJustLogTerm
        {
            get
            {
                if (frontTerm.isOne && FactorCount == 1 && hasLogFactor()) return true;
                return false;
            }
        }
        /// <summary>
        /// True only for a non-unit monomial with no factors; a lone "+1" gives false.
        /// </summary>
        public bool frontTermOnly()
        {
            if (frontTerm.isOne == false && FactorCount == 0) return true;
            return false;
        }
        /// <summary>
        /// The front term must be exactly one, so "+2(x)" does not count as a single factor while
        /// "(x)" does.
        /// </summary>
        public bool singleFactorOnly()
        {
            if (frontTerm.isOne && FactorCount == 1) return true;
            return false;
        }
        public bool negSingleFactorOnly()
        {
            if (frontTerm.isNegOne && FactorCount == 1) return true;
            return false;
        }

        public bool hasABSFactor()
        {
            foreach (FactorStr f in getFactors())
            {
                if (f.isAbsFactor()) return true;
            }
            return false;
        }

        public bool hasTrigFactor()
        {
            foreach (FactorStr f in getFactors()) {
                if (f.isTrigFactor()) return true;
            }
            return false;
        }

        /// <summary>
        /// The raw substring test skips parsing when the type name is absent. The first trig factor
        /// whose parsed type matches is returned; otherwise an empty TrigTermStr is returned.
        /// </summary>
        public TrigTermStr getTrigFactor(string type)
        {
            if (str.Contains(type))
            {
                foreach (FactorStr f in getFactors())
                {
                    if (f.isTrigFactor() == true)
                    {
                        var trigFact = new TrigTermStr(f.str);
                        if (trigFact.type == type) return trigFact;
                    }
                }
            }
            return new TrigTermStr("");
        }

        public bool hasTrigFactor(string type)
        {
            if (str.Contains(type))
            {
                foreach (FactorStr f in getFactors())
                {
                    if (f.isTrigFactor())
                    {
                        var trigFact = new TrigTermStr(f.str);
                        if (trigFact.type == type) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The hasRadical check on the whole string avoids walking the factors when no radical
        /// appears anywhere.
        /// </summary>
        public bool hasRadicalFactor()
        {
            if (hasRadical)
            {
                foreach (FactorStr f in getFactors())
                {
                    if (f.isRadicalFactor()) return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// A log in the front term counts as well as a log factor, but both are checked only when
        /// the string reports a log at all.
        /// </summary>
        public bool hasLogFactor()
        {
            if (hasLog)
            {
                if (frontTerm.hasLogOrLn) return true;
                foreach (FactorStr f in getFactors())
                {
                    if (f.isLogFactor()) return true;
                }
            }
            return false;
        }
        public bool hasVarInLogFactor(string var)
        {
            if (hasVariable(var) && hasLog)
            {
                foreach (FactorStr f in getFactors()) {
                    if (f.isLogFactor() && f.hasVariable(var)) return true;
                }
            }
            return false;
        }
        public bool hasVarInTrigFactor(string var)
        {
            foreach (FactorStr f in getFactors())
            {
                if (f.isTrigFactor() && f.hasVariable(var)) return true;
            }
            return false;
        }

        /// <summary>
        /// Zero when a lone front term is zero, or when a unit front term has a single factor whose
        /// interior is zero. An interior that still has brackets is checked recursively as its own
        /// compound.
        /// </summary>
        public bool isZero()
        {
            if (frontTermOnly() && frontTerm.isZero) return true;
            if (singleFactorOnly())
            {
                // Recursion peels one layer of brackets per call until an interior without
                // brackets can be tested directly.
                if (getFactor(0).insideParen.hasParen) return (new CompoundFactorStr(getFactor(0).insideParen.str)).isZero();
                if (getFactor(0).insideParen.IsZero()) return true;
                return false;
            }
            return false;
        }
        /// <summary>
        /// One when there are no factors and the front term is one, or when there is a single
        /// non-radical factor with a unit front term and an interior equal to one; the factor's
        /// power is not examined.
        /// </summary>
        public bool isOne()
        {
            if (FactorCount == 0 && frontTerm.isOne) return true;
            if (singleFactorOnly())
            {
                if (getFactor(0).insideParen.IsOne() && getFactor(0).isRadicalFactor() == false) return true;
                return false;
            }
            return false;
        }
        public string oper
        {
            get { return (new ExprStr(str)).oper; }
        }

        /// <summary>
        /// With no factors this is false. Otherwise every factor interior must be one term with no
        /// further brackets.
        /// </summary>
        public bool allSingleTermFactors
        {
            get
            {
                var allSingleTerms = true;
                if (FactorCount > 0) {
                    foreach (FactorStr factor in getFactors()) {
                        if (factor.insideParen.numberOfTerms != 1 || factor.insideParen.parenDepth != 0)
                            allSingleTerms = false;
                    }
                } else {
                    allSingleTerms = false;
                }
                return allSingleTerms;
            }
        }

        /// <summary>
        /// An expression without variables, or with any negative exponent, is reported as not
        /// factored. Otherwise each factor is tested in turn and the loop stops at the first one
        /// that can be factored further. If every factor passes, the whole string is given to
        /// CompoundFactorOper, and any step it produces marks the expression as unfactored and is
        /// kept in factorResult.
        /// </summary>
        public bool get_isFactored(bool inFraction)
        {
            var itIsFactored = true;
            if (hasVariable())
            {
                if (hasNegExp())
                {
                    itIsFactored = false;
                }
                else
                {
                    // A factor counts as factored further when its factoring operator returns a
                    // non-empty last step that differs from the factor text.
                    foreach (FactorStr fact in getFactors())
                    {
                        if (fact.isLogFactor())
                        {
                            new LogTermStr(fact.str);
                            var stepObj = (new LogExprOper(fact.str, Variables.GProbInfo)).factor();
                            if ((stepObj.last != fact.str) & (stepObj.last != ""))
                            {
                                itIsFactored = false;
                                break;
                            }
                        }
                        else if (fact.insideParen.parenDepth > 0)
                        {
                            if (fact.insideParen.numberOfTerms > 1)
                            {
                                itIsFactored = false;
                                break;
                            }
                            // A bracketed single-term interior is checked recursively with the
                            // same inFraction flag; a false result ends the scan.
                            itIsFactored = itIsFactored && (new CompoundFactorStr(fact.insideParen.str)).get_isFactored(
                                inFraction);
                            if (itIsFactored) continue;
                            break;
                            
                        }
                        else if (fact.insideParen.numberOfTerms > 1)
                        {
                            var stepObj = (new SimplePolyOper(fact.insideParen.str, Variables.GProbInfo)).factor();
                            if ((stepObj.last != fact.insideParen.str) & (stepObj.last != ""))
                            {
                                itIsFactored = false;
                                break;
                            }
                        }
                    }
                    // Runs only when no individual factor could be factored further, so
                    // factorResult is written only on this path.
                    if (itIsFactored)
                    {
                        CompoundFactorOper factorOper = new CompoundFactorOper(str, Variables.GProbInfo, inFraction, false);
                        var stepObj = factorOper.factor();
                        if (stepObj.last != "")
                        {
                            factorResult = stepObj;
                            itIsFactored = false;
                        }
                    }
                }
            }
            else
            {
                itIsFactored = false;
            }
            return itIsFactored;
        }

        /// <summary>
        /// True when the string reads as at most one polynomial term, with no look at the factors.
        /// </summary>
        public bool isFactoredOneLevel
        {
            get
            {
                if (new PolyStr(str).numberOfTerms > 1) return false;
                return true;
            }
        }

        /// <summary>
        /// Builds the expression with var removed. It starts from the front term's coefficient,
        /// adds every other front-term variable that appears outside an exponent together with its
        /// powers, then appends each factor that does not contain var. When var is absent from the
        /// front term, all its variables are kept unchanged.
        /// </summary>
        public string getExprExceptVar(string var)
        {
            string retStr = null;
            var retMon = new MonomialStr();
            retMon = frontTerm;
            retStr = retMon.valu.ToString();
            if (retMon.hasVariable(var))
            {
                foreach (string fVar in retMon.varList())
                {
                    if (retMon.hasVariableNotInExp(fVar) && fVar != var)
                    {
                        // A coefficient of "+1" shrinks to "+" before anything is appended, so the
                        // result reads "+y…" rather than "+1y…".
                        if (retStr == "+1") retStr = "+";
                        retStr = (retStr + fVar + retMon.getPowerWithCarets(fVar));
                    }
                }
            }
            else
            {
                retStr += retMon.vars;
            }
            // Factors are compared by whether they contain var anywhere, so a factor such as
            // "(x+1)" is dropped as a whole.
            foreach (FactorStr innerFactor in getFactors())
            {
                if (!innerFactor.hasVariable(var))
                {
                    if (retStr == "+1")
                        retStr = "+";
                    retStr += innerFactor.str;
                }
            }
            return retStr;
        }

        /// <summary>
        /// Order-free comparison: the factor counts and front terms must match, then each factor
        /// here is paired with the first unpaired factor there that has an equivalent interior and
        /// an equivalent power interior. It returns true only if every factor on both sides was
        /// paired, so (A)(B) matches (B)(A).
        /// </summary>
        public bool isEquivalent(CompoundFactorStr factor)
        {
            // Indexed by factor id, which runs 0 to FactorCount−1; the flags record which factors
            // are already paired, so that one factor cannot match two.
            var factorArr = new bool[FactorCount + 1];
            var otherArr = new bool[factor.FactorCount + 1];
            if (factor.FactorCount == FactorCount)
            {
                if (factor.frontTerm.get_isEquivalentTo(frontTerm))
                {
                    foreach (var thisFactor in getFactors())
                    {
                        foreach (var otherFactor in factor.getFactors())
                        {
                            // Once thisFactor is marked, the first condition fails for the rest of
                            // the inner loop, so each factor is paired at most once.
                            if ((!factorArr[thisFactor.id] && !otherArr[otherFactor.id]) && (
                                thisFactor.insideParen.get_isEquivalentTo(otherFactor.insideParen) &&
                                thisFactor.power.insideParen.get_isEquivalentTo(otherFactor.power.insideParen)))
                            {
                                factorArr[thisFactor.id] = true;
                                otherArr[otherFactor.id] = true;
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            // A factor left unpaired on either side makes the result false.
            var thisIsEquiv = true;
            var factorIsEquiv = true;
            foreach (var fact in getFactors())
            {
                thisIsEquiv = (thisIsEquiv && factorArr[fact.id]);
            }
            foreach (var fact in factor.getFactors())
            {
                factorIsEquiv = (factorIsEquiv && otherArr[fact.id]);
            }
            return (thisIsEquiv & factorIsEquiv);
        }

        /// <summary>
        /// Only interiors are compared, so factors that differ only in their powers still count as
        /// present.
        /// </summary>
        public bool hasFactor(FactorStr fact)
        {
            foreach (FactorStr thisFactor in getFactors())
            {
                if (thisFactor.insideParen.get_isEquivalentTo(fact.insideParen))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
