/*
 * Renders a solver's step holder as HTML chat bubbles in two modes. One mode shows every step,
 * with nested sub-steps that can be expanded. The other shows only the final answer, with an
 * upgrade action. Both visitors share a base that holds the culture and flag passed to each
 * explanation line's ToHTML, and that draws proof steps as a statement/reason table whose reason
 * column is an upgrade prompt. All markup comes from a small TagBuilder, and every visitor appends
 * serialised strings to the innerHtml of the TagBuilder it is given, so the output order is the
 * order of the appends.
 */
using System.Text;
using Solver.Solver2.Explanations;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Globalization;
using Prover;

namespace Solver.Visitors
{
    internal class AllStepsBubbleVisitor : StepHolderBubbleVisitor
    {
        /// <summary>
        /// True while steps are drawn as whole chat blocks. Visit(ProbStep) clears it before
        /// recursing into a step's children, so they go through VisitInner, and sets it again when
        /// the step is finished.
        /// </summary>
        private bool isTopLevel;
        internal AllStepsBubbleVisitor(CultureInfo ci, bool skipGlossarize = false) : base(ci, skipGlossarize)
        {
            this.isTopLevel = true;
        }

        /// <summary>
        /// Sends each step to the block renderer or to the middle-bubble renderer, depending on
        /// isTopLevel when that step is reached.
        /// </summary>
        internal override void Visit(StepHolder stepHolder, TagBuilder wrapper)
        {

            foreach (var probStep in stepHolder)
            {
                if (isTopLevel)
                {
                    Visit(probStep, wrapper);
                }
                else
                {
                    VisitInner(probStep, wrapper);
                }
            }
        }

        internal override void Visit(ProbStep probStep, TagBuilder node)
        {
            // Proof steps are drawn as the base class's statement/reason table instead of bubbles.
            // The cast gives the argument the static type ProofProbStep, so overload resolution
            // picks the base Visit(ProofProbStep) rather than calling this method again.
            var proofProbStep = probStep as ProofProbStep;
            if (proofProbStep != null)
            {
                Visit(proofProbStep, node);
                return;
            }

            // A step without child steps becomes one "single" bubble. A step with children is
            // split into a top bubble, the children's rows and a bottom bubble.
            bool hasChild = probStep.MoreSteps != null && probStep.MoreSteps.Any();

            TagBuilder chatBlock = new TagBuilder("div")
                               .AddClass("chat-block");

            TagBuilder chatSyvilinIcon = new TagBuilder("div")
                                     .AddClass("chat-syvilin-icon");

            chatBlock.innerHtml = chatSyvilinIcon.ToString();

            TagBuilder chatSyvilinBubbles = new TagBuilder("div")
                                                         .AddClass("chat-bubbles chat-syvilin-bubbles");

            TagBuilder chatBubble = new TagBuilder("div");
            chatBubble.AddClass(hasChild ? "chat-bubble chat-bubble-top" : "chat-bubble chat-bubble-single");

            TagBuilder chatContent = new TagBuilder("div")
                                    .AddClass("chat-content");

            // Iterating the queue does not dequeue, so every explanation line of the step is
            // visited in order.
            var eqlist = new Queue<ExplanationLine>(probStep);

            bool isFirst = true;
            foreach (var eq in eqlist)
            {
                TagBuilder div = new TagBuilder("div")
                               .AddClass("Explanation");

                div.innerHtml += eq.ToHTML(CultureInfo, SkipGlossarize);

                chatContent.innerHtml += div.ToString();

                // Runs once, just after the first line is added, and only when the step has
                // children. It flushes that line into the top bubble and starts fresh builders for
                // the rest. If the step has only one line, the bottom bubble is still emitted,
                // with empty content.
                if (isFirst & hasChild)
                {
                    chatBubble.AddClass("chat-expandable clickable");

                    chatBubble.innerHtml += chatContent.ToString();



                    TagBuilder aboutIcon = new TagBuilder("span")
                                .AddClass("mw mw-about");

                    TagBuilder chatAction = new TagBuilder("div")
                                            .AddClass("chat-action");
                    // The bracketed token is emitted literally; nothing in this code replaces it.
                    chatAction.innerHtml = chatAction.innerHtml + aboutIcon.ToString() + " [[ActionShowSteps]]";

                    chatBubble.innerHtml += chatAction.ToString();
                    chatSyvilinBubbles.innerHtml += chatBubble.ToString();

                    // Must be cleared before recursing, so that the children visited through
                    // Visit(StepHolder) are drawn as middle bubbles inside this block rather than
                    // as blocks of their own.
                    isTopLevel = false;

                    TagBuilder childRows = new TagBuilder("div")
                                            .AddClass("chat-child-rows");
                    Visit(probStep.MoreSteps, childRows);

                    chatSyvilinBubbles.innerHtml += childRows.ToString();

                    chatBubble = new TagBuilder("div");
                    chatBubble.AddClass("chat-bubble chat-bubble-bottom");

                    chatContent = new TagBuilder("div")
                                    .AddClass("chat-content");
                    isFirst = false;
                }

            }

            // Restores block mode for the caller's next sibling. This is the only place it is set
            // back, so deeper levels reached through VisitInner stay in middle-bubble mode.
            isTopLevel = true;
            chatBubble.innerHtml += chatContent.ToString();
            chatSyvilinBubbles.innerHtml += chatBubble.ToString();

            chatBlock.innerHtml += chatSyvilinBubbles.ToString();

            chatBlock.innerHtml += new TagBuilder("div")
                            .AddClass("clear")
                            .ToString();

            node.innerHtml += chatBlock.ToString();
        }

        /// <summary>
        /// Draws a nested step as "middle" bubbles appended straight to the parent's child-rows
        /// container, with no block, icon or bubble group. It uses the same split as
        /// Visit(ProbStep): the lines after the first go into another middle bubble placed after
        /// the children. It leaves isTopLevel unchanged, so grandchildren also come here.
        /// </summary>
        private void VisitInner(ProbStep probStep, TagBuilder node)
        {
            bool hasChild = probStep.MoreSteps != null && probStep.MoreSteps.Any();

            TagBuilder chatBubble = new TagBuilder("div")
                               .AddClass("chat-bubble");

            chatBubble.AddClass("chat-bubble-middle");

            TagBuilder chatContent = new TagBuilder("div")
                                     .AddClass("chat-content");

            var eqlist = new Queue<ExplanationLine>(probStep);

            bool isFirst = true;
            foreach (var eq in eqlist)
            {
                TagBuilder div = new TagBuilder("div")
                               .AddClass("Explanation");

                div.innerHtml += eq.ToHTML(CultureInfo, SkipGlossarize);

                chatContent.innerHtml += div.ToString();

                if (isFirst & hasChild)
                {
                    chatBubble.AddClass("chat-expandable clickable");

                    chatBubble.innerHtml += chatContent.ToString();

                    TagBuilder aboutIcon = new TagBuilder("span")
                                .AddClass("mw mw-about");

                    TagBuilder chatAction = new TagBuilder("div")
                                            .AddClass("chat-action");
                    chatAction.innerHtml = chatAction.innerHtml + aboutIcon.ToString() + " [[ActionShowSteps]]";

                    chatBubble.innerHtml += chatAction.ToString();
                    node.innerHtml += chatBubble.ToString();

                    TagBuilder childRows = new TagBuilder("div")
                                            .AddClass("chat-child-rows");
                    Visit(probStep.MoreSteps, childRows);

                    node.innerHtml += childRows.ToString();

                    chatBubble = new TagBuilder("div");
                    chatBubble.AddClass("chat-bubble chat-bubble-middle");

                    chatContent = new TagBuilder("div")
                                    .AddClass("chat-content");
                    isFirst = false;
                }
            }

            chatBubble.innerHtml += chatContent.ToString();
            node.innerHtml += chatBubble.ToString();
        }
    }

    internal class AnswerOnlyBubbleVisitor : StepHolderBubbleVisitor
    {
        public AnswerOnlyBubbleVisitor(CultureInfo ci, bool skipGlossarize = false) : base(ci, skipGlossarize)
        {
        }

        internal override void Visit(StepHolder stepHolder, TagBuilder wrapper)
        {
            // only last statement is the answer.

            var lastProofProbStep = stepHolder.OfType<ProofProbStep>().LastOrDefault();
            // When the holder contains any proof step, only the last one is shown, as the
            // statement/reason table, and nothing else from the holder is drawn.
            if (lastProofProbStep != null)
            {
                Visit(lastProofProbStep, wrapper);
                return;
            }

            TagBuilder chatBlock = new TagBuilder("div")
                               .AddClass("chat-block");

            TagBuilder chatSyvilinIcon = new TagBuilder("div")
                                     .AddClass("chat-syvilin-icon");
            chatBlock.innerHtml += chatSyvilinIcon.ToString();

            TagBuilder chatSyvilinBubbles = new TagBuilder("div")
                                                         .AddClass("chat-bubbles chat-syvilin-bubbles");
            TagBuilder chatBubble = new TagBuilder("div")
                               .AddClass("chat-bubble chat-bubble-single");

            TagBuilder chatContent = new TagBuilder("div")
                                    .AddClass("chat-content");

            // Answer fills the content first; the bubble's classes and the upgrade action are
            // added afterwards.
            this.Answer(chatContent, stepHolder);

            chatBubble.AddClass("chat-show-steps clickable");
            chatBubble.innerHtml += chatContent.ToString();

            TagBuilder chatAction = new TagBuilder("div")
                                            .AddClass("chat-action");

            TagBuilder span = new TagBuilder("span")
                                .AddClass("mw mw-satisfaction");
            chatAction.innerHtml = chatAction.innerHtml + span.ToString() + " [[ActionUpgrade]]";

            chatBubble.innerHtml += chatAction.ToString();

            chatSyvilinBubbles.innerHtml += chatBubble.ToString();

            chatBlock.innerHtml += chatSyvilinBubbles.ToString();

            chatBlock.innerHtml += new TagBuilder("div")
                            .AddClass("clear")
                            .ToString();

            wrapper.innerHtml += chatBlock.ToString();
        }

        internal override void Visit(ProbStep probStep, TagBuilder wrapper)
        {
            // This visitor never draws individual steps. Visit(StepHolder) reaches proof steps
            // only through the ProofProbStep overload, so calling this overload throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes the answer lines: the holder's single explanation if it has one, then every line
        /// of the last step except its first. Both parts can appear together, and an empty holder
        /// yields at most the single explanation. Example: a last step with lines A, B and C
        /// contributes B and C.
        /// </summary>
        internal void Answer(TagBuilder content, StepHolder stepHolder)
        {
            if (stepHolder.HasSingleExplanation())
            {
                TagBuilder singleExplanationDiv = new TagBuilder("div")
                                        .AddClass("Explanation");
                // The cast throws InvalidCastException if SingleExplanationObj holds some other
                // type.
                singleExplanationDiv.innerHtml += ((ExplanationLine)stepHolder.SingleExplanationObj).ToHTML(this.CultureInfo, this.SkipGlossarize);

                content.innerHtml += singleExplanationDiv.ToString();
            }
            // Last() throws on an empty sequence, hence the Any() guard.
            if (stepHolder.Any())
                foreach (var exp in stepHolder.Last().Skip(1))
                {
                    TagBuilder eqDiv = new TagBuilder("div")
                                   .AddClass("Explanation");
                    eqDiv.innerHtml += exp.ToHTML(this.CultureInfo, this.SkipGlossarize);

                    content.innerHtml += eqDiv.ToString();
                }
        }
    }

    /// <summary>
    /// The culture and flag stored here are passed to every ToHTML call the subclasses make.
    /// </summary>
    internal abstract class StepHolderBubbleVisitor
    {
        internal readonly CultureInfo CultureInfo;
        internal bool SkipGlossarize;

        internal abstract void Visit(StepHolder stepHolder, TagBuilder wrapper);

        internal abstract void Visit(ProbStep probStep, TagBuilder wrapper);

        internal StepHolderBubbleVisitor(CultureInfo ci, bool skipGlossarize = false)
        {
            this.CultureInfo = ci;
            this.SkipGlossarize = skipGlossarize;
        }

        /// <summary>
        /// Builds a two-column table. It has a header row, then one row per statement, numbered by
        /// that statement's step value. The first statement row also holds a single reason cell
        /// that spans all statement rows and contains the ViewSteps prompt. Example: three
        /// statements give rowspan="3", and rows 0 and 2 get AlternatingRow.
        /// </summary>
        internal void Visit(ProofProbStep proofProbStep, TagBuilder node)
        {
            TagBuilder StatementReasonDiv = new TagBuilder("div").AddClass("StatementReasonDiv");
            TagBuilder StatementReasonTable = new TagBuilder("table").AddAttribute("cellpadding", "10").AddAttribute("cellspacing", "0").AddClass("StatementReasonTable");

            TagBuilder tableRow = new TagBuilder("tr");
            var StatementHeaderCell = new TagBuilder("td").AddClass("StatementHeader");
            StatementHeaderCell.innerHtml = StatementHeaderCell.innerHtml + "Statement";
            var ReasonHeaderCell = new TagBuilder("td").AddClass("ReasonHeader");
            ReasonHeaderCell.innerHtml = ReasonHeaderCell.innerHtml + "Reason";

            // Concatenating a TagBuilder with a string calls its ToString, so the cells are
            // serialised at this point.
            tableRow.innerHtml = tableRow.innerHtml + StatementHeaderCell + ReasonHeaderCell;
            StatementReasonTable.innerHtml = StatementReasonTable.innerHtml + tableRow.ToString();

            for (var i = 0; i < proofProbStep.Statements.Count(); i++)
            {
                var statement = proofProbStep.Statements[i];

                TagBuilder tableStepRow = new TagBuilder("tr");
                if (i % 2 == 0) tableStepRow.AddClass("AlternatingRow");

                TagBuilder statementCell = new TagBuilder("td").AddClass("StatementCell");
                // Passes false instead of the SkipGlossarize field, so that field has no effect on
                // proof statements.
                statementCell.innerHtml += statement.step + ". " + ((ExplanationLine)statement.StmExplanation).ToHTML(this.CultureInfo, false);
                tableStepRow.innerHtml = tableStepRow.innerHtml + statementCell;

                if (i == 0)
                {
                    // Only the first row gets this cell. Its rowspan covers the remaining rows,
                    // which is why the later rows have one cell only.
                    TagBuilder reasonCell = new TagBuilder("td").AddAttribute("rowspan", proofProbStep.Statements.Count().ToString()).AddClass("ReasonCell");
                    reasonCell.innerHtml += this.ViewSteps();
                    tableStepRow.innerHtml = tableStepRow.innerHtml + reasonCell;
                }

                StatementReasonTable.innerHtml = StatementReasonTable.innerHtml + tableStepRow.ToString();
            }

            StatementReasonDiv.innerHtml = StatementReasonDiv.innerHtml + StatementReasonTable.ToString();
            node.innerHtml = node.innerHtml + StatementReasonDiv.ToString();
        }

        /// <summary>
        /// Returns the markup of the upgrade prompt shown in the reason column. It is a blur
        /// wrapper around a box holding localisation-marked text, an empty span with id total, an
        /// upgrade message and a view-steps button. The bracketed markers and the empty span are
        /// emitted as they stand.
        /// </summary>
        internal string ViewSteps()
        {
            TagBuilder blurDiv = new TagBuilder("div")
                                .AddClass("ViewStepsBlur");

            TagBuilder viewStepsDiv = new TagBuilder("div")
                                        .AddClass("RoundBoxBackViewSteps");

            viewStepsDiv.innerHtml += "[MWLocalize_solver.svc_3]Over <strong><span id='total'></span></strong> problems solved![/MWLocalize_solver.svc_3]<br />";

            TagBuilder upgradeMsgDiv = new TagBuilder("div")
                                .SetId("upgrademsg");
            upgradeMsgDiv.innerHtml += "[MWLocalize_solver.svc_4]Upgrade now for step-by-step&nbsp;solutions:[/MWLocalize_solver.svc_4]";
            viewStepsDiv.innerHtml = viewStepsDiv.innerHtml + upgradeMsgDiv.ToString();

            viewStepsDiv.innerHtml += "<br />";

            TagBuilder viewStepsButtonDiv = new TagBuilder("div")
                                .SetId("viewstepsbutton")
                                .AddClass("DefaultButton");

            viewStepsButtonDiv.innerHtml += "[MWLocalize_solver.svc_5]View Steps[/MWLocalize_solver.svc_5]";
            viewStepsDiv.innerHtml = viewStepsDiv.innerHtml + viewStepsButtonDiv.ToString();

            blurDiv.innerHtml = blurDiv.innerHtml + viewStepsDiv.ToString();
            return blurDiv.ToString();
        }
    }


    /// <summary>
    /// A minimal HTML element builder. Its fluent setters collect a tag name, an id, attributes and
    /// classes, and ToString writes them with innerHtml between the opening and closing tags.
    /// Values and innerHtml are written as given, without encoding.
    /// </summary>
    public class TagBuilder
    {
        private string type { get; set; }
        private string id { get; set; }
        private List<string> classes { get; set; }
        private Dictionary<string, string> attrs { get; set; }

        /// <summary>
        /// Raw markup placed between the tags. It starts empty so that callers can append with +=.
        /// </summary>
        public string innerHtml { get; set; }

        public TagBuilder(string _type)
        {
            this.type = _type;
            this.classes = new List<string>();
            this.attrs = new Dictionary<string, string>();
            this.innerHtml = "";
        }

        public TagBuilder SetId(string _id)
        {
            this.id = _id;
            return this;
        }
        /// <summary>
        /// A value containing spaces is split and each part added separately, so "chat-bubble
        /// chat-bubble-top" becomes two entries. Duplicate classes are kept.
        /// </summary>
        public TagBuilder AddClass(string _class)
        {
            if (_class.Contains(" "))
            {
                foreach (var c in _class.Split(' '))
                {
                    this.AddClass(c);
                }
            }
            else
            {
                this.classes.Add(_class);
            }

            return this;
        }

        public TagBuilder AddAttribute(string name, string value)
        {
            // Dictionary.Add throws ArgumentException if the same attribute name is added twice.
            this.attrs.Add(name, value);
            return this;
        }

        /// <summary>
        /// Writes the id first, then the attributes in dictionary enumeration order, then the
        /// classes joined by spaces, and always closes the element with an explicit tag. Example:
        /// new TagBuilder("div").SetId("x").AddClass("a b") gives &lt;div id="x" class="a
        /// b"&gt;&lt;/div&gt;.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("<" + this.type);
            // A null or empty id is left out entirely.
            if (!string.IsNullOrEmpty(this.id))
                sb.Append(" id=\"" + this.id + "\"");

            if (this.attrs.Count > 0)
            {
                foreach (var item in attrs)
                {
                    sb.Append(" " + item.Key + "=\"" + item.Value + "\"");
                }
            }

            if (this.classes.Count > 0)
            {
                sb.Append(" class=\"" + String.Join(" ", this.classes.ToArray()) + "\"");
            }

            sb.Append(">" + this.innerHtml + "</" + this.type + ">");

            return sb.ToString();
        }
    }
}
